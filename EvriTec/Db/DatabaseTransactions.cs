/*
 * Declares the transaction steps that each concrete Database must supply.
 */
using System.Data.Objects;

namespace EvriTec.Db
{
    public abstract partial class Database<TEntities> where TEntities : ObjectContext, new()
    {
        public abstract void StartTransaction();
        public abstract void RollBackTransaction();
        public abstract void EndTransaction();
    }
}
