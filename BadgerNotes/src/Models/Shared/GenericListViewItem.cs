/*
 * Flat display model for list rows, holding ids, text, an image, link and language fields. The two
 * String properties format the Guids for binding, and nothing else is computed.
 */
using System;
using Microsoft.Maui.Controls;
using BadgerNotes.Models;

namespace BadgerNotes.Models.Shared
{
    /// <summary>
    /// A display model to generically represent knibble items like FAQ and Recommended Links
    /// </summary>
    public class GenericListViewItem
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Formats Id with Guid's default hyphenated format each time it is read.
        /// </summary>
        public string IdString => Id.ToString();
        public string Title { get; set; }
        public string Content { get; set; }
        public ImageSource ImagePath { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public bool ExpandForContent { get; set; }
        public bool IsOnlineOnly { get; set; }
        public string OnlineOnlyWarning { get; set; }
        public bool HasCellSeparator { get; set; }
        public string GroupName { get; set; }
        public bool IsLocalized { get; set; }
        public string LanguageName { get; set; }
        public Guid DefaultLanguageItemId { get; set; }
        /// <summary>
        /// Formats DefaultLanguageItemId the same way on every read.
        /// </summary>
        public string DefaultLanguageItemIdString => DefaultLanguageItemId.ToString();
        public string DefaultLanguageName { get; set; }
        public string DefaultLanguageUrl { get; set; }
    }
}
