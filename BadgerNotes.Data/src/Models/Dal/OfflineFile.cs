using SQLite;
using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Data.Models.Dal
{
	/// <summary>
	/// Keyed by a string, so storing a file under an existing Key clashes with the row already
	/// there.
	/// </summary>
	public class OfflineFile : IOfflineFile
    {
        /// <summary>
        /// Primary key
        /// </summary>
		[PrimaryKey]
        public string Key { get; set; }

        public byte[] Bytes { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// DateTime the file was added to the database.
        /// </summary>
        public DateTime InsertedOn { get; set; }
    }
}
