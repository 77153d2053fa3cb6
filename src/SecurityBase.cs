using System.Security.Cryptography;
using System.Text;
using Encore.DAL.Interface;
using Encore.DI;
using Encore.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Security
{
    /// <summary>
    /// Password changes and account locks of forms sign-in; the host registers it as "FormsSecurityAdmin".
    /// </summary>
    public class SecurityBase
    {
        const string errInvalidOldPassword = "errInvalidOldPassword";
        const string errPasswordExistsInHistory = "errPasswordExistsInHistory";
        private IUserDataAccess _iuda;
        private ISecurityDataAccess _isda;

        /// <summary>
        /// Creates the object over the data access registered in DIContext.
        /// </summary>
        public SecurityBase()
        {
            this._iuda = (IUserDataAccess)DIContext.GetObject("UserDataAccess");
            this._isda = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
        }

        /// <summary>
        /// Changes a user's password when the new one is valid, the old one is the user's password and the new one
        /// is not in the user's history.
        /// </summary>
        /// <param name="username">user's username</param>
        /// <param name="oldPassword">user's old password</param>
        /// <param name="newPassword">user's new password</param>
        /// <param name="newPasswordConfirm">user's new password again</param>
        /// <param name="enhancedPasswordEnabled">true for the enhanced password rules</param>
        /// <returns>ValidationResults</returns>
        public ValidationResults ChangePassword(string username, string oldPassword, string newPassword, string newPasswordConfirm, bool enhancedPasswordEnabled)
        {
            ValidationResults results = enhancedPasswordEnabled
                ? UserManagement.IsPasswordValid(newPassword, newPasswordConfirm, username, true)
                : UserManagement.IsPasswordChangeValid(oldPassword, newPassword, newPasswordConfirm);

            if (results.IsValid)
            {
                if (!Utility.CompareBytes(_iuda.GetPasswordHash(username), ComputeHash(oldPassword ?? string.Empty)))
                {
                    results.AddResult(new ValidationResult(errInvalidOldPassword, oldPassword, errInvalidOldPassword, null, null));
                }
                else if (_iuda.IsPasswordInHistory(username, ComputeHash(newPassword)))
                {
                    results.AddResult(new ValidationResult(errPasswordExistsInHistory, newPassword, errPasswordExistsInHistory, null, null));
                }
                else
                {
                    _isda.ChangePassword(username, newPassword);
                }
            }
            return results;
        }

        /// <summary>
        /// Locks a user's account.
        /// </summary>
        public void LockUserAccount(string username)
        {
            _isda.LockUserAccount(username);
        }

        /// <summary>
        /// Unlocks a user's account.
        /// </summary>
        public void UnlockUserAccount(string username)
        {
            _isda.UnlockUserAccount(username);
        }

        /// <summary>
        /// Returns the SHA-1 hash of the password's ASCII bytes.
        /// </summary>
        private static byte[] ComputeHash(string password)
        {
            using (SHA1 hash = SHA1.Create())
            {
                return hash.ComputeHash(Encoding.ASCII.GetBytes(password));
            }
        }
    }
}
