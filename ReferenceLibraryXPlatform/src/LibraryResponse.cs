/*
 * Carries libraries returned by a server query, together with a flag saying whether the search
 * succeeded.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class LibraryResponse : IServerResponse<Library>
    {
        public List<Library> Results { get; set; }

        public bool SearchSucceeded { get; set; }
    }
}
