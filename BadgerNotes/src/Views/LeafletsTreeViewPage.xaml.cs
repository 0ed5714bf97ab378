/*
 * Scrolls the page's tree view back to its first node each time the bindable IsLeafLetChanged flag
 * is set to true, so a binding can trigger the scroll.
 */
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.CustomControls;
using CommunityToolkit.Maui.Extensions;
using Prism.Behaviors;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace BadgerNotes.Views;

public partial class LeafletsTreeViewPage : ContentPage
{
    /// <summary>
    /// Defaults to false; setting it true again while already true raises no change, so the flag
    /// must go back to false before it can scroll again.
    /// </summary>
    public static readonly BindableProperty IsLeafLetChangedProperty = BindableProperty.Create(nameof(IsLeafLetChanged), typeof(bool), typeof(LeafletsTreeViewPage));

    public LeafletsTreeViewPage()
	{
		InitializeComponent();
    }

    public bool IsLeafLetChanged
    {
        get { return (bool)GetValue(IsLeafLetChangedProperty); }
        set { SetValue(IsLeafLetChangedProperty, value); }
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        if (propertyName == nameof(IsLeafLetChanged) && IsLeafLetChanged)
        {
            ScrollToTop();
        }

        base.OnPropertyChanged(propertyName);
    }

    public void ScrollToTop()
    {
        // An empty tree has no first node to index, so nothing scrolls.
        if (TreeViewControl.Nodes.Count > 0)
        {                       
            TreeViewControl.BringIntoView(TreeViewControl.Nodes[0], false, false, ScrollToPosition.Start);
        }
    }
}
