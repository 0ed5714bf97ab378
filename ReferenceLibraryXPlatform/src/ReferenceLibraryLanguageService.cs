using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using ReferenceLibraryXPlatform.Models;

namespace ReferenceLibraryXPlatform
{
    public class ReferenceLibraryLanguageService : IReferenceLibraryLanguageService
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public ReferenceLibraryLanguageService(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Decides whether the language selector should show, based on
        /// the number of languages present in the knibblets.
        /// </summary>
        /// <param name="languageCodes">List of all language codes present in the knibblets</param>
        /// <returns>True if language selector should show</returns>
        public bool ShouldShowLanguageSelector(IEnumerable<string> languageCodes)
        {
            if (languageCodes == null)
            {
                return false;
            }
            // More than one distinct code is needed to show the selector. Duplicate codes are
            // counted, so callers should pass distinct values.
            return languageCodes.Count() > 1;
        }

        /// <summary>
        /// Get all of the different language codes present on the content knibblets
        /// </summary>
        /// <param name="knibblets">List of content knibblets</param>
        /// <returns>List of language codes as strings</returns>
        public IEnumerable<string> GetDistinctLanguageCodes(List<Knibblet> knibblets)
        {
            return knibblets
                .Select(x => x.LanguageCode)
                .Distinct();
        }

        /// <summary>
        /// Processes knibblet dataset down to selected language knibblets.
        /// Handles logic related to filling in missing translations with the default language.
        /// </summary>
        /// <param name="allKnibblets">Full knibblet data set.</param>
        /// <param name="selectedLanguageCode">Langauge code that is selected.</param>
        /// <param name="defaultLeafletLanguageCode">Default langauge code of the profile.</param>
        /// <returns>List of knibblets for selected language, falls back to profile default language when missing.</returns>
        public List<ExtendedLocalizedKnibblet> ProcessLocalizedKnibbletsForSelectedLanguageCode(List<Knibblet> allKnibblets,
            string selectedLanguageCode, string defaultLeafletLanguageCode)
        {
            var result = new List<ExtendedLocalizedKnibblet>();
            // This changes the caller's items in place. A key that already carries the library
            // prefix is left as it is, so processing the same objects again keeps keys matching.
            allKnibblets = EnforceLocalizationKeyUniqueness(allKnibblets);
            var knibbletsGroupedByKey = allKnibblets.GroupBy(x => x.LocalizationKey);

            foreach (var knibbletGroup in knibbletsGroupedByKey)
            {
                try
                {
                    // Items with no localization key, or any call where the selected language is
                    // the default, are passed through unchanged with no fallback step.
                    if (knibbletGroup.Key == null || (selectedLanguageCode == defaultLeafletLanguageCode))
                    {
                        result.AddRange(knibbletGroup.Select(x => new ExtendedLocalizedKnibblet(x)));
                        continue;
                    }

                    // Append with default language instance
                    var defaultLanguageKnibblet = knibbletGroup.FirstOrDefault(x => x.LanguageCode == defaultLeafletLanguageCode);
                    // A group with no default-language version is dropped completely, even if it
                    // has a selected-language version.
                    if (defaultLanguageKnibblet == null)
                    {
                        continue;
                    }

                    // Replace with selected language if available, fall back to default language if missing
                    var selectedLanguageKnibblet = knibbletGroup.FirstOrDefault(x => x.LanguageCode == selectedLanguageCode);
                    if (selectedLanguageKnibblet == null)
                    {
                        result.Add(new ExtendedLocalizedKnibblet(defaultLanguageKnibblet));
                    }
                    else
                    {
                        var localized = new ExtendedLocalizedKnibblet(selectedLanguageKnibblet);
                        // The selected-language copy keeps the default version's id, type, URL and
                        // code, so callers can reach the default version from it.
                        localized.SetExtendedProperties(defaultLanguageKnibblet.Id, defaultLanguageKnibblet.KnibbletType,
                            defaultLanguageKnibblet.Url,
                            defaultLanguageKnibblet.LanguageCode);
                        result.Add(localized);
                    }
                }
                catch (Exception e)
                {
                    // A failing group is logged and skipped, so the result can be shorter than the
                    // number of groups with no error raised.
                    _logger.LogError(e, GetType().Name + ".ProcessLocalizedKnibbletsForSelectedLanguageCode() - Failed to process knibblets for localisation.");
                }
            }

            return result;
        }

        /// <summary>
        /// Filter all localized content by the selected language code, sorted alphabetically.
        /// Sorts the default language content alphabetically and then appends it to content for
        /// selected language if needed.
        /// </summary>
        /// <param name="allKnibblets">List of content knibblets, still containing extended properties with default language values.</param>
        /// <param name="selectedLanguageCode">Langauge code that is selected.</param>
        /// <param name="defaultLeafletLanguageCode">Default langauge code of the profile.</param>
        /// <returns>List of content knibblets, filtered by the selected langauge code sorted alphabetically.</returns>
        public List<ExtendedLocalizedKnibblet> FilterLocalizedKnibbletsByLanguageCode(List<ExtendedLocalizedKnibblet> allKnibblets, string selectedLanguageCode,
            string defaultLeafletLanguageCode)
        {
            var result = new List<ExtendedLocalizedKnibblet>();

            // When the two languages are the same, this step is skipped so default-language items
            // are not added twice.
            if (selectedLanguageCode != defaultLeafletLanguageCode)
            {
                // Selected-language items come first, sorted by title, and default-language
                // fallbacks follow, also sorted by title.
                result.AddRange(allKnibblets.Where(x => x.LanguageCode == selectedLanguageCode).OrderBy(x => x.Title));
            }

            result.AddRange(allKnibblets.Where(x => x.LanguageCode == defaultLeafletLanguageCode).OrderBy(x => x.Title));

            return result;
        }

        /// <summary>
        /// For all knibblets that are localized, prefix the localization key with the unique id of the library.
        /// This means that each localization key will be unique globally.
        /// </summary>
        /// <param name="knibblets">All knibblets in library.</param>
        /// <returns>Knibblets with localization keys mapped to be globally unique.</returns>
        private static List<Knibblet> EnforceLocalizationKeyUniqueness(List<Knibblet> knibblets)
        {
            foreach (var knibblet in knibblets)
            {
                if (!string.IsNullOrEmpty(knibblet.LocalizationKey))
                {
                    // Items with no related library are prefixed with the empty Guid. Such keys
                    // can still clash across libraries.
                    var libraryId = knibblet.RelatedLibraryIds == null || knibblet.RelatedLibraryIds.Count == 0
                        ? Guid.Empty
                        : knibblet.RelatedLibraryIds.First();
                    var prefix = $"{libraryId}_";
                    if (!knibblet.LocalizationKey.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        knibblet.LocalizationKey = prefix + knibblet.LocalizationKey;
                    }
                }
            }

            return knibblets;
        }
    }
}
