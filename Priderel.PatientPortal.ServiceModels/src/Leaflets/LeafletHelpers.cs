namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
    public static class LeafletHelpers
    {
        /// <summary>
        /// To be used in content editing to be replaced with the chosen domain when updating the content
        /// </summary>
        public const string AttachmentUrlDomainReplaceValue = "{DOMAIN}";
    }
}
