using System;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DI;
using Encore.Security;

namespace Encore.Auditor
{
    /// <summary>
    /// Writes the audit trail.
    /// </summary>
    public static class AuditBL
    {
        /// <summary>
        /// Stores an audit entry, with the signed-in user who did it (0 without one) and when.
        /// </summary>
        public static void LogAudit(UserAction action, int companyId, int officeId, int userId, int patientId, string details)
        {
            EncoreIdentity actor = Thread.CurrentPrincipal == null ? null : Thread.CurrentPrincipal.Identity as EncoreIdentity;
            IAuditDataAccess auditDataAccess = (IAuditDataAccess)DIContext.GetObject("AuditDataAccess");
            auditDataAccess.InsertAudit(action, companyId, officeId, userId, patientId, details,
                actor == null ? 0 : actor.UserId, DateTime.UtcNow);
        }
    }
}
