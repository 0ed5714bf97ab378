/*
 * Holds a request for one heading by Id with the content options wanted. The public constructor
 * sets only those two values, so LastUpdatedUtc keeps its default until it is assigned.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public class ClientHeadingRequest : IRequestItem
    {
        public Guid Id { get; set; }
        public ContentOptions ContentOptions { get; set; }
        public DateTime LastUpdatedUtc { get; set; }

        protected ClientHeadingRequest() { }

        public ClientHeadingRequest(Guid headingId, ContentOptions contentOptions)
        {
            Id = headingId;
            ContentOptions = contentOptions;
        }
    }
}
