/*
 * Conversation phases; Antenatal, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.SupportConversation
{
    public enum SupportConversationType
    {
        Antenatal = 0,
        Birth = 1,
        Postnatal = 2
    }
}
