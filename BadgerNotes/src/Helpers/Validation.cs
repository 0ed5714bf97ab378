using System.Net.Mail;

namespace BadgerNotes.Helpers
{
    public static class Validation
    {
        /// <summary>
        /// True for a single address written on its own, such as "jane.doe@example.test"; a
        /// display name ("Jane &lt;jane@example.test&gt;") or a list of addresses is rejected.
        /// </summary>
        public static bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            return MailAddress.TryCreate(email, out var address) && address.Address == email;
        }
    }
}
