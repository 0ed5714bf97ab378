/*
 * Holds a request for one library by Id with the content options wanted. The public constructor
 * sets only those two values and leaves LastUpdatedUtc at its default.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public class ClientLibraryRequest : IRequestItem
    {
        public Guid Id { get; set; }
        public ContentOptions ContentOptions { get; set; }
        public DateTime LastUpdatedUtc { get; set; }

        protected ClientLibraryRequest() { }

        public ClientLibraryRequest(Guid libraryId, ContentOptions contentOptions)
        {
            Id = libraryId;
            ContentOptions = contentOptions;
        }
    }
}
