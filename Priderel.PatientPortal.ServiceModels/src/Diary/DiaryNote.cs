/*
 * A note with an id, time, title, text and author name. Images holds ids only, and this class
 * never creates that list.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    public class DiaryNote
    {
        public Guid NoteId { get; set; }

        public DateTime NoteTime { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string FullName { get; set; }

        public List<Guid> Images { get; set; }
    }
}
