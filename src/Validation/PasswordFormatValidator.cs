using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.Validation
{
    /// <summary>
    /// The standard password format: at least MinPasswordLength characters, a letter and a digit.
    /// Its results are tagged "PasswordFormatInvalid".
    /// </summary>
    public class PasswordFormatValidator : Validator
    {
        /// <summary>The fewest characters a password may have.</summary>
        public const int MinPasswordLength = 6;

        /// <summary>
        /// Adds a result when the target is not a password of the standard format.
        /// </summary>
        public override void Validate(object target, ValidationResults validationResults)
        {
            string password = target as string ?? string.Empty;
            bool letter = false, digit = false;
            foreach (char c in password)
            {
                letter |= char.IsLetter(c);
                digit |= char.IsDigit(c);
            }
            if (password.Length < MinPasswordLength || !letter || !digit)
            {
                validationResults.AddResult(new ValidationResult("PasswordFormatInvalid", target, "PasswordFormatInvalid", "PasswordFormatInvalid", this));
            }
        }
    }
}
