/*
 * Stores a Guid paired with a display name, tagged with a DisplayIdPairType and a related item
 * Guid. The auto-increment key allows a repeated Id.
 */
using BadgerNotes.Data.Enums;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    public class OfflineDisplayIdPair : IOfflineDisplayIdPair
    {
        [PrimaryKey, AutoIncrement]
        public int PrimaryKeyId { get; set; }

        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public Guid RelatedItemId { get; set; }

        public DisplayIdPairType Type { get; set; }
    }
}
