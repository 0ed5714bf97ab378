/*
 * Holds display data for one support conversation and groups conversations for a page.
 * ConversationItemModel is built from a SupportConversation, from explicit values, or from an edit
 * mode alone. Each public constructor then picks an indicator icon name from the application's
 * resources by edit mode. ConversationModel starts with a NewDig item as its current conversation
 * and an empty list.
 */
using BadgerNotes.Enums;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using Microsoft.Maui.Controls;
using System;
using System.Linq;

namespace BadgerNotes.Models.Conversation
{
    public class ConversationItemModel
    {
        public ConversationItemModel(SupportConversation conversation)
        {
            Id = conversation.EntityId;
            PageTitle = conversation.Title;
            // ToString formats with the current culture, so month names follow it; a missing date
            // gives an empty string.
            NoteCreatedOnLocalReadable = conversation.NoteCreatedOnLocal != null ? conversation.NoteCreatedOnLocal.Value.ToString("dd MMM") : string.Empty;
            ReviewedOnLocalReadable = conversation.ReviewedOnLocal != null ? conversation.ReviewedOnLocal.Value.ToString("dd MMM yyyy") : string.Empty;
            // The cast relies on the source value's numbers matching this ConversationType.
            ConversationType = (ConversationType)conversation.ConversationType;
            NoteCreatedOnLocalUrlSafe = conversation.NoteCreatedOnLocalUrlSafe;
            EditMode = conversation.IsEditable ? DigEditMode.EditDig : DigEditMode.RestrictedEditDig;
            SetIndicatorImage();
        }

        public ConversationItemModel(Guid entityId, ConversationType type, DigEditMode editMode, string pageTitle)
        {
            Id = entityId;
            ConversationType = type;
            EditMode = editMode;
            PageTitle = pageTitle;
            SetIndicatorImage();
        }

        /// <summary>
        /// Only the edit mode is set, so Id stays empty and the get-only title and date properties
        /// stay null.
        /// </summary>
        public ConversationItemModel(DigEditMode editMode)
        {
            EditMode = editMode;
            SetIndicatorImage();
        }

        /// <summary>
        /// SetIndicatorImage does not run here, so IndicatorImage stays null unless it is set
        /// later.
        /// </summary>
        protected ConversationItemModel()
        {
        }

        private void SetIndicatorImage()
        {
            // A missing resource key leaves the out value null, and ?. then gives a null icon
            // instead of throwing; Application.Current must be set.
            _ = Application.Current.Resources.TryGetValue("CommentLines", out var conversationEditIcon);
            _ = Application.Current.Resources.TryGetValue("Comment", out var conversationViewIcon);
            // Only EditDig shows the edit icon, so NewDig and RestrictedEditDig both get the view
            // icon.
            IndicatorImage = EditMode == DigEditMode.EditDig ? conversationEditIcon?.ToString() : conversationViewIcon?.ToString();
        }

        public Guid Id { get; set; }
        public ConversationType ConversationType { get; set; }
        public DigEditMode EditMode { get; set; }
        public string NoteCreatedOnLocalReadable { get; set; }
        public string AutomationId { get; set; }
        public string IndicatorImage { get; set; }
        public string PageTitle { get; }
        public string NoteCreatedOnLocalUrlSafe { get; }
        public string ReviewedOnLocalReadable { get; }
    }

    public class ConversationModel
    {
        public string AutomationId { get; set; }
        public ConversationType ConversationType { get; set; }
        public ConversationItemModel CurrentConversation { get; set; }
        public System.Collections.Generic.List<ConversationItemModel> Conversations { get; set; }
        /// <summary>
        /// Conversations must be non-null when this is read.
        /// </summary>
        public bool HasConversations => Conversations.Any();

        public ConversationModel()
        {
            CurrentConversation = new ConversationItemModel(DigEditMode.NewDig);
            Conversations = new System.Collections.Generic.List<ConversationItemModel>();
        }
    }
}
