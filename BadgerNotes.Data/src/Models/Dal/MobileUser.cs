using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    /// <summary>
    /// One row per Id; SelectedEntityId remembers the last chosen pregnancy.
    /// </summary>
    public class MobileUser : IMobileUser
    {
        /// <summary>
        /// Username of MUM user
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Displayname of MUM user
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Username of MUM user
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Passcode of MUM user
        /// </summary>
        public string Passcode { get; set; }

        /// <summary>
        /// Password of MUM user
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Last selected pregnancy of MUM user
        /// </summary>
        public Guid SelectedEntityId { get; set; }
    }
}
