using Encore.DataContainers.Security;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// A user as a list of users shows it.
    /// </summary>
    public class UserBrief
    {
        /// <summary>The user's administrative role, or NA.</summary>
        public EncoreRoleType AdminRole { get; set; }

        /// <summary>The user's clinical role, or NA.</summary>
        public EncoreRoleType ClinicalRole { get; set; }

        /// <summary>The user's id.</summary>
        public int EncoreUserId { get; set; }

        /// <summary>The first name.</summary>
        public string FirstName { get; set; }

        /// <summary>True when the user holds the modem role.</summary>
        public bool HasModemRole { get; set; }

        /// <summary>True when the user holds the reports role.</summary>
        public bool HasReportingRole { get; set; }

        /// <summary>True when the user is inactive.</summary>
        public bool IsDeleted { get; set; }

        /// <summary>True when the user is locked.</summary>
        public bool IsLocked { get; set; }

        /// <summary>The last name.</summary>
        public string LastName { get; set; }

        /// <summary>The middle name.</summary>
        public string MiddleName { get; set; }

        /// <summary>The id of the user's office.</summary>
        public int OfficeId { get; set; }

        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>The username.</summary>
        public string UserName { get; set; }
    }
}
