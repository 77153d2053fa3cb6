using System.Collections.Generic;
using System.Security.Principal;

namespace Encore.Security
{
    /// <summary>
    /// The identity of an Encore user.
    /// </summary>
    public class EncoreIdentity : IIdentity
    {
        /// <summary>The username.</summary>
        public string Name { get; set; }

        /// <summary>The user's id.</summary>
        public int UserId { get; set; }

        /// <summary>The id of the user's company.</summary>
        public int CompanyId { get; set; }

        /// <summary>The user's preferences by key.</summary>
        public IDictionary<int, object> UserPreferences { get; set; }

        /// <summary>How the user was authenticated, null until then.</summary>
        public string AuthenticationType { get; private set; }

        /// <summary>True once the user is authenticated.</summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Marks the identity as authenticated by the given type.
        /// </summary>
        public void MarkAuthenticated(string authenticationType)
        {
            AuthenticationType = authenticationType;
            IsAuthenticated = true;
        }

        /// <summary>
        /// True when the identity names a stored user: an id and a name.
        /// </summary>
        public bool IsValid()
        {
            return UserId > 0 && !string.IsNullOrEmpty(Name);
        }
    }
}
