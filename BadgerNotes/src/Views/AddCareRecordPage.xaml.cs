/*
 * Code-behind for a page that focuses its activation phrase entry once it loads, and clears that
 * entry's behaviors when Prism destroys the page.
 */
using System;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class AddCareRecordPage : IDestructible
{
    public AddCareRecordPage()
    {
        InitializeComponent();
    }

    public void Destroy() => ActivationPhraseEntry.Behaviors.Clear();

    /// <summary>
    /// Event handlers must return void, so the awaited focus call runs in an async void method.
    /// </summary>
    private async void ActivationPhraseEntry_OnLoaded(object sender, EventArgs e) =>
        await EntryHelpers.SetFocusOnViewAppearing(ActivationPhraseEntry);
}
