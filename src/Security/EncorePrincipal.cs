using System;
using System.Collections.Generic;
using System.Security.Principal;
using Encore.DataContainers.Security;

namespace Encore.Security
{
    /// <summary>
    /// An Encore user with the user's roles.
    /// </summary>
    public class EncorePrincipal : IPrincipal
    {
        private readonly IList<EncoreRoleType> roles;

        /// <summary>
        /// Creates the principal of the identity with the given roles.
        /// </summary>
        public EncorePrincipal(EncoreIdentity identity, IList<EncoreRoleType> roles)
        {
            EncoreIdentity = identity;
            this.roles = roles;
        }

        /// <summary>The user's identity.</summary>
        public EncoreIdentity EncoreIdentity { get; private set; }

        /// <summary>The user's identity.</summary>
        public IIdentity Identity
        {
            get { return EncoreIdentity; }
        }

        /// <summary>
        /// True when the user holds the role of the given name, case-insensitive.
        /// </summary>
        public bool IsInRole(string role)
        {
            foreach (EncoreRoleType roleType in roles)
            {
                if (string.Equals(roleType.ToString(), role, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
