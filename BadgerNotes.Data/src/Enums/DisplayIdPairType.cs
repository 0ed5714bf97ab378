namespace BadgerNotes.Data.Enums;

/// <summary>
/// BadgerNotes enum that contains DisplayIdPairType.
/// </summary>
[SQLite.StoreAsText] // stored as its name, which the tag queries in ReferenceLibraryRepository match
public enum DisplayIdPairType
{
    /// <summary>
    /// The tags
    /// </summary>
    Tags
}
