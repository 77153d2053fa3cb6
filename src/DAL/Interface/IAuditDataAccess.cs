using System;
using Encore.Auditor;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access of the audit trail.
    /// </summary>
    public interface IAuditDataAccess
    {
        /// <summary>Stores an audit entry: what was done to whom, by which user and when.</summary>
        void InsertAudit(UserAction action, int companyId, int officeId, int userId, int patientId, string details, int auditedByUserId, DateTime auditedAt);
    }
}
