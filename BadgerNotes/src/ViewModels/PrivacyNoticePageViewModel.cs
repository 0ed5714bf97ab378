/*
 * On arrival, reads whether acceptance is allowed, then fetches the notice sections from the
 * privacy service and shows an error state when none come back. Accept records the acceptance
 * through the service and goes back with privacyAccepted true. Back goes back with privacyAccepted
 * false. Both leave through the same modal back navigation.
 */
using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.GenericContent;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// Shows the server's privacy notice. When the server asks for it to be accepted (allowPrivacyAccept)
/// the page has no way back but Accept, which records the acceptance and goes back with
/// privacyAccepted; otherwise it is only read.
/// </summary>
public class PrivacyNoticePageViewModel : AppBaseViewModel
{
    private readonly IPrivacyService _privacyService;

    private ContentSections _sections;
    /// <summary>
    /// Read from the AllowPrivacyAccept parameter. A missing parameter reads as false, so the
    /// notice is only read.
    /// </summary>
    private bool _allowPrivacyAccept;
    private bool _hasError;

    public ContentSections Sections
    {
        get => _sections;
        set => SetProperty(ref _sections, value);
    }

    public bool AllowPrivacyAccept
    {
        get => _allowPrivacyAccept;
        set => SetProperty(ref _allowPrivacyAccept, value);
    }

    public bool HasError
    {
        get => _hasError;
        set => SetProperty(ref _hasError, value);
    }

    public DelegateCommand AcceptCommand { get; }

    public DelegateCommand BackCommand { get; }

    public PrivacyNoticePageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IPrivacyService privacyService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _privacyService = privacyService;

        AcceptCommand = new DelegateCommand(async () => await InvokeAsync(AcceptAsync))
            .ObservesCanExecute(() => CanExecute);
        BackCommand = new DelegateCommand(async () => await InvokeAsync(() => GoBackAsync(false)))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        AllowPrivacyAccept = parameters.GetValue<bool>(NavigationParams.AllowPrivacyAccept);

        Busy = true;
        Sections = await _privacyService.GetPrivacyNotice(GetCurrentCancellationToken());
        // A null result shows the error state; an empty but non-null result does not.
        HasError = Sections == null;
        Busy = false;

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task AcceptAsync()
    {
        Busy = true;

        // The acceptance is recorded before navigating, so the caller sees privacyAccepted true
        // only after AcceptPolicy has finished.
        await _privacyService.AcceptPolicy(true);

        await GoBackAsync(true);
    }

    internal async Task GoBackAsync(bool privacyAccepted)
    {
        // Set here as well because Back calls this method directly, without going through
        // AcceptAsync.
        Busy = true;

        await Navigation.GoBackAsync(new NavigationParameters
        {
            { NavigationParams.PrivacyAccepted, privacyAccepted },
            { KnownNavigationParameters.UseModalNavigation, true }
        });

        Busy = false;
    }
}
