// Stand-in for the Enterprise Library Validation block's RangeBoundaryType (no registry serves the block).
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// How a bound of a range is checked.
    /// </summary>
    public enum RangeBoundaryType
    {
        /// <summary>The bound is not checked.</summary>
        Ignore,
        /// <summary>The bound itself is inside the range.</summary>
        Inclusive,
        /// <summary>The bound itself is outside the range.</summary>
        Exclusive
    }
}
