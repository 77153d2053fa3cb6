// Stand-in for the Enterprise Library Validation block's ValidationResult (no registry serves the block):
// only the members the library calls.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// One failed rule: its message and the value it was found on.
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Creates a result.
        /// </summary>
        /// <param name="message">The message (in this library a resource key).</param>
        /// <param name="target">The value that failed.</param>
        /// <param name="key">The key of the result.</param>
        /// <param name="tag">The tag results are filtered by.</param>
        /// <param name="validator">The validator that found it, or null.</param>
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
        }

        /// <summary>The message.</summary>
        public string Message { get; private set; }

        /// <summary>The value that failed.</summary>
        public object Target { get; private set; }

        /// <summary>The key.</summary>
        public string Key { get; private set; }

        /// <summary>The tag.</summary>
        public string Tag { get; private set; }

        /// <summary>The validator that found the result, or null.</summary>
        public Validator Validator { get; private set; }
    }
}
