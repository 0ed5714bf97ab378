/*
 * Flat leaflet record combining an integer leaflet id with entity, image, attachment and care
 * location identifiers, image links, text content, and attachment data with its type.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class LeafletModel
	{
		public int LeafletId { get; set; }
		public string ImageUrl { get; set; }
		public string ImageUri { get; set; }
		public string Title { get; set; }
		public string Content { get; set; }
		public string Summary { get; set; }
		public Guid EntityID { get; set; }
		public Guid ImageID { get; set; }
		public Guid AttachmentID { get; set; }
		public string AttachmentData { get; set; }
		public string AttachmentType { get; set; }
		public Guid CareLocationId { get; set; }
	}
}
