namespace ExclusionUtility
{
    static class StringUtils
    {
        /// <summary>
        /// Drops the first and the last character, the quotes around a token.
        /// </summary>
        public static string DeleteBrackets(string str)
        {
            if (str.Length < 2)
                return str;
            return str.Substring(1, str.Length - 2);
        }
    }
}
