using System.Collections.Generic;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access of passwords, locks and roles.
    /// </summary>
    public interface ISecurityDataAccess
    {
        /// <summary>Expires the user's password.</summary>
        void ExpirePassword(string username);

        /// <summary>Returns the names of all roles.</summary>
        IList<string> GetAllRoles();

        /// <summary>Stores the SHA-1 hash of the new password's ASCII bytes; the old hash goes to history.</summary>
        void ChangePassword(string username, string newPassword);

        /// <summary>Locks the user's account.</summary>
        void LockUserAccount(string username);

        /// <summary>Unlocks the user's account.</summary>
        void UnlockUserAccount(string username);
    }
}
