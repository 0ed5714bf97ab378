namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IConfiguration.
/// </summary>
public interface IConfiguration
{
    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    /// <value>The key.</value>
    string Key { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    string Value { get; set; }
}
