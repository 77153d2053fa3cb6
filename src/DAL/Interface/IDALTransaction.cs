namespace Encore.DAL.Interface
{
    /// <summary>
    /// A transaction over the data store.
    /// </summary>
    public interface IDALTransaction
    {
        /// <summary>Begins the transaction.</summary>
        void BeginTransaction();

        /// <summary>Keeps what the transaction changed.</summary>
        void CommitTransaction();

        /// <summary>Undoes what the transaction changed.</summary>
        void RollbackTransaction();
    }
}
