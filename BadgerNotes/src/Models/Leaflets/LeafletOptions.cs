/*
 * Holds a leaflet display mode and an optional entry number key, which stays null unless the
 * caller passes one.
 */
using BadgerNotes.Enums;

namespace BadgerNotes.Models.Leaflets
{
    public class LeafletOptions
    {
        public LeafletOptions(LeafletType mode, int? entryNumberKey = null)
        {
            Mode = mode;
            EntryNumberKey = entryNumberKey;
        }

        public LeafletType Mode { get; set; }
        public int? EntryNumberKey { get; set; }
    }
}
