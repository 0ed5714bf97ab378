/*
 * Resolves a mismatch between the user's account details and their NHS login, shown as a list of
 * drifted items. On arrival the page reads the drift details and decides where to go once it is
 * resolved: a route handed in by the caller, or the PIN creation page. The user can either open
 * the NHS login settings in the external browser, which then ends the session and returns to the
 * login page, or ask the auth service to accept the drift, which navigates on to the chosen route
 * on success. Navigation state is built in OnNavigatedToNewAsync and is used later by the
 * commands, so that method must run first.
 */
using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Http;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
namespace BadgerNotes.ViewModels.Auth;
public class DemographicDriftCheckPageViewModel : AppBaseViewModel
{
    private readonly IAuthService _authService;
    private readonly ILogService _logService;
    private readonly ILogOutService _logoutService;
	private readonly IConfigurationRepository _configurationRepository;
    private readonly IAppInstanceService _appInstanceService;
    /// <summary>
    /// Target route set in OnNavigatedToNewAsync and used by UpdateBadgerNotesAsync after a
    /// successful resolution.
    /// </summary>
    private string _route = default!;
    private readonly IBrowser _browser;
    private bool _isEmailDrift;
	private DemographicDriftDetails _demographicDriftDetails = default!;
    public DelegateCommand UpdateViaNhsLoginCommand { get; }
    public DelegateCommand UpdateBadgerNotesCommand { get; }
    public DelegateCommand CancelCommand { get; set; }

	public DemographicDriftDetails DemographicDriftDetails
	{
		get => _demographicDriftDetails;
		set => SetProperty(ref _demographicDriftDetails, value);
	}

    /// <summary>
    /// Parameters shared between arrival and the later navigation; UpdateBadgerNotesAsync adds the
    /// modal flag to this same collection.
    /// </summary>
    private NavigationParameters _navParams = new();

    public DemographicDriftCheckPageViewModel(
	    IBaseServiceContainer baseServiceContainer,
        ILogService logService,
	    IAuthService authService,
	    IBrowser browser,
        IConfigurationRepository configurationRepository,
        ILogOutService logOutService, IAppInstanceService appInstanceService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _authService = authService;
        _logService = logService;
        _browser = browser;
        _configurationRepository = configurationRepository;
        _logoutService = logOutService;
        _appInstanceService = appInstanceService;

        // All three commands observe the base CanExecute property, so they are enabled and
        // disabled together.
        UpdateViaNhsLoginCommand = new DelegateCommand(async () => await UpdateViaNhsloginAsync())
	        .ObservesCanExecute(() => CanExecute);
        UpdateBadgerNotesCommand = new DelegateCommand(async () => await UpdateBadgerNotesAsync())
	        .ObservesCanExecute(() => CanExecute);
        // Cancel runs the same resolution as UpdateBadgerNotesCommand, wrapped in the base
        // InvokeAsync.
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await UpdateBadgerNotesAsync()))
	        .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The caller must supply this key; the direct cast throws if it is missing or holds
        // another type.
        DemographicDriftDetails = (DemographicDriftDetails)parameters["NhsDemographicDriftDetails"];

        // Check if email has drifted from the NHS login, as in this scenario, it won't be updatable
        _isEmailDrift = DemographicDriftDetails.Any(x => x.Title.Contains("Email"));

        // A caller that supplies NavigationRoute must also supply selectedEntityId and
        // careRecordType, because both are cast without a key check.
        if (parameters.ContainsKey("NavigationRoute"))
        {
	        _route = (string)parameters["NavigationRoute"];

	        var selectedEntityId = (Guid)parameters["selectedEntityId"];
	        var type = (CareRecordType)parameters["careRecordType"];
	       
            // When we navigate back, we need to ensure we select the correct parent folder because
            // the user could have navigated in a child folder, hence we pass it back to the previous page
	        _navParams.Add("selectedEntityId", selectedEntityId);
	        _navParams.Add("careRecordType", type);
        }
        else
        {
	        // Only the PIN creation path gets the email drift flag.
	        _navParams.Add("IsEmailDrift", _isEmailDrift);
	        _route = "/NavigationPage/WelcomePage/CreatePinPage";
        }

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task UpdateViaNhsloginAsync()
    {
        Busy = true;

        // The activity is logged before the try block, so it is recorded even if the browser fails
        // to open.
        await _logService.LogActivityAsync(ActivityType.NhsDrift);

        try
        {
            var isLive = await _appInstanceService.IsUKLiveEnvironmentAsync();

            // Live environments use the live NHS login settings page, and all others use the
            // non-live one.
            var url = isLive ? "https://settings.login.nhs.uk/login-details" : "https://settings.aos.signin.nhs.uk/login-details";

            await _browser.OpenAsync(url, BrowserLaunchMode.External);
        }
        catch (Exception ex)
        {
            await PopupService.ShowInformationPopup(AppResources.ErrorOpeningBrowser);

            await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(),
	            ex);
        }

        // Logout runs whether or not the browser opened, so the user always ends up back at the
        // login page.
        await LogoutAsync();

        Busy = false;
    }

    internal async Task UpdateBadgerNotesAsync()
    {
        Busy = true;
        try
        {
            // TryParse's result is discarded, so an unparsable stored value leaves
            // identityProviderType at the enum's default value.
            _ = Enum.TryParse((await _configurationRepository.GetOrDefaultConfigurationAsync(
    	        "IDENTITY_PROVIDER_TYPE",
    	        IdentityProviderType.Standard.ToString())).Value,
    	        out IdentityProviderType identityProviderType);

            var refreshToken = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");
            var appInstanceId = await _configurationRepository.GetGuidConfigurationItemAsync("APP_INSTANCE_ID");

            // A missing refresh token is passed on as null rather than stopping the request.
            var resolveDrift = new ResolveDemographicDrift(appInstanceId, identityProviderType, refreshToken?.Value);

            Result<bool> result =
    	        await _authService.DriftCheckResolutionAsync(resolveDrift, GetCurrentCancellationToken());

            // Both must be true: a successful call that returns false is handled as a failure, and
            // its log message then shows True and False.
            if (result.Success && result.Value)
            {
    	        // Navigation is queued on the main thread and is not awaited, so the finally block
    	        // may clear Busy before navigation completes.
    	        MainThread.BeginInvokeOnMainThread(async () =>
    	        {
    		        _navParams.Add("useModalNavigation", true);
    		        await Navigation.NavigateAsync(_route, _navParams);
    	        });
            }
            else
            {
                await PopupService.ShowInformationPopup(AppResources.UpdateBadgerNotesAccountFailed);

                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(),
    	            new Exception("Drift check resolution failed. API result: " + result.Success + "Success value: " +
    	                          result.Value));
            }
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>
    /// Logs out, which is normally quite a slow process. However, priority is given here as the user is required to either:
    /// - login via NHS login with BadgerNotes
    /// or
    /// - log in BadgerNotes before continuing.
    /// </summary>
    internal async Task LogoutAsync()
    {
        // The session is ended before navigating, so the login page starts without an active
        // session; pageRedirect tells it to continue to the welcome page.
        await _logoutService.EndSession();

	    var navParams = new NavigationParameters
	    {
		    { "pageRedirect", "/NavigationPage/WelcomePage" }
	    };

	    await Navigation.NavigateAsync("/NavigationPage/LoginPage", navParams);
    }
}
