/*
 * Returns the calling member's name, supplied through CallerMemberName when no argument is passed.
 */
using System.Runtime.CompilerServices;

namespace BadgerNotes.Helpers
{
    public static class CompilerHelpers
    {
        public static string GetCurrentMethod([CallerMemberName] string method = "")
        {
            return method;
        }
    }
}
