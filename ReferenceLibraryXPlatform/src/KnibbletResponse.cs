/*
 * Carries knibblets returned by a server query, together with a flag saying whether the search
 * succeeded.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class KnibbletResponse : IServerResponse<Knibblet>
    {
        public List<Knibblet> Results { get; set; }

        public bool SearchSucceeded { get; set; }
    }

}
