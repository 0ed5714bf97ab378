using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    /// <summary>
    /// BadgerNotes class that contains TempModel.
    /// </summary>
    public class TempModel : ITempModel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [PrimaryKey]
        public string Id { get; set; }
    }
}
