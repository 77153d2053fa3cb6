namespace Encore.DataContainers
{
    /// <summary>
    /// Which users an office's user grid shows.
    /// </summary>
    public enum GridView
    {
        /// <summary>Every user.</summary>
        All,
        /// <summary>Active users only.</summary>
        Active,
        /// <summary>Inactive users only.</summary>
        Inactive
    }
}
