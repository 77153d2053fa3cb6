namespace Encore.Utilities
{
    /// <summary>
    /// Small helpers.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// True when both arrays hold the same bytes; two nulls are equal, one null is not.
        /// </summary>
        public static bool CompareBytes(byte[] first, byte[] second)
        {
            if (first == null || second == null)
            {
                return first == second;
            }
            if (first.Length != second.Length)
            {
                return false;
            }
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
