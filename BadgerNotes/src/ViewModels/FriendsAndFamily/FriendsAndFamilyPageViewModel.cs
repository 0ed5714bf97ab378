/*
 * Fetches a member's friends-and-family data from the membership service, builds two sorted list
 * groups from it (pending invites merged by email, and registered users with access), and sends
 * the list taps and the invite and cancel actions on to other pages. LoadDataAsync stores the
 * response in _model. The two view methods later search _model by the tapped item's Id, so they
 * depend on a load having succeeded first. Each command runs through InvokeAsync and is enabled by
 * CanExecute. ShowContent is computed from HasError, Busy and DataLoaded, so it is raised again by
 * hand after each load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.FriendsAndFamily;

public class FriendsAndFamilyPageViewModel: AppBaseViewModel
{
    private readonly IMembershipService _membershipService;

    /// <summary>
    /// Holds the last successful response. The view methods look up full invite and user records
    /// here by Id, and Destroy clears it.
    /// </summary>
    private FriendsAndFamilyModel _model;
    private bool _dataLoaded;
    private bool _hasError;
    private GenericListViewGroup _invitedUsers;
    private GenericListViewGroup _registeredUsers;

    public bool DataLoaded
    {
        get => _dataLoaded;
        set
        {
            // SetProperty returns true only when the value actually changed, so ShowContent is
            // announced only on a real change.
            if (SetProperty(ref _dataLoaded, value))
            {
                RaisePropertyChanged(nameof(ShowContent));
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
                RaisePropertyChanged(nameof(ShowContent));
            }
        }
    }

    public GenericListViewGroup InvitedUsers
    {
        get => _invitedUsers;
        set => SetProperty(ref _invitedUsers, value);
    }

    public GenericListViewGroup RegisteredUsers
    {
        get => _registeredUsers;
        set => SetProperty(ref _registeredUsers, value);
    }

    public DelegateCommand CancelCommand { get; set; }
    public DelegateCommand InviteNewUserCommand { get; set; }
    public DelegateCommand<GenericListViewItem> ViewInvitedUserCommand { get; set; }
    public DelegateCommand<GenericListViewItem> ViewUserWithAccessCommand { get; set; }

    /// <summary>
    /// This has no backing field, so it raises nothing itself. The DataLoaded and HasError setters
    /// and the navigation handlers raise it instead.
    /// </summary>
    public bool ShowContent => !HasError && !Busy && _dataLoaded;

    /// <summary>
    /// A missing group and an empty group both count as "no users", as they do before the first
    /// load.
    /// </summary>
    public bool NoUsersWithAccess => RegisteredUsers == null || !RegisteredUsers.Items.Any();

    public bool NoInvitedUsers => InvitedUsers == null || !InvitedUsers.Items.Any();


    public FriendsAndFamilyPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
        IAuthService authService, IMembershipService membershipService, IAnalyticsLogger analyticsLogger)
        : base(
            baseServiceContainer, logService, authService, analyticsLogger)
    {
        _membershipService = membershipService;

        // ObservesCanExecute ties each command's enabled state to the CanExecute property.
        CancelCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(async () => { await NavigateBackAsync(); });
        }).ObservesCanExecute(() => CanExecute);

        InviteNewUserCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(async () => { await InviteNewUserAsync(); });
        }).ObservesCanExecute(() => CanExecute);

        ViewInvitedUserCommand = new DelegateCommand<GenericListViewItem>(
            async item => { await InvokeAsync(() => ViewInvitedUserAsync(item)); }
        ).ObservesCanExecute(() => CanExecute);

        ViewUserWithAccessCommand = new DelegateCommand<GenericListViewItem>(
            async item => { await InvokeAsync(() => ViewUserWithAccessAsync(item)); }).ObservesCanExecute(() =>
            CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        RaisePropertyChanged(nameof(ShowContent));

        await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));

        await base.OnNavigatedToNewAsync(parameters);

        RaisePropertyChanged(nameof(ShowContent));
    }

    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // Data is reloaded only on first arrival, or on a back navigation whose parameters include
        // the "pageRefresh" key. Any other return keeps the lists already shown.
        if (parameters.GetNavigationMode() == NavigationMode.New
            || (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("pageRefresh")))
        {
            // Busy stays true for the whole load, so ShowContent stays false until it is cleared
            // below.
            Busy = true;

            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));

            await base.OnNavigatedToAsync(parameters);

            Busy = false;

            RaisePropertyChanged(nameof(ShowContent));
        }
    }

    public override void Destroy()
    {
        _model = null;
        InvitedUsers = null;
        RegisteredUsers = null;

        base.Destroy();
    }

    internal async Task LoadDataAsync()
    {
        // A null response sets HasError and returns early. DataLoaded and the existing groups are
        // left untouched.
        _model = await _membershipService.GetFriendsAndFamilyAsync(GetCurrentCancellationToken()).ConfigureAwait(false);

        if (_model == null)
        {
            HasError = true;
            // Busy is also cleared on this error path, so a caller does not depend on its own
            // reset.
            Busy = false;
            return;
        }

        ConvertResponseToGroups(_model);

        HasError = false;
        DataLoaded = true;
    }

    internal async Task InviteNewUserAsync()
    {
        Busy = true;

        // When offline, the warning popup is queued on the main thread without being awaited, and
        // the method returns without navigating.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(
                    AppResources.FriendsFlyoutOfflineWarning, null, true);
            });

            Busy = false;

            return;
        }

        // Busy stays true until the navigation call returns.
        await Navigation.NavigateAsync("InviteUserPage");

        Busy = false;
    }

    internal async Task NavigateBackAsync()
    {
        Busy = true;

        // The useModalNavigation flag goes with the back navigation.
        var modalNav = new NavigationParameters();
        modalNav.Add("useModalNavigation", true);

        await Navigation.GoBackAsync(modalNav);

        Busy = false;
    }

    internal async Task ViewInvitedUserAsync(GenericListViewItem item)
    {
        Busy = true;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(
                    AppResources.FriendsFlyoutOfflineWarning, null, true);
            });

            Busy = false;

            return;
        }

        var selectedInvite = _model.Invites
            .GroupBy(x => x.Email.ToLower())
            .First(g => g.First().Id == item.Id);

        var nav = new NavigationParameters();
        nav.Add("selectedFriendsAndFamilyInvite", selectedInvite);

        await Navigation.NavigateAsync("ViewInvitePage", nav);

        Busy = false;
    }

    internal async Task ViewUserWithAccessAsync(GenericListViewItem item)
    {
        Busy = true;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(
                    AppResources.FriendsFlyoutOfflineWarning, null, true);
            });

            Busy = false;

            return;
        }

        var nav = new NavigationParameters();
        // First throws InvalidOperationException if no user in _model has the tapped item's Id.
        nav.Add("selectedFriendsAndFamilyRegisteredUser",
            _model.Users.First(invite => invite.Id == item.Id));

        await Navigation.NavigateAsync("ViewRegisteredUserPage", nav);

        Busy = false;
    }

    private void ConvertResponseToGroups(FriendsAndFamilyModel model)
    {
        var invitedUserGenericListItems = new List<GenericListViewItem>();

        //Group together invitations sent to the same email address
        var invites = model.Invites
            .GroupBy(x => x.Email.ToLower());

        // A group of exactly two invites gets a combined role title. A group of any other size
        // uses only the first invite's role.
        foreach (var invitedUserGroup in invites)
        {
            var roleTitle = "";
            if (invitedUserGroup.Count() == 2)
            {
                // The second invite's role is listed first. For example, a group of [Viewer,
                // Editor] gives "Name - Editor & Viewer", with the name taken from the first
                // invite.
                var firstRole = invitedUserGroup.ElementAt(1);
                var secondRole = invitedUserGroup.First();

                roleTitle = $"{invitedUserGroup.First().FullName} - {firstRole.RoleDescription} & {secondRole.RoleDescription}";
            }
            else
            {
                roleTitle = invitedUserGroup.First().FullName + " - " + invitedUserGroup.First().RoleDescription;
            }

            // The first invite's Id identifies the row, and ViewInvitedUserAsync matches on it.
            invitedUserGenericListItems.Add(new GenericListViewItem
            {
                Id = invitedUserGroup.First().Id,
                Title = roleTitle,
                HasCellSeparator = true
            });
        }

        // Rows are sorted by their display title after grouping, so the order does not follow the
        // order of the response.
        InvitedUsers = new GenericListViewGroup
        {
            Header = AppResources.FriendsInvitesTitle,
            Items = invitedUserGenericListItems.OrderBy(x => x.Title).ToList()
        };

        // The final row's separator is turned off. The Any guard is needed because Last throws on
        // an empty list.
        if (InvitedUsers.Items.Any())
        {
            InvitedUsers.Items.Last().HasCellSeparator = false;
        }

        // Registered users map one row per user with no grouping, sorted by full name.
        RegisteredUsers = new GenericListViewGroup
        {
            Header = AppResources.FriendsUsersWithAccessTitle,
            Items = model.Users.Select(x => new GenericListViewItem
            {
                Id = x.Id,
                Title = x.FullName,
                HasCellSeparator = true
            }).OrderBy(x => x.Title).ToList()
        };

        if (RegisteredUsers.Items.Any())
        {
            RegisteredUsers.Items.Last().HasCellSeparator = false;
        }

        // Both "no users" flags are computed from the groups, so they are raised once both groups
        // have been replaced.
        RaisePropertyChanged(nameof(NoUsersWithAccess));
        RaisePropertyChanged(nameof(NoInvitedUsers));
    }
}
