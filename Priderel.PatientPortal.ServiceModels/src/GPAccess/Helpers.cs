/*
 * Holds the button text, description and explanation for sharing notes with a GP, as public static
 * string fields that other code reads.
 */
namespace Priderel.PatientPortal.ServiceModels.GPAccess
{
    public static class Helpers
    {
        public static string ShareNotesWithGPButtonText = "Share notes with my GP";
        public static string ShareNotesWithGPDescription = "Securely share your notes with your GP";
        public static string ShareNotesExplanation = "You can give your GP temporary access to view your notes. They will only be able to view your notes and will not be able to view other information such as your Personal Timeline.";
    }
}
