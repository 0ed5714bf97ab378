/*
 * Stores an offline copy of a diary for an entity. The Diary object is kept out of the table and
 * persisted as JSON through DiaryJson.
 */
using BadgerNotes.Data.Models.Interfaces;
using Newtonsoft.Json;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

public class OfflineDiary : IOfflineDiary
{
    /// <summary>
    /// The auto-increment key means several rows may share one EntityId.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int OfflineDiaryId { get; set; }

    public Guid EntityId { get; set; }

    [Ignore]
    public Priderel.PatientPortal.ServiceModels.Diary.Diary Diary { get; set; }

    public string DiaryJson
    {
        get => Diary == null ? null : JsonConvert.SerializeObject(Diary);
        set
        {
            // A null or empty column value leaves Diary as it was instead of setting it to null.
            if (!string.IsNullOrEmpty(value))
            {
                Diary = JsonConvert.DeserializeObject<Priderel.PatientPortal.ServiceModels.Diary.Diary>(value);
            }
        }
    }

    public DateTime UpdatedOn { get; set; }
}
