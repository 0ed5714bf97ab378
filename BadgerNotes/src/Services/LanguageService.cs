/*
 * Keeps the catalogue of known languages and applies the user's choice to the app's localization.
 * The constructor derives the subset marked SupportedInBadgerNotes, sorted by name, and picks
 * English from it as the default. A chosen culture is written both to the localization manager and
 * to the generated AppResources class, and is persisted under the "PreferredLanguage" preference
 * so OverrideSystemLanguageToPreferredLanguage can restore it. Language changes and the language
 * in use at registration or login are reported to both the log service and the event tracker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.Shared.Mobile.Framework.EventTracker;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Services;

public class LanguageService : ILanguageService
{
    private readonly IPreferences _preferences;
    private readonly ILogService _logService;
    private readonly IEventTrackerService _eventTrackerService;
    private readonly ILocalizationResourceManager _localizationResourceManager;
    
    public static readonly string EnglishCultureInfo = "en";

    /// <summary>
    /// Full list of supported Languages
    /// </summary>
    private ReadOnlyCollection<Language> AllSupportedLanguages { get; } = new(
        new List<Language>
        {
            new(AppResources.Bengali, "বাংলা", "bn", "ben", true, true),
            new(AppResources.English, "Eng", EnglishCultureInfo, "eng", true, true),
            new(AppResources.Lithuanian, "Lie", "lt", "lit", true, true),
            new(AppResources.Polish, "Pol", "pl", "pol", true, true),
            new(AppResources.Portuguese, "Port", "pt", "por", true, false),
            new(AppResources.Punjabi, "ਪੰਜਾਬੀ", "pa", "pan", true, true),
            new(AppResources.Romanian, "Rom", "ro", "ron", true, true),
            new(AppResources.Somali, "Soom", "so", "som", true, true),
            new(AppResources.Spanish, "Esp", "es", "spa", true, true),
            new(AppResources.Welsh, "Cym", "cy", "cym", true, false),
            new(AppResources.Albanian, "Alb", "sq", "sqi", false, true),
            new(AppResources.Amharic, "Amh", "am", "amh", false, true),
            new(AppResources.Arabic, "Ara", "ar", "ara", false, true),
            new(AppResources.Bulgarian, "Bul", "bg", "bul", false, true),
            new(AppResources.Chinese, "Zho", "zh", "zho", false, true),
            new(AppResources.Czech, "cze", "cs", "ces", false, true),
            new(AppResources.Dari, "Prs", "pr", "prs", false, true),
            new(AppResources.Dutch, "Nld", "nl", "nld", false, true),
            new(AppResources.Farsi, "Fas", "fa", "fas", false, true),
            new(AppResources.French, "Fra", "fr", "fra", false, true),
            new(AppResources.German, "Deu", "de", "deu", false, true),
            new(AppResources.Greek, "Ell", "el", "ell", false, true),
            new(AppResources.Gujarati, "Guj", "gu", "guj", false, true),
            new(AppResources.Hindi, "Hin", "hi", "hin", false, true),
            new(AppResources.Hungarian, "Hun", "hu", "hun", false, true),
            new(AppResources.Italian, "Ita", "it", "ita", false, true),
            new(AppResources.Japanese, "Jap", "ja", "jap", false, true),
            new(AppResources.Kurdish, "Kur", "ku", "kur", false, true),
            new(AppResources.Latvian, "Lav", "lv", "lav", false, true),
            new(AppResources.Maori, "Mri", "mi", "mri", false, true),
            new(AppResources.Pashto, "Pus", "ps", "pus", false, true),
            new(AppResources.Russian, "Rus", "ru", "rus", false, true),
            new(AppResources.Slovakian, "Slo", "sk", "slk", false, true),
            new(AppResources.Tamil, "Tam", "ta", "tam", false, true),
            new(AppResources.Tigrinya, "Tir", "ti", "tir", false, true),
            new(AppResources.Turkish, "Tur", "tr", "tur", false, true),
            new(AppResources.Urdu, "Urd", "ur", "urd", false, true),
            new(AppResources.Vietnamese, "Vie", "vi", "vie", false, true),
            new(AppResources.Mandarin, "Cmn", "zh", "cmn", false, true)
        });

    /// <summary>
    /// Only the languages that are technically supported in the mobile application
    /// </summary>
    public ReadOnlyCollection<Language> BadgerNotesSupportedLanguages { get; }

    /// <summary>
    /// Our default language.
    /// </summary>
    public Language DefaultLanguage { get; }
    
    public LanguageService(IPreferences preferences, ILogService logService, IEventTrackerService eventTrackerService, ILocalizationResourceManager localizationResourceManager)
    {
        _preferences = preferences;
        _logService = logService;
        _eventTrackerService = eventTrackerService;
        _localizationResourceManager = localizationResourceManager;

        // Set our supported languages list - requires AllSupportedLanguages to be instantiated first
        BadgerNotesSupportedLanguages = AllSupportedLanguages
            .Where(x => x.SupportedInBadgerNotes)
            .OrderBy(l => l.Name)
            .ToList().AsReadOnly();
        
        // Set default language - requires BadgerNotesSupportedLanguages to be set first
        DefaultLanguage = BadgerNotesSupportedLanguages.FirstOrDefault(l => l.CultureInfo == LanguageService.EnglishCultureInfo);
    }

    /// <summary>
    /// GetSelectedLanguage falls back to DefaultLanguage, so a current culture with no matching
    /// supported language counts as not foreign.
    /// </summary>
    public bool UsingForeignLanguage()
    {
        return GetSelectedLanguage() != DefaultLanguage;
    }

    public Language GetSelectedLanguage()
    {
        // Matches on the two-letter code of the current culture. For example, "pl-PL" gives "pl"
        // and selects the Polish entry if it is in the supported list, while an unmatched code
        // falls back to the default.
        var selectedLanguage = BadgerNotesSupportedLanguages.FirstOrDefault(pro => pro.CultureInfo == _localizationResourceManager.CurrentCulture.TwoLetterISOLanguageName);

        return selectedLanguage ?? DefaultLanguage;
    }

    public void LogLanguageOnCompletedRegistrationAndLogin(bool isRegistration)
    {
        // The same payload goes to both the log service and the event tracker: the activity name
        // is the key and the culture's English name is the value.
        var activityType = isRegistration ?  ActivityType.LanguageOnCompletedRegistration : ActivityType.LanguageOnCompletedLogin;
        
        // The log call is not awaited, so this method returns before logging finishes and does not
        // see any fault that logging raises.
        _ = _logService.LogActivityAsync(activityType,
            new Dictionary<string, string> { { activityType.ToString(), _localizationResourceManager.CurrentCulture.EnglishName } });
        _eventTrackerService.SendEvent(activityType.ToString(), new Dictionary<string, string> { { activityType.ToString(), _localizationResourceManager.CurrentCulture.EnglishName } });
    }

    public void OverrideSystemLanguageToPreferredLanguage()
    {
        // With no saved preference, the default is the current culture's own two-letter code, so
        // an "en-GB" culture becomes the neutral "en" culture.
        var preferredLanguage = _preferences.Get("PreferredLanguage", _localizationResourceManager.CurrentCulture.TwoLetterISOLanguageName);

        _localizationResourceManager.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(preferredLanguage);
        // AppResources has its own Culture, so it is set as well, which makes strings read through
        // the generated class use the same culture as the localization manager.
        BadgerNotes.Resources.Strings.AppResources.Culture = _localizationResourceManager.CurrentCulture;
    }

    public void SetPreferredLanguage(Language language)
    {
        _localizationResourceManager.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(language.CultureInfo);
        
        BadgerNotes.Resources.Strings.AppResources.Culture = _localizationResourceManager.CurrentCulture;
        // Only the two-letter code is stored, and that is the value
        // OverrideSystemLanguageToPreferredLanguage reads back.
        _preferences.Set("PreferredLanguage", _localizationResourceManager.CurrentCulture.TwoLetterISOLanguageName);
        
        var activityType = ActivityType.NewLanguageSelected;
        _ = _logService.LogActivityAsync(activityType,
            new Dictionary<string, string> { { activityType.ToString(), _localizationResourceManager.CurrentCulture.EnglishName } });
        _eventTrackerService.SendEvent(activityType.ToString(), new Dictionary<string, string> { { activityType.ToString(), _localizationResourceManager.CurrentCulture.EnglishName } });
    }

    /// <summary>
    /// Maps ISO 639-3 codes to languages from the full list, skipping unknown codes and repeats,
    /// then sorts the result by name. For example, ["pol", "xyz", "pol", "eng"] yields English and
    /// Polish once each. The result can include languages that are not supported in the app.
    /// </summary>
    public ReadOnlyCollection<Language> GetLanguagesForIso6393LanguageCodes(IEnumerable<string> iso_639_3_codes)
    {
        var languages = new List<Language>();
        foreach (var iso_639_3_code in iso_639_3_codes)
        {
            var language = AllSupportedLanguages.FirstOrDefault(x => x.ISO_639_3_Code == iso_639_3_code);
            // Contains finds repeats because each match is the same instance taken from
            // AllSupportedLanguages.
            if (language == null || languages.Contains(language)) continue;
            languages.Add(language);
        }

        return languages.OrderBy(x => x.Name).ToList().AsReadOnly();
    }
    
    public Language GetLanguageForIso6393LanguageCode(string iso_639_3_code)
    {
        // An unknown code falls back to DefaultLanguage rather than null, and a known code may
        // return a language outside BadgerNotesSupportedLanguages.
        return AllSupportedLanguages.FirstOrDefault(x => x.ISO_639_3_Code == iso_639_3_code) ?? DefaultLanguage;
    }
}
