/*
 * Lists recommended reading identifiers; the constructor starts the list empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class FullRecommendedReadingResponseModel
	{
		public List<Guid> RecommendedReadingIds { get; set; }
		public FullRecommendedReadingResponseModel()
		{
			this.RecommendedReadingIds = new List<Guid>();
		}
	}
}
