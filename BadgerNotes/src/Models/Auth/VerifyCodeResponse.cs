/*
 * Result of a code check: whether it verified and the user exists.
 */
namespace BadgerNotes.Models.Auth
{
    public class VerifyCodeResponse
    {
        public bool Verified { get; set; }
        public bool IsExistingUser { get; set; }
    }
}
