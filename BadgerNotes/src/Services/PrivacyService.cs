/*
 * Fetches the privacy notice in the app's current language and records whether the user accepted
 * the policy. The acceptance flag is stored as text in the configuration repository under one key;
 * AcceptPolicy writes it and IsPolicyAccepted parses it back.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using LocalizationResourceManager.Maui;
using Priderel.PatientPortal.ServiceModels.GenericContent;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Services.Interfaces;

namespace BadgerNotes.Services
{
    public class PrivacyService : IPrivacyService
    {
        private readonly IHttpService _httpService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly ILocalizationResourceManager _localizationResourceManager;

        /// <summary>
        /// Both the write and the read use this key, so renaming it means answers stored earlier
        /// are no longer found.
        /// </summary>
        private const string AppPrivacyPolicyAccepted = "APP_PRIVACY_ACCEPTED";

        public PrivacyService(IHttpService httpService, IConfigurationRepository configurationRepository, ILocalizationResourceManager localizationResourceManager)
        {
            _httpService = httpService;
            _configurationRepository = configurationRepository;
            _localizationResourceManager = localizationResourceManager;
        }

        public async Task<ContentSections> GetPrivacyNotice(CancellationToken cancellationToken)
        {
            // Two-letter language code; for example, an English culture gives "en", and the URL
            // ends in GetPrivacyNotice/en.
            var culture = _localizationResourceManager.CurrentCulture.TwoLetterISOLanguageName;
            var url = $"api/PrivacyNoticeApi/GetPrivacyNotice/{culture}";
            var response = await _httpService.Post<ContentSections>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            return response.Success ? response.Value : null;
        }

        public async Task AcceptPolicy(bool accepted)
        {
            // bool.ToString stores "True" or "False", which bool.Parse reads back.
            await _configurationRepository.UpdateConfigurationAsync(AppPrivacyPolicyAccepted, accepted.ToString()).ConfigureAwait(false);
        }

        public async Task<bool> IsPolicyAccepted()
        {
            var configuration = await _configurationRepository.GetConfigurationAsync(AppPrivacyPolicyAccepted).ConfigureAwait(false);
            // No stored row gives false, and a stored "False" gives false too; only a parsed true
            // returns true.
            if (configuration != null && bool.Parse(configuration.Value)) return true;

            return false;
        }
    }
}
