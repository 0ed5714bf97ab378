namespace BadgerNotes.Data.Enums;

/// <summary>
/// BadgerNotes enum that contains DisplayIdPairType.
/// </summary>
public enum DisplayIdPairType
{
    /// <summary>
    /// The tags
    /// </summary>
    Tags
}
