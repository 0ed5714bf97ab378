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
/// The settings rules, each reached from the settings page as the user reaches it, against the
/// server stand-in: the password and PIN changes and what they check, the profile saved only when
/// changed, and logging out.
/// </summary>
[Collection(ScreensCollection.Name)]
public class SettingsScreensTests(ScreensFixture screens)
{
    /// <summary>Stands in for the welcome page (the start-up screens' own) that log out goes to.</summary>
    public sealed class WelcomePage : ContentPage;

    private async Task<SettingsPageViewModel> OpenSettingsAsync()
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            r.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
            r.RegisterForNavigation<ChangePinCodePage, ChangePinCodePageViewModel>();
            r.RegisterForNavigation<ProfilePage, ProfilePageViewModel>();
            r.RegisterForNavigation<WelcomePage>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        await screens.NavigateAsync("/NavigationPage/SettingsPage");
        return screens.TopViewModel<SettingsPageViewModel>();
    }

    private string ServerPassword()
    {
        lock (screens.State)
            return screens.State.ByEmail(PortalFixture.Jane)!.Password!;
    }

    [Fact]
    public async Task APasswordChangeIsRefusedWhenTheNewOnesDifferOrTheServerSaysNo()
    {
        var settings = await OpenSettingsAsync();
        settings.NavigateToPageCommand.Execute(settings.Personalisation.Items.Single(item => item.Title == AppResources.SettingsGroupSecChangePassword));
        await Until(() => screens.TopPage is ChangePasswordPage);
        var page = screens.TopViewModel<ChangePasswordPageViewModel>();

        async Task UpdateAsync(string old, string password, string retyped)
        {
            (page.OldPassword, page.Password, page.RetypedPassword) = (old, password, retyped);
            page.UpdateCommand.Execute(null);
            await Until(() => page.CanExecute);
        }

        await UpdateAsync(PortalFixture.JanePassword, "Badger2Notes!", "Badger2Notez!");
        Assert.Equal(AppResources.UpdatePasswordNotMatch, page.ErrorText);
        await UpdateAsync("NotMyPassword1!", "Badger2Notes!", "Badger2Notes!");
        Assert.Equal(AppResources.UpdatePasswordFailed, page.ErrorText);
        Assert.Equal(PortalFixture.JanePassword, ServerPassword());
        Assert.IsType<ChangePasswordPage>(screens.TopPage);

        // Accepted: the phone renews its session with the new password from now on.
        try
        {
            await UpdateAsync(PortalFixture.JanePassword, "Badger2Notes!", "Badger2Notes!");
            await Until(() => screens.TopPage is SettingsPage);
            Assert.Equal("Badger2Notes!", ServerPassword());
            Assert.Equal("Badger2Notes!", (await screens.Get<IAuthService>().GetCurrentUserCredentials()).Password);
            Assert.True((await screens.Get<IAuthService>().RefreshSession(PortalFixture.Ct)).Success);
        }
        finally
        {
            lock (screens.State)
                screens.State.ByEmail(PortalFixture.Jane)!.Password = PortalFixture.JanePassword;
        }
    }

    [Fact]
    public async Task APinChangeIsCheckedAgainstTheCurrentPin()
    {
        var settings = await OpenSettingsAsync();
        var auth = screens.Get<IAuthService>();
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

        await UpdateAsync("246813", "246813", "246813");
        Assert.Equal(AppResources.IncorrectPin, page.ErrorText);
        // The new PIN keeps the rules it was first made by.
        await UpdateAsync("135792", "123456", "123456");
        Assert.Equal(AppResources.InvalidPinComplexity, page.ErrorText);
        Assert.Equal("135792", (await auth.GetCurrentUserCredentials()).Passcode);

        await UpdateAsync("135792", "246813", "246813");
        await Until(() => screens.TopPage is SettingsPage);
        Assert.Equal("246813", (await auth.GetCurrentUserCredentials()).Passcode);
    }

    [Fact]
    public async Task TheProfileIsSavedOnlyWhenChanged()
    {
        await OpenSettingsAsync();
        await screens.NavigateAsync("NavigationPage/ProfilePage", new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });
        var page = screens.TopViewModel<ProfilePageViewModel>();
        await Until(() => page.DigFields.Count == 4);
        Assert.Equal(["Jane", "Doe", PortalFixture.Jane, "07700 900001"], page.DigFields.Select(field => field.Value));
        Assert.False(page.SaveCommand.CanExecute(null));

        var mobile = page.DigFields.Single(field => field.FieldName == "MobilePhone");
        mobile.Value = "07700 900555";
        Assert.True(page.SaveCommand.CanExecute(null));
        try
        {
            page.SaveCommand.Execute(null);
            await Until(() => screens.TopPage is SettingsPage);
            lock (screens.State)
                Assert.Equal("07700 900555", screens.State.ByEmail(PortalFixture.Jane)!.Profile.MobilePhone);
        }
        finally
        {
            lock (screens.State)
                screens.State.ByEmail(PortalFixture.Jane)!.Profile.MobilePhone = "07700 900001";
        }
    }

    [Fact]
    public async Task LoggingOutAsksFirstThenWipesTheSessionBeforeTheWelcomePage()
    {
        var settings = await OpenSettingsAsync();
        var auth = screens.Get<IAuthService>();

        settings.LogoutCommand.Execute(null);
        (await ConfirmAsync()).CancelCommand.Execute(null);
        await Until(() => settings.CanExecute);
        Assert.NotNull(await auth.GetCurrentUserCredentials());
        Assert.IsType<SettingsPage>(screens.TopPage);

        settings.LogoutCommand.Execute(null);
        (await ConfirmAsync()).ConfirmCommand.Execute(null);
        await Until(() => screens.TopPage is WelcomePage);
        Assert.Null(await auth.GetCurrentUserCredentials());
        Assert.Empty(await screens.Get<IMembershipService>().GetAllOfflineUserRolesAsync());
    }

    private static async Task<ConfirmPopup> ConfirmAsync()
    {
        await Until(() => MopupService.Instance.PopupStack.LastOrDefault() is ConfirmPopup);
        return (ConfirmPopup)MopupService.Instance.PopupStack.Last();
    }

    private static async Task Until(Func<bool> done)
    {
        for (var wait = 0; wait < 50 && !done(); wait++)
            await Task.Delay(100);
        Assert.True(done());
    }
}
