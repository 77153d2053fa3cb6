namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// One user found by a search of an office's users.
    /// </summary>
    public class UserSearchResult
    {
        /// <summary>The user's id.</summary>
        public int UserId { get; set; }

        /// <summary>The username.</summary>
        public string UserName { get; set; }

        /// <summary>The first name.</summary>
        public string FirstName { get; set; }

        /// <summary>The last name.</summary>
        public string LastName { get; set; }
    }
}
