/*
 * Models support conversations: each has a type, title, local creation and review times, an
 * editable flag and optionally a data item group view. Constructors derive a URL-safe creation
 * timestamp once, and read-only properties format the times for display.
 * SupportConversationListContainer holds conversations of one type and splits them by IsEditable
 * into the newest editable one and the reviewed ones, newest review first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace Priderel.PatientPortal.ServiceModels.SupportConversation
{
    public class SupportConversation
    {
        public SupportConversation()
        {
            
        }

        /// <summary>
        /// Leaves DIGViewModel null; the next constructor is identical except that it also attaches
        /// the view model.
        /// </summary>
        public SupportConversation(Guid entityId,
                                    SupportConversationType conversationType, 
                                    string title, 
                                    DateTime? noteCreatedOnLocal, 
                                    DateTime? reviewedOnLocal, 
                                    bool isEditable)
        {
            EntityId = entityId;
            ConversationType = conversationType;
            Title = title;
            NoteCreatedOnLocal = noteCreatedOnLocal;
            ReviewedOnLocal = reviewedOnLocal;
            IsEditable = isEditable;
            // NoteCreatedOnLocalUrlSafe is computed only here. Setting NoteCreatedOnLocal later
            // through its setter does not refresh it.
            SetNoteCreatedOnLocalUrlSafe();
        }

        public SupportConversation(Guid entityId,
            SupportConversationType conversationType,
            string title,
            DateTime? noteCreatedOnLocal,
            DateTime? reviewedOnLocal,
            bool isEditable,
            DataItemGroupViewModel digViewModel)
        {
            EntityId = entityId;
            ConversationType = conversationType;
            Title = title;
            NoteCreatedOnLocal = noteCreatedOnLocal;
            ReviewedOnLocal = reviewedOnLocal;
            IsEditable = isEditable;

            // The view model is the only extra step. The URL-safe timestamp is still derived after
            // all fields are set, so it sees the final NoteCreatedOnLocal.
            DIGViewModel = digViewModel;

            SetNoteCreatedOnLocalUrlSafe();
        }

        public Guid EntityId { get; set; }
        public SupportConversationType ConversationType { get; set; }
        public string Title { get; set; }
        public DateTime? NoteCreatedOnLocal { get; set; }
        public DateTime? ReviewedOnLocal { get; set; }
        public bool IsEditable { get; set; }
        public DataItemGroupViewModel DIGViewModel { get; set; }


        /// <summary>
        /// Has a public setter, so a direct assignment can make it disagree with
        /// NoteCreatedOnLocal. The parameterless constructor leaves it null.
        /// </summary>
        public string NoteCreatedOnLocalUrlSafe { get; set; }

        /// <summary>
        /// Computed on each read: a two-digit day, the current culture's abbreviated month name, a
        /// two-digit year, the literal word at, then 24-hour hours and minutes. Null when there is
        /// no creation time.
        /// </summary>
        public string NoteCreatedOnLocalReadable
        {
            get => NoteCreatedOnLocal.HasValue ? NoteCreatedOnLocal.Value.ToString("dd MMM yy 'at' HH:mm") : null;
        }

        public string ReviewedOnLocalReadable
        {
            get => ReviewedOnLocal.HasValue ? ReviewedOnLocal.Value.ToString("dd MMM yy 'at' HH:mm") : null;
        }

        /// <summary>
        /// Builds "Reviewed on " followed by the readable review time, and returns null when
        /// ReviewedOnLocal is unset, never a bare prefix.
        /// </summary>
        public string ReviewedOnText
        {
            get => ReviewedOnLocal.HasValue ? $"Reviewed on {ReviewedOnLocalReadable}" : null;
        }

        /// <summary>
        /// 'T' is not a format specifier, so it is copied literally. The result is always 15
        /// characters (eight date digits, T, six time digits) and sorts as text in time order.
        /// </summary>
        private void SetNoteCreatedOnLocalUrlSafe()
        {
            //all parts of the date are 0 prefixed, and no colons are used between time parts as they are not URL safe
            NoteCreatedOnLocalUrlSafe = NoteCreatedOnLocal.HasValue
                ? NoteCreatedOnLocal.Value.ToString("yyyyMMddTHHmmss")
                : null;
        }
    }


    public class SupportConversationContainer
    {
        public SupportConversationContainer()
        {
            
        }

        public SupportConversationContainer(SupportConversation supportConversation)
        {
            SupportConversation = supportConversation;
        }

        public SupportConversation SupportConversation { get; set; }
    }


    public class SupportConversationListContainer
    {
        public SupportConversationListContainer()
        {
            
        }

        public SupportConversationListContainer(SupportConversationType conversationType,
                                                string title, 
                                                List<SupportConversation> supportConversations)
        {
            // Stores the caller's list reference as given, so the computed properties below
            // reflect later changes to that list.
            ConversationType = conversationType;
            Title = title;
            SupportConversations = supportConversations;
        }

        public List<SupportConversation> SupportConversations { get; set; }
        public string Title { get; set; }
        public SupportConversationType ConversationType { get; set; }


        /// <summary>
        /// False for a null list as well as an empty one, so callers need no null check.
        /// </summary>
        public bool HasEditableConversation
        {
            get => SupportConversations != null && SupportConversations.Any(x => x.IsEditable);
        }

        /// <summary>
        /// Treats every conversation whose IsEditable is false as reviewed, whether or not
        /// ReviewedOnLocal is set.
        /// </summary>
        public bool HasReviewedConversations
        {
            get => SupportConversations != null && SupportConversations.Any(x => !x.IsEditable);
        }

        /// <summary>
        /// When several are editable, the latest NoteCreatedOnLocal wins. Nulls compare lowest, so
        /// undated editable ones are picked only if none has a date. Returns null when the list is
        /// null or has no editable item.
        /// </summary>
        public SupportConversation EditableConversation
        {
            get => SupportConversations != null ?
                SupportConversations.Where(x => x.IsEditable)
                    .OrderByDescending(x => x.NoteCreatedOnLocal)
                    .FirstOrDefault() : null;
        }

        /// <summary>
        /// Builds a new list on each read, newest review first, with null review times last. The
        /// result is empty when nothing is reviewed, but null when the list itself is null.
        /// </summary>
        public List<SupportConversation> ReviewedConversations
        {
            get => SupportConversations != null ?
                SupportConversations.Where(x => !x.IsEditable).OrderByDescending(x => x.ReviewedOnLocal).ToList()
                : null;
        }
    }
}
