/*
 * Code-behind for a PIN change page. When the old PIN is completed, focus moves to the new PIN
 * entry, and from there to the confirmation entry. Typed text is passed to a numeric filter.
 * Destroy clears the confirmation entry's behaviors, and unloading disconnects the keyboard grid's
 * handler.
 */
using System.Diagnostics.CodeAnalysis;
using BadgerNotes.CustomControls;
using Priderel.Shared.Mobile.Framework.Helpers;
using LocalizationResourceManager.Maui;
using Prism.Behaviors;
using Prism.Navigation;

namespace BadgerNotes.Views.Auth
{
    
    public partial class ChangePinCodePage : ContentPage, IDestructible
    {
        public ChangePinCodePage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            var behaviors = ConfirmPinEntry.Behaviors;
            behaviors.Clear();
        }

        private async void OldPinEntry_OnLoaded(object sender, EventArgs e)
        {
            await EntryHelpers.SetFocusOnViewAppearing(OldPinEntry);
        }

        private void OldPinEntry_OnCompleted(object sender, EventArgs e)
        {
            PinEntry.Focus();
        }

        private void PinEntry_OnCompleted(object sender, EventArgs e)
        {
            ConfirmPinEntry.Focus();
        }

        private void PinEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters only when the text gets longer. Lifted comparison of nullable lengths is
            // false if either text is null, so nothing is filtered then.
            if (e.NewTextValue?.Length > e.OldTextValue?.Length)
                EntryHelpers.RemoveNonNumericCharacters((Entry)sender, e.NewTextValue);
        }

        private void OnContentPageUnloaded(object sender, EventArgs e)
        {
            // Null-conditional calls skip this when the grid or its handler is absent.
            keyboardGrid?.Handler?.DisconnectHandler();
        }
    }

}
