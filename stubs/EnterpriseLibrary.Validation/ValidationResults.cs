// Stand-in for the Enterprise Library Validation block's ValidationResults (no registry serves the block):
// only the members the library calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// The results of a validation; valid while it holds none.
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        /// <summary>True while no result has been added.</summary>
        public bool IsValid
        {
            get { return results.Count == 0; }
        }

        /// <summary>The number of results.</summary>
        public int Count
        {
            get { return results.Count; }
        }

        /// <summary>
        /// Adds one result.
        /// </summary>
        public void AddResult(ValidationResult validationResult)
        {
            results.Add(validationResult);
        }

        /// <summary>
        /// Adds every result of the given ones.
        /// </summary>
        public void AddAllResults(IEnumerable<ValidationResult> sourceValidationResults)
        {
            results.AddRange(sourceValidationResults);
        }

        /// <summary>
        /// Returns new results holding those whose tag is among the given tags (Include) or is not (Ignore).
        /// </summary>
        public ValidationResults FindAll(TagFilter tagFilter, params string[] tags)
        {
            ValidationResults found = new ValidationResults();
            foreach (ValidationResult result in results)
            {
                bool tagged = Array.IndexOf(tags, result.Tag) >= 0;
                if (tagged == (tagFilter == TagFilter.Include))
                {
                    found.AddResult(result);
                }
            }
            return found;
        }

        /// <summary>Enumerates the results.</summary>
        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
