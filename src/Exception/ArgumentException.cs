namespace Encore.Exception
{
    /// <summary>
    /// Thrown when an argument has a value Encore doesn't know.
    /// </summary>
    public class ArgumentException : System.ArgumentException
    {
        /// <summary>
        /// Creates the exception with its message and the name of the argument.
        /// </summary>
        public ArgumentException(string message, string paramName)
            : base(message, paramName)
        {
        }
    }
}
