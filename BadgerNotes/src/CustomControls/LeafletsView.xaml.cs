/*
 * Code-behind for a control whose layout comes entirely from its XAML.
 */
using BadgerNotes.Models.Shared;
using System.Diagnostics.CodeAnalysis;

namespace BadgerNotes.CustomControls;

public partial class LeafletsView
{

    #region Init

    public LeafletsView()
    {
        // Builds the elements declared in the paired XAML markup.
        InitializeComponent();
    }

    #endregion
}
