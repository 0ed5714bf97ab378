/*
 * Holds a header and the items of one list view group; only the parameterless constructor creates
 * an empty item list.
 */
using System.Collections.Generic;

namespace BadgerNotes.Models.Shared
{
    public class GenericListViewGroup
    {
        public string Header { get; set; }
        public List<GenericListViewItem> Items { get; set; }

        public GenericListViewGroup()
        {
            Items = new List<GenericListViewItem>();
        }

        public GenericListViewGroup(string title, List<GenericListViewItem> items)
        {
            Header = title;
            // Stores the caller's list reference itself, so a null argument leaves Items null.
            Items = items;
        }
    }
}
