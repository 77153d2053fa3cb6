namespace Encore.DataContainers
{
    /// <summary>
    /// The status of a user account.
    /// </summary>
    public enum UserStatus
    {
        /// <summary>No status given: any status.</summary>
        Unspecified,
        /// <summary>The user may sign in.</summary>
        Active,
        /// <summary>The user is inactivated.</summary>
        Inactive,
        /// <summary>Any status.</summary>
        All
    }
}
