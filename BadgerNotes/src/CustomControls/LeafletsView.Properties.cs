/*
 * Typed accessors over the view's bindable properties: each getter casts what GetValue holds and
 * each setter goes through SetValue, so bindings, styles and code all share one stored value and
 * its change notification.
 */
using System.Collections.Generic;
using BadgerNotes.Models.Shared;
using Prism.Commands;

namespace BadgerNotes.CustomControls;

/// <summary>
/// The properties of the bindable properties in LeafletsView.BindableProperties, which the pages set and the view's
/// own bindings read.
/// </summary>
public partial class LeafletsView
{
    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public bool IsHeaderVisible
    {
        get => (bool)GetValue(IsHeaderVisibleProperty);
        set => SetValue(IsHeaderVisibleProperty, value);
    }

    public string NoLeafletsText
    {
        get => (string)GetValue(NoLeafletsTextProperty);
        set => SetValue(NoLeafletsTextProperty, value);
    }

    public bool HasNoLeaflets
    {
        get => (bool)GetValue(HasNoLeafletsProperty);
        set => SetValue(HasNoLeafletsProperty, value);
    }

    public List<GenericListViewItem> Items
    {
        get => (List<GenericListViewItem>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    /// <summary>
    /// A command that takes a string parameter; the getter's cast expects the stored value to be
    /// exactly this type.
    /// </summary>
    public DelegateCommand<string> OpenLeafletCommand
    {
        get => (DelegateCommand<string>)GetValue(OpenLeafletCommandProperty);
        set => SetValue(OpenLeafletCommandProperty, value);
    }

    public bool IsLeafLetChanged
    {
        get => (bool)GetValue(IsLeafLetChangedProperty);
        set => SetValue(IsLeafLetChangedProperty, value);
    }
}
