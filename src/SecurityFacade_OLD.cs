using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Security
{
    /// <summary>
    /// The password rules of the old security facade, as UserFacade still uses them.
    /// </summary>
    public static class SecurityFacade_OLD
    {
        /// <summary>
        /// Validates a password and its confirmation by the standard rules.
        /// </summary>
        public static ValidationResults IsPasswordValid(string password, string confirmPassword)
        {
            return UserManagement.IsPasswordValid(password, confirmPassword, null, false);
        }
    }
}
