using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.Validation
{
    /// <summary>
    /// The enhanced password format: at least MinPasswordLength characters, a letter, a digit and a character
    /// that is neither. Its results are tagged "PasswordFormatInvalid".
    /// </summary>
    public class EnhancedPasswordFormatValidator : Validator
    {
        /// <summary>The fewest characters a password may have.</summary>
        public const int MinPasswordLength = 8;

        /// <summary>
        /// Adds a result when the target is not a password of the enhanced format.
        /// </summary>
        public override void Validate(object target, ValidationResults validationResults)
        {
            string password = target as string ?? string.Empty;
            bool letter = false, digit = false, other = false;
            foreach (char c in password)
            {
                letter |= char.IsLetter(c);
                digit |= char.IsDigit(c);
                other |= !char.IsLetterOrDigit(c);
            }
            if (password.Length < MinPasswordLength || !letter || !digit || !other)
            {
                validationResults.AddResult(new ValidationResult("EnhancedPasswordFormatInvalid", target, "EnhancedPasswordFormatInvalid", "PasswordFormatInvalid", this));
            }
        }
    }
}
