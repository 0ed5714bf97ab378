/*
 * Declares language handling: the supported list and default, the current choice, the
 * preferred-language override, and lookup by ISO 639-3 code. Lookups take three-letter codes, and
 * GetLanguagesForIso6393LanguageCodes maps a sequence of them to a read-only collection.
 */
using System.Collections.ObjectModel;
using BadgerNotes.Models;

namespace BadgerNotes.Services.Interfaces;

public interface ILanguageService
{
    ReadOnlyCollection<Language> BadgerNotesSupportedLanguages { get; }

    Language DefaultLanguage { get; }

    bool UsingForeignLanguage();

    Language GetSelectedLanguage();

    void LogLanguageOnCompletedRegistrationAndLogin(bool isRegistration);

    void OverrideSystemLanguageToPreferredLanguage();

    void SetPreferredLanguage(Language language);

    Language GetLanguageForIso6393LanguageCode(string iso_639_3_code);

    ReadOnlyCollection<Language> GetLanguagesForIso6393LanguageCodes(IEnumerable<string> iso_639_3_codes);
}
