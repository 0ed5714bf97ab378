/*
 * Declares the language steps for content items: collect their distinct language codes, decide
 * from those codes whether to offer a selector, and then narrow items using a selected code and a
 * default leaflet code, starting from either raw or already extended items.
 */
using System.Collections.Generic;
using ReferenceLibraryXPlatform.Models;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Chooses which language of each content item to show.
    /// </summary>
    public interface IReferenceLibraryLanguageService
    {
        bool ShouldShowLanguageSelector(IEnumerable<string> languageCodes);
        IEnumerable<string> GetDistinctLanguageCodes(List<Knibblet> knibblets);
        List<ExtendedLocalizedKnibblet> ProcessLocalizedKnibbletsForSelectedLanguageCode(List<Knibblet> allKnibblets,
            string selectedLanguageCode, string defaultLeafletLanguageCode);
        List<ExtendedLocalizedKnibblet> FilterLocalizedKnibbletsByLanguageCode(List<ExtendedLocalizedKnibblet> allKnibblets,
            string selectedLanguageCode, string defaultLeafletLanguageCode);
    }
}
