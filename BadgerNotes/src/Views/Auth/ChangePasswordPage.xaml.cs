/*
 * Drives keyboard flow on the change-password form: the old-password entry takes focus once
 * loaded, each completed entry passes focus to the next, and teardown detaches the retype entry's
 * behaviors and the keyboard grid's platform handler.
 */
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Navigation;

namespace BadgerNotes.Views.Auth;

public partial class ChangePasswordPage : IDestructible
{
    public ChangePasswordPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Prism calls this through IDestructible when the page leaves navigation.
    /// </summary>
    public void Destroy()
    {
        this.RetypeNewPasswordEntry.Behaviors.Clear();
    }
    
    private async void OldPasswordEntry_OnLoaded(object sender, EventArgs e)
    {
        await EntryHelpers.SetFocusOnViewAppearing(OldPasswordEntry);
    }

    private void OldPasswordEntry_OnCompleted(object sender, EventArgs e)
    {
        NewPasswordEntry.Focus();
    }

    private void NewPasswordEntry_OnCompleted(object sender, EventArgs e)
    {
        RetypeNewPasswordEntry.Focus();
    }
    
    private void OnContentPageUnloaded(object sender, EventArgs e)
    {
        // The null check skips disconnecting when the grid has no handler attached.
        keyboardGrid.Handler?.DisconnectHandler();
    }
}
