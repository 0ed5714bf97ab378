/*
 * Code-behind for a PIN creation page that focuses the PIN entry once loaded, moves focus to the
 * confirmation entry on completion, and strips non-numeric characters as text grows; control work
 * is queued onto the main thread and filter failures are logged through an analytics logger.
 */
using Priderel.Shared.Mobile.Framework.CustomControls;
using Priderel.Shared.Mobile.Framework.Helpers;
using Microsoft.Maui.ApplicationModel;
using Prism.Ioc;

namespace BadgerNotes.Views.Auth;

public partial class CreatePinPage
{
    public CreatePinPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    async void PinEntry_OnLoaded(object sender, EventArgs e)
    {
        await EntryHelpers.SetFocusOnViewAppearing(PinEntry);
    }

    void PinEntry_OnCompleted(object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ConfirmPinEntry.Focus();
        });
    }

    void PinEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // Filters only when text grows, so deletions skip it; if either text is null, the
                // lifted comparison is false and nothing runs.
                if (e.NewTextValue?.Length > e.OldTextValue?.Length)
                {
                    EntryHelpers.RemoveNonNumericCharacters((Entry)sender, e.NewTextValue);
                }
            }
            catch (Exception ex)
            {
                //Create our logging.
                ContainerLocator.Container.Resolve<Priderel.Shared.Mobile.Framework.Logging.IAnalyticsLogger>()
                    .LogException(ex, new Dictionary<string, string>() { { Helpers.CompilerHelpers.GetCurrentMethod(), "Failed" } });
            }
        });
    }
}
