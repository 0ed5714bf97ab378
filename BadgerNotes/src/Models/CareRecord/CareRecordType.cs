namespace BadgerNotes.Models.CareRecord
{
    /// <summary>
    /// The value 2 is skipped, and MaternityNotes is 0, so an unset value reads as MaternityNotes.
    /// </summary>
    public enum CareRecordType
    {
        /// <summary>
        /// For Home Screen Care Records.
        /// </summary>
        MaternityNotes = 0,

        /// <summary>
        /// For Home Screen Care Records.
        /// </summary>
        BabyDiary = 1,

        /// <summary>
        /// For Home Screen Care Records.
        /// </summary>
        NoCareRecords = 3,

        /// <summary>
        /// For Home Screen Care Records.
        /// </summary>
        NoActiveCareRecords = 4,
        Error = 5
    }
}
