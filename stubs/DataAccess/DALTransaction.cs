// Stand-in for the SQL Server transaction (SQL Server can't be had here): a snapshot of the in-memory store.
using Encore.DAL.Interface;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// A transaction over the store, registered as "DALTransaction": Begin copies the tables, Rollback puts the
    /// copy back, Commit keeps the changes.
    /// </summary>
    public class DALTransaction : IDALTransaction
    {
        private readonly InMemoryStore store;
        private Tables snapshot;

        /// <summary>Creates a transaction over the store.</summary>
        public DALTransaction(InMemoryStore store)
        {
            this.store = store;
        }

        public void BeginTransaction()
        {
            snapshot = store.Data.Copy();
        }

        public void CommitTransaction()
        {
            snapshot = null;
        }

        public void RollbackTransaction()
        {
            store.Data = snapshot;
            snapshot = null;
        }
    }
}
