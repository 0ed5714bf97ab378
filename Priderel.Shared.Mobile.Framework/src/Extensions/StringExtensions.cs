namespace Priderel.Shared.Mobile.Framework.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The first maxLength characters; a shorter or null text is returned as it is.
        /// </summary>
        public static string Truncate(this string value, int maxLength) =>
            value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }
}
