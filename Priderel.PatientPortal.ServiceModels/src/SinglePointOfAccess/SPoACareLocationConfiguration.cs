/*
 * Holds per-care-location settings for the single point of access flow: identity, country, URL
 * route, names, referral and area text, privacy contact details, contact text and the patient
 * number label. A List subclass names a collection of these and can start empty or from an
 * existing list.
 */
using System;
using System.Collections.Generic;
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;

namespace Priderel.PatientPortal.ServiceModels.SinglePointOfAccess
{
    public class SinglePointOfAccessCareLocationConfigurations : List<SinglePointOfAccessCareLocationConfiguration>
    {
        public SinglePointOfAccessCareLocationConfigurations() : base()
        {
            
        }

        /// <summary>
        /// List&lt;T&gt;'s collection constructor copies the items into a new list. Later changes
        /// to the source list do not affect this one, though both lists share the same
        /// configuration objects.
        /// </summary>
        public SinglePointOfAccessCareLocationConfigurations(List<SinglePointOfAccessCareLocationConfiguration> list) : base(list)
        {
            
        }
    }


    public class SinglePointOfAccessCareLocationConfiguration
    {
        /// <summary>
        /// Protected, so outside code must use the full constructor and supply every setting.
        /// </summary>
        protected SinglePointOfAccessCareLocationConfiguration()
        {
            
        }

        /// <summary>
        /// Stores each argument unchanged, with no null or format checks; for example, a null
        /// urlRoute stays null.
        /// </summary>
        public SinglePointOfAccessCareLocationConfiguration(Guid entityId,
            CareLocationCountry country,
            string urlRoute,
            string abbreviatedName,
            string fullName,
            string referralMethodDescription,
            string careLocationGeographicalArea,
            string privacyNoticeWhatAreMyRightsContactInfo,
            string contactText,
            string patientNumberIdentifier)
        {
            EntityId = entityId;
            Country = country;
            UrlRoute = urlRoute;
            AbbreviatedName = abbreviatedName;
            FullName = fullName;
            ReferralMethodDescription = referralMethodDescription;
            CareLocationGeographicalArea = careLocationGeographicalArea;
            PrivacyNoticeWhatAreMyRightsContactInfo = privacyNoticeWhatAreMyRightsContactInfo;
            ContactText = contactText;
            PatientNumberIdentifier = patientNumberIdentifier;
        }

        public Guid EntityId { get; set; }
        public CareLocationCountry Country { get; set; }
        public string UrlRoute { get; set; }
        public string AbbreviatedName { get; set; }
        public string FullName { get; set; }
        public string ReferralMethodDescription { get; set; }
        public string CareLocationGeographicalArea { get; set; }
        public string PrivacyNoticeWhatAreMyRightsContactInfo { get; set; }
        public string ContactText { get; set; }
        public string PatientNumberIdentifier { get; set; }
    }
}
