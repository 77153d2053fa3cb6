// Stand-in for the Enterprise Library Validation block's TagFilter (no registry serves the block).
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// How ValidationResults.FindAll uses its tags.
    /// </summary>
    public enum TagFilter
    {
        /// <summary>Keep the results with one of the tags.</summary>
        Include,
        /// <summary>Keep the results with none of the tags.</summary>
        Ignore
    }
}
