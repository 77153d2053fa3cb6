namespace Encore.Exception
{
    /// <summary>
    /// Thrown when a user can't be signed in.
    /// </summary>
    public class SecurityException : System.Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public SecurityException(string message)
            : base(message)
        {
        }
    }
}
