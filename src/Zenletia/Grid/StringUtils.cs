namespace Zenletia.Grid
{
    public static class StringUtils
    {
        /// <summary>
        /// Ordinal (culture-free) suffix test; false when either string is null.
        /// </summary>
        public static bool EndsWith(string value, string suffix)
        {
            if (value == null || suffix == null)
                return false;
            return value.EndsWith(suffix, System.StringComparison.Ordinal);
        }
    }
}
