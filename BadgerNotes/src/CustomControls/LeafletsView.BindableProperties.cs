/*
 * Declares the bindable properties a page binds to configure LeafletsView: header, empty-state
 * text and flags, item list and open command. Each defaults to TwoWay binding and passes no
 * default value, so bool properties start false and the rest start null until set.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Prism.Commands;

namespace BadgerNotes.CustomControls;

public partial class LeafletsView : ContentView
{
    /// <summary>
    /// With TwoWay binding, a value the control assigns to itself flows back to the bound source.
    /// </summary>
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
        propertyName: "Header",
        returnType: typeof(string),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty IsHeaderVisibleProperty = BindableProperty.Create(
        propertyName: "IsHeaderVisible",
        returnType: typeof(bool),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty NoLeafletsTextProperty = BindableProperty.Create(
        propertyName: "NoLeafletsText",
        returnType: typeof(string),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);


    /// <summary>
    /// This flag is not derived from Items here; it is set on its own.
    /// </summary>
    public static readonly BindableProperty HasNoLeafletsProperty = BindableProperty.Create(
        propertyName: "HasNoLeaflets",
        returnType: typeof(bool),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);


    /// <summary>
    /// Because this is a plain List, only assigning a new list raises a property change, not
    /// editing items in place.
    /// </summary>
    public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
        propertyName: "Items",
        returnType: typeof(List<BadgerNotes.Models.Shared.GenericListViewItem>),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Only a DelegateCommand&lt;string&gt; is accepted as a value.
    /// </summary>
    public static readonly BindableProperty OpenLeafletCommandProperty = BindableProperty.Create(
        propertyName: "OpenLeafletCommand",
        returnType: typeof(DelegateCommand<string>),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty IsLeafLetChangedProperty = BindableProperty.Create(
        propertyName: "IsLeafLetChanged",
        returnType: typeof(bool),
        declaringType: typeof(LeafletsView),
        defaultBindingMode: BindingMode.TwoWay);

}
