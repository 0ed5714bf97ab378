namespace BadgerNotes.Enums
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a named leaflet type.
    /// </summary>
    public enum LeafletType
    {
        All = 1,
        Recommended = 2,
        // By elimination, everything that isn't recommended
        Other = 3
    }
}
