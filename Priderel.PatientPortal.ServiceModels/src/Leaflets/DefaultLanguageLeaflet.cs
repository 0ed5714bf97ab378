/*
 * Describes a leaflet in one language by identifier, title, numeric type code, language code and
 * URL.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class DefaultLanguageLeaflet
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public int KnibbletType { get; set; }
		public string LanguageCode { get; set; }
		public string URL { get; set; }
	}
}
