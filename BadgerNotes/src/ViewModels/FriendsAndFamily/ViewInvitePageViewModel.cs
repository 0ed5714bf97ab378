using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.FriendsAndFamily;

/// <summary>
/// Shows an invite that has not been accepted yet and lets the parent send it again or cancel
/// it. The friends and family list groups invites by e-mail, so the page gets the whole group and
/// resends or cancels every invite in it.
/// </summary>
public class ViewInvitePageViewModel : AppBaseViewModel
{
    private readonly IMembershipService _membershipService;
    /// <summary>
    /// Set once a resend or cancel succeeds, so going back asks the list to refresh.
    /// </summary>
    private bool _changesSavedToApi;
    private List<FriendsAndFamilyInvite> _invites;
    private FriendsAndFamilyBase _invite;
    private string _careRecordName;
    private bool _formIsLoaded;
    private bool _hasError;

    public FriendsAndFamilyBase Invite
    {
        get => _invite;
        set => SetProperty(ref _invite, value);
    }

    public string CareRecordName
    {
        get => _careRecordName;
        set => SetProperty(ref _careRecordName, value);
    }

    public bool FormIsLoaded
    {
        get => _formIsLoaded;
        set
        {
            if (SetProperty(ref _formIsLoaded, value))
            {
                RaisePropertyChanged(nameof(IsContentVisible));
            }
        }
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(IsContentVisible));
            }
        }
    }

    /// <summary>
    /// Busy does not notify this; the commands raise it around their work.
    /// </summary>
    public bool IsContentVisible => !HasError && !Busy && FormIsLoaded;

    public DelegateCommand BackCommand { get; }
    public DelegateCommand ResendInviteCommand { get; }
    public DelegateCommand CancelInviteCommand { get; }


    public ViewInvitePageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IMembershipService membershipService,
        IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _membershipService = membershipService;
        BackCommand = new DelegateCommand(NavigateBack).ObservesCanExecute(() => CanExecute);
        ResendInviteCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => UpdateInvitesAsync(_membershipService.ResendInviteAsync));
        }).ObservesCanExecute(() => CanExecute);
        CancelInviteCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => UpdateInvitesAsync(_membershipService.CancelInviteAsync));
        }).ObservesCanExecute(() => CanExecute);
    }


    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // Without the selected invites there is nothing to show.
        if (parameters["selectedFriendsAndFamilyInvite"] is IGrouping<string, FriendsAndFamilyInvite> invites)
        {
            _invites = invites.ToList();
            Invite = _invites.First();
            // One invite can give access to several records.
            CareRecordName = string.Join(", ", _invites.Select(invite => invite.EntityName).Distinct());
        }
        else
        {
            HasError = true;
            return;
        }

        await base.OnNavigatedToNewAsync(parameters);
        FormIsLoaded = true;
    }


    public override void Destroy()
    {
        _invites = null;
        Invite = null;
        base.Destroy();
    }


    /// <summary>
    /// Resends or cancels each invite of the group once (an invite giving two roles is listed
    /// twice); all must succeed for the page to go back, asking the list to refresh.
    /// </summary>
    internal async Task UpdateInvitesAsync(Func<Guid, System.Threading.CancellationToken, Task<bool>> update)
    {
        Busy = true;
        RaisePropertyChanged(nameof(IsContentVisible));

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.FriendsFlyoutOfflineWarning);
            Busy = false;
            RaisePropertyChanged(nameof(IsContentVisible));
            return;
        }

        var saveOk = true;
        foreach (var inviteId in _invites.Select(invite => invite.Id).Distinct())
        {
            if (await update(inviteId, GetCurrentCancellationToken()).ConfigureAwait(false))
            {
                _changesSavedToApi = true;
            }
            else
            {
                saveOk = false;
            }
        }

        if (saveOk)
        {
            var navigationParams = new NavigationParameters
            {
                { "pageRefresh", string.Empty }
            };
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.GoBackAsync(navigationParams);
            });
        }
        else
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.FriendsInviteError);
            });
        }

        Busy = false;
        RaisePropertyChanged(nameof(IsContentVisible));
    }


    internal void NavigateBack()
    {
        Busy = true;
        // Null parameters mean a plain back with no refresh of the list.
        var navParameters = _changesSavedToApi ? new NavigationParameters { { "pageRefresh", string.Empty } } : null;
        DeviceService.BeginInvokeOnMainThread(async () =>
        {
            await Navigation.GoBackAsync(navParameters);
        });
        Busy = false;
    }
}
