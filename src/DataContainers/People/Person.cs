using System.Collections.Generic;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A person who uses Encore, with the roles the person holds.
    /// </summary>
    public class Person
    {
        private readonly List<EncorePersonRole> roles = new List<EncorePersonRole>();

        /// <summary>The person's key, which is also the user's id.</summary>
        public int Id { get; set; }

        /// <summary>The first name.</summary>
        public string FirstName { get; set; }

        /// <summary>The middle name.</summary>
        public string MiddleName { get; set; }

        /// <summary>The last name.</summary>
        public string LastName { get; set; }

        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>The office the person works in.</summary>
        public Office PersonsOffice { get; set; }

        /// <summary>The roles the person holds.</summary>
        public IList<EncorePersonRole> Roles
        {
            get { return roles; }
        }

        /// <summary>
        /// True when the person holds the given role.
        /// </summary>
        public bool IsA(EncoreRoleType role)
        {
            return GetPersonRole(role) != null;
        }

        /// <summary>
        /// Returns the person's role object of the given type, or null.
        /// </summary>
        public EncorePersonRole GetPersonRole(EncoreRoleType role)
        {
            return roles.Find(r => r.RoleType == role);
        }

        /// <summary>
        /// Returns the names of the person's roles.
        /// </summary>
        public IList<string> GetRolesAsString()
        {
            return roles.ConvertAll(r => r.RoleType.ToString());
        }
    }
}
