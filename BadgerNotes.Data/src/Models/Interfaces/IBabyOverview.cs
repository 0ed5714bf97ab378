using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IBabyOverview.
/// </summary>
public interface IBabyOverview
{
    /// <summary>
    /// Gets or sets the primary key.
    /// </summary>
    /// <value>The primary key.</value>
    string BabyOverviewPrimaryKey { get; set; }

    /// <summary>
    /// Gets or sets the pregnancy entity identifier.
    /// </summary>
    /// <value>The pregnancy entity identifier.</value>
    Guid PregnancyEntityId { get; set; }

    /// <summary>
    /// Gets or sets the linked entity identifier.
    /// </summary>
    /// <value>The linked entity identifier.</value>
    Guid LinkedEntityId { get; set; }

    /// <summary>
    /// Gets or sets the entry number key.
    /// </summary>
    /// <value>The entry number key.</value>
    int EntryNumberKey { get; set; }

    /// <summary>
    /// Gets or sets the entry number display.
    /// </summary>
    /// <value>The entry number display.</value>
    int EntryNumberDisplay { get; set; }

    /// <summary>
    /// Gets or sets the day of life text.
    /// </summary>
    /// <value>The day of life text.</value>
    string DayOfLifeText { get; set; }

    /// <summary>
    /// Gets or sets the first name.
    /// </summary>
    /// <value>The first name.</value>
    string FirstName { get; set; }

    /// <summary>
    /// Gets or sets the surname.
    /// </summary>
    /// <value>The surname.</value>
    string Surname { get; set; }

    /// <summary>
    /// Gets or sets the born on text.
    /// </summary>
    /// <value>The born on text.</value>
    string BornOnText { get; set; }

    /// <summary>
    /// Gets or sets the unit location text.
    /// </summary>
    /// <value>The unit location text.</value>
    string UnitLocationText { get; set; }

    /// <summary>
    /// Gets or sets the summary title.
    /// </summary>
    /// <value>The summary title.</value>
    string SummaryTitle { get; set; }

    /// <summary>
    /// Gets or sets the summary URL link text.
    /// </summary>
    /// <value>The summary URL link text.</value>
    string SummaryUrlLinkText { get; set; }

    /// <summary>
    /// Gets or sets the summary URL.
    /// </summary>
    /// <value>The summary URL.</value>
    string SummaryUrl { get; set; }

    /// <summary>
    /// Gets or sets the summary.
    /// </summary>
    /// <value>The summary.</value>
    string Summary { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [show baby diary].
    /// </summary>
    /// <value><c>true</c> if [show baby diary]; otherwise, <c>false</c>.</value>
    bool ShowBabyDiary { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [show baby diary reports].
    /// </summary>
    /// <value><c>true</c> if [show baby diary reports]; otherwise, <c>false</c>.</value>
    bool ShowBabyDiaryReports { get; set; }

    /// <summary>
    /// Gets or sets the entry image upload time.
    /// </summary>
    /// <value>The entry image upload time.</value>
    DateTime? EntryImageUploadTime { get; set; }
}
