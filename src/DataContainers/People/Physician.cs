using Encore.DataContainers.Security;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// The physician role, with the physician's record.
    /// </summary>
    public class Physician : EncorePersonRole
    {
        /// <summary>
        /// Creates a physician role.
        /// </summary>
        public Physician()
            : base(EncoreRoleType.Physician)
        {
        }

        /// <summary>The physician's key, 0 until stored.</summary>
        public int Id { get; set; }

        /// <summary>The physician's first name.</summary>
        public string FirstName { get; set; }

        /// <summary>The physician's last name.</summary>
        public string LastName { get; set; }

        /// <summary>
        /// Validates the physician: both names are required.
        /// </summary>
        public ValidationResults Validate()
        {
            ValidationResults results = new ValidationResults();
            if (string.IsNullOrEmpty(FirstName))
            {
                results.AddResult(new ValidationResult("physicianFirstNameRqd", this, "physicianFirstNameRqd", null, null));
            }
            if (string.IsNullOrEmpty(LastName))
            {
                results.AddResult(new ValidationResult("physicianLastNameRqd", this, "physicianLastNameRqd", null, null));
            }
            return results;
        }
    }
}
