namespace Priderel.Shared.Mobile.Framework.Resources.Strings
{
    /// <summary>
    /// The framework's own button texts. Only the neutral (English) texts exist.
    /// </summary>
    public static class AppResources
    {
        public static string Ok => "OK";
        public static string Yes => "Yes";
        public static string No => "No";
        public static string Select => "Select";
        public static string Cancel => "Cancel";
    }
}
