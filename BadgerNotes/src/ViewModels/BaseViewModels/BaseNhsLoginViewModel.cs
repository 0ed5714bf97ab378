using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.BaseViewModels;

/// <summary>
/// Base of the pages that sign in to NHS login in a web view (NhsLoginPage, NhsLoginRegisterPage).
/// The web view shows the portal server's NHS login page; it ends at the server's success address,
/// whose element "loginDetails" holds the login details as JSON (refreshToken, userId), or at its
/// failed address, whose element "error" holds the NhsLoginError's name. The page's code-behind
/// hands the web view to the view model when it reaches either.
/// </summary>
public abstract class BaseNhsLoginViewModel : AppBaseViewModel
{
    private string _nhsLoginUri;

    // Set while the error page is shown, so that only the way back from it leaves or reloads.
    private bool _isErrorPageShown;

    protected BaseNhsLoginViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IHttpService httpService,
        IAnalyticsLogger analyticsLogger,
        string nhsLoginPath) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        NhsLoginUri = httpService.BaseUrl + nhsLoginPath;
        NhsLoginSuccessRedirectUri = httpService.BaseUrl + "NhsLogin/Success";

        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
        GetHelpCommand = new DelegateCommand(async () => await InvokeAsync(GetHelpAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand GetHelpCommand { get; }

    /// <summary>
    /// The web view's source: the server's NHS login page for this journey.
    /// </summary>
    public string NhsLoginUri
    {
        get => _nhsLoginUri;
        set => SetProperty(ref _nhsLoginUri, value);
    }

    /// <summary>
    /// Matched by prefix, since the success address carries the login details as its query.
    /// </summary>
    public string NhsLoginSuccessRedirectUri { get; }

    /// <summary>
    /// Back from the error page: "Close" returns its error and leaves NHS login as Cancel does,
    /// "Try again" returns nothing and the NHS login page is loaded again.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.Back && _isErrorPageShown)
        {
            _isErrorPageShown = false;

            if (parameters.ContainsKey(NavigationParams.NhsLoginError))
            {
                await CancelAsync();
            }
            else
            {
                // The binding sets the web view's source again, which loads it again.
                RaisePropertyChanged(nameof(NhsLoginUri));
            }
        }

        await base.OnNavigatedToAsync(parameters);
    }

    public async Task ShowErrorPageAsync(NhsLoginError nhsLoginError)
    {
        _isErrorPageShown = true;
        Busy = false;

        var navigationParams = new NavigationParameters
        {
            { NavigationParams.NhsLoginError, nhsLoginError },
            { "useModalNavigation", true }
        };

        await Navigation.NavigateAsync("NhsLoginErrorPage", navigationParams);
    }

    /// <summary>
    /// The refresh token and user id the success page shows; a null token when the page holds no
    /// readable login details, and an empty id when it names no user (a new registration).
    /// </summary>
    protected static async Task<(string? RefreshToken, Guid UserId)> ReadLoginDetailsAsync(WebView webView)
    {
        try
        {
            var loginDetails = JObject.Parse(await ReadElementTextAsync(webView, "loginDetails") ?? string.Empty);

            Guid.TryParse((string)loginDetails["userId"], out var userId);

            return ((string)loginDetails["refreshToken"], userId);
        }
        catch (JsonReaderException)
        {
            return (null, Guid.Empty);
        }
    }

    /// <summary>
    /// The text of the page's element with this id, or null when there is none. The web view
    /// answers with the text as JSON, whose quotes MAUI trims and whose escapes it keeps, so they
    /// are undone here.
    /// </summary>
    protected static async Task<string> ReadElementTextAsync(WebView webView, string elementId)
    {
        var text = await webView.EvaluateJavaScriptAsync($"document.getElementById('{elementId}').innerText");

        return text == null ? null : Regex.Unescape(text);
    }

    protected virtual async Task CancelAsync()
    {
        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };

        await Navigation.GoBackAsync(navigationParams);
    }

    private async Task GetHelpAsync()
    {
        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };

        await Navigation.NavigateAsync("LoginHelpPage", navigationParams);
    }
}
