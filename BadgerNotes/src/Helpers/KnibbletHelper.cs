/*
 * Builds a knibblet URL: Chart types get their path joined to the base URL, and other types keep
 * the given URL unchanged.
 */
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Helpers
{
    public static class KnibbletHelper
    {
        public static string BuildKnibbletUrl(string knibbletUrl, KnibbletType type, string baseUrl)
        {
            return type == KnibbletType.Chart ? CombineUrl(baseUrl, knibbletUrl) : knibbletUrl;
        }

        public static string CombineUrl(string baseUrl, string relativePath)
        {
            // All trailing and leading slashes are trimmed at the join, so "a//" and "/b" give
            // "a/b".
            return $"{baseUrl.TrimEnd('/')}/{relativePath.TrimStart('/')}";
        }
    }
}
