namespace BadgerNotes.Data.Models.Interfaces
{
    /// <summary>
    /// BadgerNotes interface method that contains ITempModel.
    /// </summary>
    public interface ITempModel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        string Id { get; set; }
    }
}
