namespace Encore.DataContainers.People
{
    /// <summary>
    /// What a physician search compares its text with.
    /// </summary>
    public enum PhysicianSearchType
    {
        /// <summary>The last name starts with the text, case-insensitive.</summary>
        LastName
    }
}
