/*
 * Routes the web view's navigation events to the view model: a URL starting with the success
 * redirect has its login details parsed, URLs ending with either P9 marker record an upgrade
 * application, and the no-consent redirect shows an error page.
 */
#nullable disable
namespace BadgerNotes.Views.Auth;

using LocalizationResourceManager.Maui;

using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Controls.Xaml;

using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels.Auth;
using BadgerNotes.Enums;

using System;

public partial class NhsLoginRegisterPage : ContentPage
{
    /// <summary>
    /// Re-read from BindingContext on each navigation; null for any other context type, so neither
    /// handler acts.
    /// </summary>
    NhsLoginRegisterPageViewModel? vm;

    public NhsLoginRegisterPage()
    {
        InitializeComponent();
    }

    private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        vm = BindingContext as NhsLoginRegisterPageViewModel;

        // Success is tested first, so a success URL also ending with a P9 marker is parsed, not
        // recorded as an upgrade.
        if (vm is { } && e.Url.StartsWith(vm.NhsLoginSuccessRedirectUri))
        {
            await vm.ParseLoginDetailsAsync(_webView);
        }
        else if (vm is { } && (e.Url.EndsWith(vm.NhsLoginP9ChecksSubmitted) || e.Url.EndsWith(vm.NhsLoginAwaitingP9Checks)))
        {
            vm.UserAppliedToUpgradeToP9();
        }
    }

    private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        vm = BindingContext as NhsLoginRegisterPageViewModel;

        if (vm is { } && e.Url.EndsWith(vm.NhsLoginNoConsentGivenRedirectUri))
        {
            await vm.ShowErrorPageAsync(NhsLoginError.NoConsentGiven);
        }
    }
}
