/*
 * Carries heading trees returned by a server query, together with a flag saying whether the search
 * succeeded.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class HeadingResponse : IServerResponse<TreeNode>
    {
        public List<TreeNode> Results { get; set; }
        public bool SearchSucceeded { get; set; }
    }
}
