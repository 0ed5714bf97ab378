/*
 * Shared date formats: "o" is the round-trip ISO form, and the trailing Z is copied as a literal.
 */
namespace Priderel.PatientPortal.ServiceModels
{
    public static class Configuration
    {
        public const string DatetimeMaskIso = "o";
        public const string DatetimeMaskUrlSafeLocal = "yyyyMMddTHHmmss";
        public const string DatetimeMaskUrlSafe = "yyyyMMddTHHmmssZ";
    }
}
