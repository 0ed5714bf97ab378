namespace BadgerNotes.Models.Timeline;

/// <summary>
/// The UTC window a timeline entry covers.
/// </summary>
public class TimelineDate(DateTime startDateUtc, DateTime endDateUtc)
{
    public DateTime StartDateUtc { get; } = startDateUtc;

    public DateTime EndDateUtc { get; } = endDateUtc;
}
