using Encore.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A user account and the person behind it.
    /// </summary>
    public class UserPersonProfile
    {
        /// <summary>The username.</summary>
        public string Username { get; set; }

        /// <summary>The password as typed; set only to create a user or change the password.</summary>
        public string Password { get; set; }

        /// <summary>The person behind the account.</summary>
        public Person WhoAmI { get; set; }

        /// <summary>The status of the account.</summary>
        public UserStatus Status { get; set; }

        /// <summary>True while the account is locked.</summary>
        public bool Locked { get; set; }

        /// <summary>The user's id in the company's own systems.</summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// Adds to the results what the profile lacks: username, first and last name, and a password of a valid
        /// format (results tagged "PasswordFormatInvalid").
        /// </summary>
        public void Validate(ValidationResults results)
        {
            if (string.IsNullOrEmpty(Username))
            {
                results.AddResult(new ValidationResult("usernameRqd", this, "usernameRqd", null, null));
            }
            if (string.IsNullOrEmpty(WhoAmI.FirstName))
            {
                results.AddResult(new ValidationResult("firstNameRqd", this, "firstNameRqd", null, null));
            }
            if (string.IsNullOrEmpty(WhoAmI.LastName))
            {
                results.AddResult(new ValidationResult("lastNameRqd", this, "lastNameRqd", null, null));
            }
            new PasswordFormatValidator().Validate(Password, results);
        }
    }
}
