/*
 * Wraps a LeafletItem for binding: the constructor copies six of its fields, and the added members
 * hold an image, language names and two derived flags.
 */
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Models.Leaflets
{
    /// <summary>
    /// A bindable leaflet item that makesit easier to apply item
    /// state etc.
    /// </summary>
    public class LeafletTreeItem : LeafletItem
    {
        public LeafletTreeItem(LeafletItem leafletItem)
        {
            Id = leafletItem.Id;
            Title = leafletItem.Title;
            KnibbletType = leafletItem.KnibbletType;
            Detail = leafletItem.Detail;
            Items = leafletItem.Items;
            DefaultLeaflet = leafletItem.DefaultLeaflet;
        }


        /// <summary>
        /// HasItems reads Items.Count, so Items must be non-null when this is evaluated.
        /// </summary>
        public bool HasItems => Items.Count > 0;
        public ImageSource ImagePath { get; set; }
        /// <summary>
        /// An item counts as localized only when it points at a default leaflet.
        /// </summary>
        public bool IsLocalized => DefaultLeaflet != null;
        public string LanguageName { get; set; }
        public string DefaultLanguageName { get; set; }
    }
}
