/*
 * Holds one stored timeline image with its format details and bytes. TimelineRepository finds a
 * row by pregnancy, linked entity, entry number, timeline type and image type.
 */
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Data.Models.Dal;

public class EntryImage : IEntryImage
{
    public Guid PregnancyEntityId { get; set; }

    public Guid LinkedEntityId { get; set; }

    public TimelineType TimelineType { get; set; }

    public int EntryNumberKey { get; set; }

    public string FormatAlias { get; set; }

    public string MimeType { get; set; }

    public DateTime ImageSavedOnUtc { get; set; }

    public byte[] ImageData { get; set; }

    public NoteImageType ImageType { get; set; }
}
