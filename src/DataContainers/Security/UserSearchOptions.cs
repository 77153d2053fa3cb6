namespace Encore.DataContainers.Security
{
    /// <summary>
    /// What a user search compares its text with.
    /// </summary>
    public enum UserSearchOptions
    {
        /// <summary>The username.</summary>
        Username,
        /// <summary>The ship-to number of the user's office.</summary>
        ShipToNumber,
        /// <summary>The postal code of the user's office.</summary>
        PostalCode,
        /// <summary>The name of the user's office.</summary>
        Office,
        /// <summary>The user's last name.</summary>
        LastName,
        /// <summary>The user's first name.</summary>
        FirstName,
        /// <summary>The name of the user's company.</summary>
        Company
    }
}
