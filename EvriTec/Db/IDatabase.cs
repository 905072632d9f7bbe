/*
 * Contract for typed table access, explicit transaction boundaries and saving changes, implemented
 * by Database.
 */
using System.Data.Objects;
using System.Data.Objects.DataClasses;

namespace EvriTec.Db
{
    public interface IDatabase
    {
        ObjectSet<CTable> GetTable<CTable>() where CTable : EntityObject;
        void StartTransaction();
        void RollBackTransaction();
        void EndTransaction();
        void Save();
    }
}
