/*
 * Each test signs Jane in through the fixture, opens the settings page as the root of a new
 * NavigationPage and drives the page view models through their commands. Commands finish
 * asynchronously, so every check first polls with Until, usually on the view model's CanExecute.
 * Server state is read under a lock on screens.State. The tests share one fixture and window, so
 * OpenSettingsAsync clears popups and modal pages left by the previous test first.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Tests.Server;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.ViewModels.Settings;
using BadgerNotes.Views.Auth;
using BadgerNotes.Views.Settings;
using Mopups.Services;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Navigation;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The settings rules the settings job (J23) doesn't take, each reached from the settings page as the
/// user reaches it, against the server stand-in: what the password and PIN changes refuse, the profile's
/// save waiting for a change, and log out asking first.
/// </summary>
[Collection(ScreensCollection.Name)]
public class SettingsScreensTests(ScreensFixture screens)
{
    private async Task<SettingsPageViewModel> OpenSettingsAsync()
    {
        // Registers the four pages this file reaches so navigation by name can build them; it runs
        // on every open because the fixture is shared.
        screens.Register(r =>
        {
            r.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            r.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
            r.RegisterForNavigation<ChangePinCodePage, ChangePinCodePageViewModel>();
            r.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        // The leading slash makes the navigation absolute, replacing the window's page with a new
        // NavigationPage rooted at SettingsPage.
        await screens.NavigateAsync("/NavigationPage/SettingsPage");
        return screens.TopViewModel<SettingsPageViewModel>();
    }

    private string ServerPassword()
    {
        // The server runs requests on its own threads, so its State is only read under its lock;
        // the null-forgiving operators assume Jane and her password are seeded.
        lock (screens.State)
            return screens.State.ByEmail(PortalFixture.Jane)!.Password!;
    }

    [Fact]
    public async Task APasswordChangeIsRefusedWhenTheServerSaysNo()
    {
        var settings = await OpenSettingsAsync();
        // The item is found by its localized title, so this follows the current culture; Single
        // throws if no item or several items have that title.
        settings.NavigateToPageCommand.Execute(settings.Personalisation.Items.Single(item => item.Title == AppResources.SettingsGroupSecChangePassword));
        await Until(() => screens.TopPage is ChangePasswordPage);
        var page = screens.TopViewModel<ChangePasswordPageViewModel>();

        (page.OldPassword, page.Password, page.RetypedPassword) = ("NotMyPassword1!", "Badger2Notes!", "Badger2Notes!");
        page.UpdateCommand.Execute(null);
        // The update is finished once the view model can execute again.
        await Until(() => page.CanExecute);
        Assert.Equal(AppResources.UpdatePasswordFailed, page.ErrorText);
        // The server still holding JanePassword shows the wrong old password changed nothing.
        Assert.Equal(PortalFixture.JanePassword, ServerPassword());
        Assert.IsType<ChangePasswordPage>(screens.TopPage);
    }

    [Fact]
    public async Task APinChangeIsCheckedAgainstTheCurrentPin()
    {
        var settings = await OpenSettingsAsync();
        var auth = screens.Get<IAuthService>();
        // Sets a known current PIN before the page opens.
        await auth.SavePin("135792");
        settings.NavigateToPageCommand.Execute(settings.Personalisation.Items.Single(item => item.Title == AppResources.SettingsGroupSecChangePinCode));
        await Until(() => screens.TopPage is ChangePinCodePage);
        var page = screens.TopViewModel<ChangePinCodePageViewModel>();

        async Task UpdateAsync(string old, string pin, string retyped)
        {
            (page.OldPin, page.Pin, page.RetypedPin) = (old, pin, retyped);
            page.UpdateCommand.Execute(null);
            await Until(() => page.CanExecute);
        }

        // The old PIN 246813 does not match the saved 135792, so the change is refused.
        await UpdateAsync("246813", "246813", "246813");
        Assert.Equal(AppResources.IncorrectPin, page.ErrorText);
        // The new PIN keeps the rules it was first made by.
        await UpdateAsync("135792", "123456", "123456");
        Assert.Equal(AppResources.InvalidPinComplexity, page.ErrorText);
        // After both refusals the stored passcode is still the one saved above.
        Assert.Equal("135792", (await auth.GetCurrentUserCredentials()).Passcode);
        Assert.IsType<ChangePinCodePage>(screens.TopPage);
    }

    [Fact]
    public async Task TheProfileCanBeSavedOnlyOnceChanged()
    {
        await OpenSettingsAsync();
        // Without a leading slash this navigates from the settings page, and UseModalNavigation
        // puts the profile's NavigationPage on the modal stack, which Pages lists last.
        await screens.NavigateAsync("NavigationPage/ProfilePage", new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });
        var page = screens.TopViewModel<ProfilePageViewModel>();
        // The four fields arrive after the page loads them, so the test waits for them.
        await Until(() => page.DigFields.Count == 4);
        Assert.Equal(["Jane", "Doe", PortalFixture.Jane, "07700 900001"], page.DigFields.Select(field => field.Value));
        // Nothing differs from the loaded values yet, so save is disabled.
        Assert.False(page.SaveCommand.CanExecute(null));

        page.DigFields.Single(field => field.FieldName == "MobilePhone").Value = "07700 900555";
        Assert.True(page.SaveCommand.CanExecute(null));
    }

    [Fact]
    public async Task LoggingOutAsksFirstAndNoKeepsTheSession()
    {
        var settings = await OpenSettingsAsync();
        var auth = screens.Get<IAuthService>();

        settings.LogoutCommand.Execute(null);
        (await ConfirmAsync()).CancelCommand.Execute(null);
        await Until(() => settings.CanExecute);
        Assert.NotNull(await auth.GetCurrentUserCredentials());
        Assert.IsType<SettingsPage>(screens.TopPage);
    }

    private static async Task<ConfirmPopup> ConfirmAsync()
    {
        await Until(() => MopupService.Instance.PopupStack.LastOrDefault() is ConfirmPopup);
        return (ConfirmPopup)MopupService.Instance.PopupStack.Last();
    }

    private static async Task Until(Func<bool> done)
    {
        // Up to 50 checks 100 ms apart, about five seconds; the final assert evaluates again, so a
        // condition met just after the last check still passes.
        for (var wait = 0; wait < 50 && !done(); wait++)
            await Task.Delay(100);
        Assert.True(done());
    }
}
