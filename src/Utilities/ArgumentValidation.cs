using System;

namespace Encore.Utilities
{
    /// <summary>
    /// Checks of the arguments a public method is given.
    /// </summary>
    public static class ArgumentValidation
    {
        /// <summary>
        /// Throws when the value is null.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public static void CheckForNullReference(object variable, string variableName)
        {
            if (variable == null)
            {
                throw new ArgumentNullException(variableName);
            }
        }

        /// <summary>
        /// Throws when the string is null or empty.
        /// </summary>
        /// <exception cref="ArgumentNullException">The string is null.</exception>
        /// <exception cref="ArgumentException">The string is empty.</exception>
        public static void CheckForEmptyString(string variable, string variableName)
        {
            CheckForNullReference(variable, variableName);
            if (variable.Length == 0)
            {
                throw new ArgumentException(variableName + " must not be empty.", variableName);
            }
        }
    }
}
