// Stand-in for the SQL Server audit data access (SQL Server can't be had here): writes the in-memory store.
using System;
using Encore.Auditor;
using Encore.DAL.Interface;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// The audit data access, registered as "AuditDataAccess".
    /// </summary>
    public class AuditDataAccess : IAuditDataAccess
    {
        private readonly InMemoryStore store;

        /// <summary>Creates the data access over the store.</summary>
        public AuditDataAccess(InMemoryStore store)
        {
            this.store = store;
        }

        public void InsertAudit(UserAction action, int companyId, int officeId, int userId, int patientId, string details, int auditedByUserId, DateTime auditedAt)
        {
            store.Data.Audits.Add(new AuditRow(action, companyId, officeId, userId, patientId, details, auditedByUserId, auditedAt));
        }
    }
}
