/*
 * Wraps an Entity Framework ObjectContext. On the first table request it picks a named connection
 * string from the injected Domain, asks the subclass to build the context, and finds the requested
 * entity set by reflection. Save commits changes on that same context.
 */
using System;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using Unity;
using EvriTec.Core.Services;

namespace EvriTec.Db
{
    public abstract partial class Database<TEntities> : IDatabase where TEntities : ObjectContext,new()
    {
        [Dependency]
        public Domain Domain { get; set; }
        TEntities Db;

        protected abstract TEntities CreateDB(string connectionString);

        /// <summary>
        /// Dev and Prod share one named connection string and Local uses the other; the "name="
        /// form looks the connection string up in configuration.
        /// </summary>
        private void StartDb(Core.Services.Domain domain)
        {
            if (domain.DomainType == DomainType.Dev || domain.DomainType == DomainType.Prod)
                Db =  CreateDB("name=BubbleAppDbEntitiesAzure");
            else
                Db = CreateDB("name=BubbleAppDbEntitiesSQL");
        }

        public ObjectSet<CTable> GetTable<CTable>() where CTable : EntityObject
        {
            // The context is created lazily and then reused, so Domain must be injected before the
            // first call.
            if (Db == null) StartDb(Domain);
            Type type = typeof(TEntities);
            var props = type.GetProperties();
            foreach (var p in props )
            {
                if (p.PropertyType.IsGenericType)
                {
                    // Returns the first property whose first generic argument is CTable; for an
                    // Order entity that is a property typed ObjectSet<Order>. If that property is
                    // some other generic type, the as cast yields null.
                    Type param = p.PropertyType.GetGenericArguments()[0];
                    if (param == typeof(CTable))
                    {
                        return p.GetValue(Db, null) as ObjectSet<CTable>;
                    }

                }
            }
            throw new Exception("Failed to find gette for class " + typeof(CTable));
        }

        /// <summary>
        /// Assumes GetTable has already created Db; before that, Db is null here.
        /// </summary>
        public void Save()
        {
            try
            {
                Db.SaveChanges();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
