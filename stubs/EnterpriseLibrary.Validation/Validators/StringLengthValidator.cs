// Stand-in for the Enterprise Library Validation block's StringLengthValidator (no registry serves the block):
// only the members the library calls.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// Checks that a string's length lies between two bounds; null counts as length 0.
    /// </summary>
    public class StringLengthValidator : Validator
    {
        private readonly int lowerBound;
        private readonly RangeBoundaryType lowerBoundType;
        private readonly int upperBound;
        private readonly RangeBoundaryType upperBoundType;

        /// <summary>
        /// Creates the validator for the given bounds.
        /// </summary>
        public StringLengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType)
        {
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        /// <summary>
        /// Adds one result, with MessageTemplate as its message, when the string's length is out of bounds.
        /// </summary>
        public override void Validate(object target, ValidationResults validationResults)
        {
            string text = target as string;
            int length = text == null ? 0 : text.Length;

            bool tooShort = (lowerBoundType == RangeBoundaryType.Inclusive && length < lowerBound)
                || (lowerBoundType == RangeBoundaryType.Exclusive && length <= lowerBound);
            bool tooLong = (upperBoundType == RangeBoundaryType.Inclusive && length > upperBound)
                || (upperBoundType == RangeBoundaryType.Exclusive && length >= upperBound);

            if (tooShort || tooLong)
            {
                validationResults.AddResult(new ValidationResult(MessageTemplate, target, null, null, this));
            }
        }
    }
}
