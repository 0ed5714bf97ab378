namespace BadgerNotes.Enums
{
    /// <summary>
    /// The timeline item type, where we have both entry type objects, and
    /// also free text diary entries.
    /// </summary>
    public enum TimelineEntryItemType
    {
        /// <summary>
        /// The numbers are explicit and may be stored or compared as integers. Append new kinds at
        /// the end with new numbers rather than reusing or reordering existing ones.
        /// </summary>
        DiaryEntry = 0,
        RecommendedReading = 1,
        Appointment = 2,
        Ultrasound = 3,
        BloodTests = 4,
        HomeVisit = 5,
        HealthCentreVisit = 6,
        EndocrineTests = 7,
        BloodPressureMonitoring = 8,
        PulseOximetryMonitoring = 9,
        MaternityUnitAssessment = 10,
        ParentEducation = 11,
        RelaxationSessions = 12,
        ImageNoDiary = 13,
        Other = 14,
        Nutshell = 15,
        BabyDiary = 16,
        DiabetesTests = 17,
        DiabetesReview = 18,
        Screening = 19,
        BabyCheck = 20,
        /// <summary>
        /// Used for the postnatal timeline newborn hearing test screening entry.
        /// </summary>
        HearingTest = 21,
        /// <summary>
        /// Used for the postnatal timeline newborn infant feeding assessment entry.
        /// </summary>
        FeedingAssessment = 22
    }
}
