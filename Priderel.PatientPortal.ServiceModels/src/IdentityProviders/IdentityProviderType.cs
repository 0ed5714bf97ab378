namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
    public enum IdentityProviderType
    {
        Undefined = 0,
        /// <summary>
        /// Values must not be renumbered.
        /// </summary>
        Standard = 1, // Implicitly this is an antenatal registration journey, unless someone changes it for a baby timeline
        NhsLogin = 2 // Implicitly this is a baby timeline registration journey
    }
}
