/*
 * Models leaflets as a tree: each LeafletItem can hold child items, a detail block and a
 * default-language leaflet, while LeafletItemDetail carries a description, optional thumbnail,
 * language and URL.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class LeafletItem
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public int KnibbletType { get; set; }
		public List<LeafletItem> Items { get; set; }
		public LeafletItemDetail Detail { get; set; }
		public DefaultLanguageLeaflet DefaultLeaflet { get; set; }
	}

	public class LeafletItemDetail
	{
		public string Description { get; set; }
		public Guid? ThumbnailId { get; set; }
		public string LanguageCode { get; set; }
		public string Url { get; set; }
	}
}
