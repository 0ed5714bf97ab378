/*
 * Groups a primary library identifier and a title with lists of library and Knibblet identifiers;
 * the public constructor stores the given lists by reference, not as copies.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class KnibbletGroupModel
	{
		public Guid PrimaryLibraryId { get; set; }
		public string Title { get; set; }
		public List<Guid> LibraryIds { get; set; }
		public List<Guid> KnibbletIds { get; set; }

		protected KnibbletGroupModel() { }

		public KnibbletGroupModel(
            Guid primaryLibraryId,
            string title,
            List<Guid> libraryIds,
            List<Guid> knibbletIds)
		{
            PrimaryLibraryId = primaryLibraryId;
			Title = title;
			LibraryIds = libraryIds;
			KnibbletIds = knibbletIds;
		}
	}
}
