/*
 * Numeric PIN input view: it focuses the PIN field when shown, removes the field's behaviors when
 * destroyed, and strips non-digits as text is typed.
 */
using Priderel.Shared.Mobile.Framework.Extensions;
using Priderel.Shared.Mobile.Framework.Helpers;
using Microsoft.Maui.Controls;
using Prism.Navigation;

namespace BadgerNotes.Views.Auth
{
    public partial class EnterPin : ContentView, IDestructible
    {

        public EnterPin()
        {
            InitializeComponent();
        }

        public void OnAppearing()
        {
            PinEntry.Focus();
        }

        public void Destroy()
        {
            PinEntry.Behaviors.Clear();
        }

        private void PinEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only growing text is filtered, so deletions pass untouched; if either text value is
            // null, the lifted comparison is false and nothing runs.
            if(e.NewTextValue?.Length > e.OldTextValue?.Length)
            {
                EntryHelpers.RemoveNonNumericCharacters((Entry)sender, e.NewTextValue);
            }
        }
    }
}
