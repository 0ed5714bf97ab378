/*
 * sqlite-net table row for a baby, keyed by BabyEntityId and holding pregnancy and diary Guids
 * plus a first name.
 */
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
	public class Baby : IBaby
	{
        [PrimaryKey]
        public Guid BabyEntityId { get; set; }

        public Guid PregnancyEntityId { get; set; }

        public Guid BabyDiaryEntityId { get; set; }

        public string BabyFirstname { get; set; }
    }
}
