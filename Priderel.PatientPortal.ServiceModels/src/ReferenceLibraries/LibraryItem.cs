/*
 * Pairs a library id with an item id to point at one item in a reference library. The
 * parameterless constructor leaves both as Guid.Empty.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.ReferenceLibraries
{
    public class LibraryItem
    {
        public LibraryItem()
        {
            
        }

        public LibraryItem(Guid libraryId, Guid itemId)
        {
            LibraryId = libraryId;
            ItemId = itemId;
        }

        public Guid LibraryId { get; set; }
        public Guid ItemId { get; set; }
    }
}
