/*
 * Provides a bit test for ContentOptions and the request for a single knibblet. A request with
 * NoteTimeUtc set asks for a version of the note at that time. InMemoryCache neither stores nor
 * returns knibblets for such requests.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public static class ContentOptionsExtensions
    {
        public static bool HasFlag(this ContentOptions value, ContentOptions flag)
        {
            // True when every bit of flag is also set in value. For example, value 0b101 with flag
            // 0b001 gives (0b101 & 0b001) == 0b001, so the result is true.
            return value == flag || (value & flag) == flag;
        }
    }

    public class ClientKnibbletRequest : IRequestItem
    {
        public Guid Id { get; set; }
        public ContentOptions ContentOptions { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public DateTime? NoteTimeUtc { get; set; }

        protected ClientKnibbletRequest() { }

        public ClientKnibbletRequest(Guid knibbletId, ContentOptions contentOptions)
        {
            Id = knibbletId;
            ContentOptions = contentOptions;
        }
    }
}
