/*
 * Pairs a leaflet's title with its primary library Guid; the constructor sets both, and both stay
 * writable afterwards.
 */
using System;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Models.Leaflets
{
    public class LeafletListItemModel
    {
        public LeafletListItemModel(Guid primaryLibraryId, string title)
        {
            PrimaryLibraryId = primaryLibraryId;
            Title = title;
        }
        public Guid PrimaryLibraryId { get; set; }
        public string Title { get; set; }
    }
}
