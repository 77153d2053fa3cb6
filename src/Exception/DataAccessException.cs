namespace Encore.Exception
{
    /// <summary>
    /// Thrown when the data store can't be reached or refuses a call.
    /// </summary>
    public class DataAccessException : System.Exception
    {
        /// <summary>
        /// Creates the exception with its message and cause.
        /// </summary>
        public DataAccessException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
