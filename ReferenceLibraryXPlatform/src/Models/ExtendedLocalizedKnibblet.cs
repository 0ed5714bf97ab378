using System;

namespace ReferenceLibraryXPlatform.Models
{
    public class ExtendedLocalizedKnibblet : Knibblet
    {
        public bool IsLocalizedKnibblet { get; set; }
        public Guid DefaultLanguageKnibbletId { get; set; }
        public KnibbletType DefaultLanguageKnibbletType { get; set; }
        public string DefaultLanguageUrl { get; set; }
        public string DefaultLanguageCode { get; set; }

        /// <summary>
        /// Helper constructor.
        /// </summary>
        /// <param name="knibblet">Knibblet instance to use to seed the values of the extended knibblet.</param>
        public ExtendedLocalizedKnibblet(Knibblet knibblet)
        {
            // Only public fields and properties are copied, and the copy is shallow, so
            // reference-type values are shared with the source.
            foreach (var field in knibblet.GetType().GetFields())
            {
                field.SetValue(this, field.GetValue(knibblet));
            }
            
            // This reads the source's runtime type, so a subclass property that the base Knibblet
            // lacks throws on SetValue. A read-only property also throws.
            foreach (var property in knibblet.GetType().GetProperties())
            {
                property.SetValue(this,property.GetValue(knibblet));
            }
        }

        /// <summary>
        /// Helper method to set values on extended parts of the object.
        /// </summary>
        /// <param name="defaultLanguageKnibbletId">GUID of the default language knibblet.</param>
        /// <param name="defaultLanguageKnibbletType">Type of default language knibblet.</param>
        /// <param name="defaultLanguageUrl">Default langauge URL.</param>
        /// <param name="defaultLanguageCode">Default language code (i.e 'en')</param>
        public void SetExtendedProperties(Guid defaultLanguageKnibbletId, KnibbletType defaultLanguageKnibbletType, string defaultLanguageUrl, string defaultLanguageCode)
        {
            IsLocalizedKnibblet = true;
            DefaultLanguageKnibbletId = defaultLanguageKnibbletId;
            DefaultLanguageKnibbletType = defaultLanguageKnibbletType;
            DefaultLanguageUrl = defaultLanguageUrl;
            DefaultLanguageCode = defaultLanguageCode;
        }
    }
}
