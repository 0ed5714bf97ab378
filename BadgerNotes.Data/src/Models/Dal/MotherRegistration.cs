using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
	/// <summary>
	/// One registration row per pregnancy, keyed by PregnancyEntityId.
	/// </summary>
	public class MotherRegistration : IMotherRegistration
    {
        /// <summary>
        /// The Primary Key for this Mother
        /// </summary>
        [PrimaryKey]
        public Guid PregnancyEntityId { get; set; }
    
        public bool DigIsReadOnly { get; set; }
    }
}
