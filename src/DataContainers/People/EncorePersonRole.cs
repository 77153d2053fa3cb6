using System;
using System.Collections.Generic;
using Encore.DataContainers.Security;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A role a person holds in Encore.
    /// </summary>
    public class EncorePersonRole
    {
        // Administrative roles, highest first: each may assign its own rank and every lower one.
        private static readonly EncoreRoleType[] administrativeRanks = { EncoreRoleType.SystemAdministrator,
            EncoreRoleType.ProductSupport, EncoreRoleType.CompanyAdmin, EncoreRoleType.Administrator, EncoreRoleType.Supervisor };

        // Roles every administrative rank may assign.
        private static readonly EncoreRoleType[] assignableByAnyRank = { EncoreRoleType.Therapist,
            EncoreRoleType.ClinicalAssist, EncoreRoleType.Physician, EncoreRoleType.Reports, EncoreRoleType.Modem };

        /// <summary>
        /// Creates a role of the given type.
        /// </summary>
        public EncorePersonRole(EncoreRoleType roleType)
        {
            RoleType = roleType;
        }

        /// <summary>The type of the role.</summary>
        public EncoreRoleType RoleType { get; private set; }

        /// <summary>
        /// Returns the role of the given name, case-insensitive.
        /// </summary>
        /// <exception cref="Encore.Exception.ArgumentException">No role has that name.</exception>
        public static EncoreRoleType GetRoleType(string roleName)
        {
            foreach (EncoreRoleType roleType in AllEncoreRoles())
            {
                if (string.Equals(roleType.ToString(), roleName, StringComparison.OrdinalIgnoreCase))
                {
                    return roleType;
                }
            }
            throw new Encore.Exception.ArgumentException("Unknown role: " + roleName, "roleName");
        }

        /// <summary>
        /// Returns a new list of every role.
        /// </summary>
        public static IList<EncoreRoleType> AllEncoreRoles()
        {
            List<EncoreRoleType> roles = new List<EncoreRoleType>((EncoreRoleType[])Enum.GetValues(typeof(EncoreRoleType)));
            roles.Remove(EncoreRoleType.NA);
            return roles;
        }

        /// <summary>
        /// Returns a new list of the roles a user of the given role may assign.
        /// </summary>
        /// <param name="creator">The role of the assigning user.</param>
        public static IList<EncoreRoleType> AllEncoreRolesAllowedToCreate(EncoreRoleType creator)
        {
            List<EncoreRoleType> roles = new List<EncoreRoleType>();
            int rank = Array.IndexOf(administrativeRanks, creator);
            if (rank >= 0)
            {
                for (int i = rank; i < administrativeRanks.Length; i++)
                {
                    roles.Add(administrativeRanks[i]);
                }
                roles.AddRange(assignableByAnyRank);
            }
            return roles;
        }

        /// <summary>
        /// Returns a new list of those of the given roles that a user of the creator's role may assign, in order.
        /// </summary>
        public static IList<EncoreRoleType> RolesAllowedToCreate(EncoreRoleType creator, IList<EncoreRoleType> roles)
        {
            IList<EncoreRoleType> allowed = AllEncoreRolesAllowedToCreate(creator);
            List<EncoreRoleType> result = new List<EncoreRoleType>();
            foreach (EncoreRoleType role in roles)
            {
                if (allowed.Contains(role))
                {
                    result.Add(role);
                }
            }
            return result;
        }
    }
}
