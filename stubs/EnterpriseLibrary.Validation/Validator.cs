// Stand-in for the Enterprise Library Validation block's Validator (no registry serves the block):
// only the members the library calls.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// A rule that adds a result for each value that breaks it.
    /// </summary>
    public abstract class Validator
    {
        /// <summary>The message of the results this validator adds.</summary>
        public string MessageTemplate { get; set; }

        /// <summary>
        /// Checks the target and adds a result to the results when it breaks the rule.
        /// </summary>
        public abstract void Validate(object target, ValidationResults validationResults);
    }
}
