/*
 * Conversation phases valued 0 to 2; default value is Antenatal.
 */
namespace BadgerNotes.Enums
{
    public enum ConversationType
    {
        Antenatal = 0,
        Birth = 1,
        Postnatal = 2
    }
}
