/*
 * Loads and shows the antenatal, birth and postnatal support conversations for one entity id, and
 * opens a chosen conversation for viewing or editing. A load first fetches maternity preferences
 * and the mother's booked details. If either is missing it shows the error state. If prebooking is
 * enabled and the record is not read-only it shows the prebooking label and fetches nothing more.
 * If the device is offline it stops. Otherwise it fetches the three lists and posts one
 * ConversationModel per type to the main thread. Loads are started by navigation and by the tab
 * becoming active, and the flag setters re-raise the two derived visibility properties.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Models;
using BadgerNotes.Models.Conversation;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Extensions;
using Priderel.Shared.Mobile.Framework.Logging;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Resources;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using EventContext = Priderel.PatientPortal.ServiceModels.Log.Events.EventContext;

namespace BadgerNotes.ViewModels;

/// <summary>
/// Implements Prism's IActiveAware so a tabbed host can set IsActive; every change to true reloads
/// the lists through OnIsActiveChanged.
/// </summary>
public class ConversationListPageViewModel : AppBaseViewModel, IActiveAware
{
    #region -- Private properties --

    private readonly IConversationService _conversationService;
    private readonly IPreferencesService _preferencesService;
    private readonly IMotherRegistrationService _motherRegistrationService;

    /// <summary>
    /// One model per conversation type. Each is null until a load returns that list, when the
    /// service returns null for it, or after Destroy.
    /// </summary>
    private ConversationModel _antenatalConversation;
    private ConversationModel _birthConversation;
    private ConversationModel _postnatalConversation;
    /// <summary>
    /// These four flags feed IsConversationViewVisible and IsPreBookingLabelVisible, so each setter
    /// re-raises both.
    /// </summary>
    private bool _hasError;
    private bool _isOffline;
    private bool _isRefreshing;
    private bool _isPreBookingFormActive;
    private bool _isActive;
    /// <summary>
    /// Set from the "selectedEntityId" navigation parameter; every service call in LoadDataAsync
    /// uses it. It stays Guid.Empty if no id has been passed yet.
    /// </summary>
    private Guid _entityId;

    #endregion -- Private properties --

    #region -- Public properties --

    public ConversationModel AntenatalConversation
    {
        get => _antenatalConversation;
        set => SetProperty(ref _antenatalConversation, value);
    }

    public ConversationModel BirthConversation
    {
        get => _birthConversation;
        set => SetProperty(ref _birthConversation, value);
    }

    public ConversationModel PostnatalConversation
    {
        get => _postnatalConversation;
        set => SetProperty(ref _postnatalConversation, value);
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            // SetProperty returns true only when the value actually changed, so the derived
            // properties are re-raised only on a real change.
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(IsConversationViewVisible));
                RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            }
        }
    }

    public bool IsOffline
    {
        get => _isOffline;
        set
        {
            if (SetProperty(ref _isOffline, value))
            {
                RaisePropertyChanged(nameof(IsConversationViewVisible));
                RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            }
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set
        {
            if (SetProperty(ref _isRefreshing, value))
            {
                RaisePropertyChanged(nameof(IsConversationViewVisible));
                RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            }
        }
    }

    public bool IsPreBookingFormActive
    {
        get => _isPreBookingFormActive;
        set
        {
            if (SetProperty(ref _isPreBookingFormActive, value))
            {
                RaisePropertyChanged(nameof(IsConversationViewVisible));
                RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            }
        }
    }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            // IsActiveChanged fires only on a real change; the constructor subscribes
            // OnIsActiveChanged and Destroy removes it.
            if (SetProperty(ref _isActive, value))
            {
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// IsRefreshing is not part of this, so the conversation view stays visible during a refresh.
    /// Example: IsOffline true hides it whatever the other flags are.
    /// </summary>
    public bool IsConversationViewVisible => !IsOffline && !HasError && !IsPreBookingFormActive;

    /// <summary>
    /// Busy has no change hook in this class, so the methods below raise these two names themselves
    /// after updating Busy. Example: HasError false, Busy false, IsRefreshing false and
    /// IsPreBookingFormActive true shows the label.
    /// </summary>
    public bool IsPreBookingLabelVisible => !HasError && !Busy && !IsRefreshing && IsPreBookingFormActive;
    #endregion -- Public properties --

    public event EventHandler IsActiveChanged;

    #region -- Commands --

    public DelegateCommand<ConversationItemModel> ViewCommand { get; }

    public DelegateCommand<ConversationItemModel> ModifyCommand { get; }

    #endregion -- Commands --

    /// <summary>
    /// The commands are enabled through the base CanExecute property via ObservesCanExecute, so
    /// both are re-evaluated whenever that property changes.
    /// </summary>
    public ConversationListPageViewModel(IBaseServiceContainer baseServiceContainer, 
                                         ILogService logService,
                                         IAuthService authService,
                                         IConversationService conversationService, 
                                         IMotherRegistrationService motherRegistrationService, 
                                         IPreferencesService preferencesService, 
                                         IAnalyticsLogger analyticsLogger) 
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        // Api Services
        _conversationService = conversationService;
        _motherRegistrationService = motherRegistrationService;
        _preferencesService = preferencesService;

        // Commands
        ModifyCommand = new DelegateCommand<ConversationItemModel>(async item =>
        {
            await InvokeAsync(() => ModifyConversationAsync(item));
        }).ObservesCanExecute(() => CanExecute);

        ViewCommand = new DelegateCommand<ConversationItemModel>(async item =>
        {
            await InvokeAsync(() => ViewConversationAsync(item));
        }).ObservesCanExecute(() => CanExecute);

        // Wired here and removed in Destroy; without this, setting IsActive would never trigger a
        // reload.
        IsActiveChanged += OnIsActiveChanged;
    }

    #region -- Overrides of BaseViewModel --

    /// <summary>
    /// Only stores the id; the load itself happens in the navigation overrides. The parameter must
    /// hold a boxed Guid, since any other type makes the cast throw.
    /// </summary>
    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);

        Title = AppResources.ConversationListPageTitle;

        if (parameters.ContainsKey("selectedEntityId"))
        {
            _entityId = (Guid)parameters["selectedEntityId"];
        }
        else
        {
            // With no id there is nothing to load, so the page goes straight to the error state,
            // which hides both the conversation view and the prebooking label.
            HasError = true;
            Busy = false;
        }
    }

    /// <summary>
    /// Loads data for a page that was newly created, setting IsRefreshing around the load so the
    /// prebooking label stays hidden meanwhile.
    /// </summary>
    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("selectedEntityId"))
        {
            IsRefreshing = true;
            _entityId = (Guid)parameters["selectedEntityId"];
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
        }
        else
        {
            HasError = true;
            Busy = false;
        }

        IsRefreshing = false;
        await base.OnNavigatedToNewAsync(parameters);

        // Raised on the main thread after all flags have settled, so bindings pick up the final
        // combination even where a flag's setter reported no change.
        DeviceService.BeginInvokeOnMainThread(() =>
        {
            RaisePropertyChanged(nameof(IsConversationViewVisible));
            RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
        });
    }
    
    /// <summary>
    /// For New navigation this reloads only when the incoming id differs from the stored one; the
    /// same id keeps the lists already shown.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            if (parameters.ContainsKey("selectedEntityId"))
            {
                if ((Guid)parameters["selectedEntityId"] != _entityId)
                {
                    // Releases the current cancellation token before the reload for the new id;
                    // LoadDataAsync then calls GetCurrentCancellationToken for its own token.
                    ReleaseCurrentCancellationToken();

                    Busy = true;
                    IsRefreshing = true;
                    _entityId = (Guid)parameters["selectedEntityId"];
                    await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
                }
            }
            else
            {
                // A New navigation with no id only sets the error flag; the stored id and the
                // lists are left as they were.
                HasError = true;
            }
            Busy = false;
            IsRefreshing = false;

            RaisePropertyChanged(nameof(IsConversationViewVisible));
            RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
        }

        // Back navigation reloads only when the returning page supplied a "pageRefresh" key; the
        // key's value is never read.
        if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("pageRefresh"))
        {
            Busy = true;
            IsRefreshing = true;
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
            Busy = false;
            IsRefreshing = false;
        }

        await base.OnNavigatedToAsync(parameters);
    }

    /// <summary>
    /// Clears the three models and unsubscribes the IsActive handler before the base teardown.
    /// </summary>
    public override void Destroy()
    {
        AntenatalConversation = null;
        BirthConversation = null;
        PostnatalConversation = null;

        IsActiveChanged -= OnIsActiveChanged;

        base.Destroy();
    }

    #endregion -- Overrides of BaseViewModel  --

    #region -- Other methods --

    /// <summary>
    /// Async void because it is an event handler. It reacts only when the page becomes active;
    /// going inactive does nothing. HasError is cleared first so an earlier failure does not keep
    /// the view hidden while reloading.
    /// </summary>
    public async void OnIsActiveChanged(object sender, EventArgs e)
    {
        if (IsActive)
        {
            HasError = false;
            Busy = true;
            IsRefreshing = true;
            await InvokeAsync(async () => await LoadDataAsync()).ConfigureAwait(false);
            RaisePropertyChanged(nameof(IsConversationViewVisible));
            RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            Busy = false;
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Navigate to the Conversation Modify Page
    /// </summary>
    /// <returns></returns>
    internal async Task ModifyConversationAsync(ConversationItemModel model)
    {
        // A null item returns before Busy is touched, so the page stays usable.
        if (Equals(model, null))
        {
            return;
        }

        Busy = true;

        // Check Network Access
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.ConversationModifyOfflineWarning);
            Busy = false;
            return;
        }
        
        // Log pre open page
        await LogConversationViewedAsync(model).ConfigureAwait(false);
        
        // A new conversation has no stored title, so one is built from its type. Example: a NewDig
        // antenatal item gets AppResources.GenericAntenatal, while an existing item uses its own
        // PageTitle.
        var navParams = new NavigationParameters
        {
            { "conversation", model },
            { "conversationTitle", model.EditMode == DigEditMode.NewDig ? GetPageTitle(model.ConversationType) : model.PageTitle},
            { "useModalNavigation", true }  
        };
        // Navigation is posted to the main thread, and Busy is cleared only after NavigateAsync
        // completes, so the commands stay blocked during the transition.
        DeviceService.BeginInvokeOnMainThread( async () =>
        {
            await Navigation.NavigateAsync("NavigationPage/ConversationModifyPage", navParams);
            Busy = false;
        });
    }

    /// <summary>
    /// Navigate to the Conversation Modify page in View mode
    /// </summary>
    /// <param name="model">The conversation</param>
    internal async Task ViewConversationAsync(ConversationItemModel model)
    {
        Busy = true;
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.ConversationViewOfflineWarning);
            Busy = false;
            return;
        }

        // Log pre open page
        await LogConversationViewedAsync(model).ConfigureAwait(false);
        
        DeviceService.BeginInvokeOnMainThread(async () =>
        {
            var navParams = new NavigationParameters
            {
                {"conversation", model},
                {"conversationTitle", model.PageTitle},
                { "useModalNavigation", true }  
            };
            await Navigation.NavigateAsync("NavigationPage/ConversationModifyPage", navParams);
            Busy = false;
        });
    }

    /// <summary>
    /// Loads conversation from API
    /// </summary>
    internal async Task LoadDataAsync()
    {
        // Taken once at the start, so all service calls in this load share one token.
        var token = GetCurrentCancellationToken();

        // Prefetch preferences
        var preferences = await _preferencesService.GetMaternityPreferencesAsync(_entityId, token, false).ConfigureAwait(false);
        var motherRegistrationDetails = await _motherRegistrationService.GetMotherBookedDetailsAsync(_entityId, token, false).ConfigureAwait(false);  
        // If either prefetch returns null the error state is set and every loading flag is reset
        // here, since the method returns before any list is fetched.
        if (preferences is null ||
            motherRegistrationDetails == null)
        {
            HasError = true;
            Busy = false;
            IsRefreshing = false;
            RaisePropertyChanged(nameof(IsConversationViewVisible));
            RaisePropertyChanged(nameof(IsPreBookingLabelVisible));
            return;
        }

        // If prebooking - then break out early
        if (preferences != null && 
            preferences.CareLocationPreferences != null &&
            preferences.CareLocationPreferences.MatNotesPrebookingEnabled &&
            !motherRegistrationDetails.DigIsReadOnly)
        {
            DeviceService.BeginInvokeOnMainThread(() =>
            {
                IsPreBookingFormActive = true;
            });
            return;
        }

        // Cleared on every non-prebooking load so a page that showed the prebooking label can
        // switch back to the conversation view.
        DeviceService.BeginInvokeOnMainThread(() =>
        {
            IsPreBookingFormActive = false;
        });

        // Connectivity is checked only after the preference and registration calls, so an offline
        // device still goes through those calls first.
        IsOffline = ConnectivityService.NetworkAccess != NetworkAccess.Internet;

        // Stop here if offline
        if (IsOffline)
        {
            DeviceService.BeginInvokeOnMainThread(() =>
            {
                Busy = false;
            });
            return;
        }

        // The three lists are fetched one after another, each with the same entity id and token.
        var antenatal = await _conversationService.GetSupportConversationListAsync(_entityId, SupportConversationType.Antenatal, token).ConfigureAwait(false);
        var birth = await _conversationService.GetSupportConversationListAsync(_entityId, SupportConversationType.Birth, token).ConfigureAwait(false);
        var postnatal = await _conversationService.GetSupportConversationListAsync(_entityId, SupportConversationType.Postnatal, token).ConfigureAwait(false);

        // A load whose token was cancelled after the fetches discards all three results and logs
        // nothing, leaving the properties as they were.
        if (!token.IsCancellationRequested)
        {
            // A null list clears that type's property, so the view stops showing stale data for
            // it.
            if (!Equals(antenatal, null))
            {
                ShowConversationList(antenatal);
            }
            else
            {
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    AntenatalConversation = null;
                });
            }
            if (!Equals(birth, null))
            {
                ShowConversationList(birth);
            }
            else 
            {
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    BirthConversation = null;
                });
            }
            if (!Equals(postnatal, null))
            {
                ShowConversationList(postnatal);
            }
            else
            {
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    PostnatalConversation = null;
                });
            }

            // The tab-viewed event is logged only for a load that reached this point without
            // cancellation.
            await LogService.LogActivityAsync(ActivityType.ViewLoad,
                new ViewLoadedEvent(EventContext.ConversationsTabViewed))
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Maps the item's conversation type to a view-loaded event context and passes the item's
    /// NoteCreatedOnLocalUrlSafe value. Any type other than the three known ones is logged with
    /// EventContext.Unknown.
    /// </summary>
    private async Task LogConversationViewedAsync(ConversationItemModel model)
    {
        if (model.ConversationType == ConversationType.Antenatal)
        {
            await LogService.LogActivityAsync(ActivityType.ViewLoad,
                new ViewLoadedEvent(EventContext.AntenatalConversationViewed, model.NoteCreatedOnLocalUrlSafe))
                .ConfigureAwait(false);
        }
        else if (model.ConversationType == ConversationType.Birth)
        {
            await LogService.LogActivityAsync(ActivityType.ViewLoad,
                new ViewLoadedEvent(EventContext.BirthPlanConversationViewed, model.NoteCreatedOnLocalUrlSafe))
                .ConfigureAwait(false);
        }
        else if (model.ConversationType == ConversationType.Postnatal)
        {
            await LogService.LogActivityAsync(ActivityType.ViewLoad,
                new ViewLoadedEvent(EventContext.PostnatalConversationViewed, model.NoteCreatedOnLocalUrlSafe))
                .ConfigureAwait(false);
        }
        else
        {
            await LogService.LogActivityAsync(ActivityType.ViewLoad,
                new ViewLoadedEvent(EventContext.Unknown, model.NoteCreatedOnLocalUrlSafe))
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stores the conversations as consumable models
    /// </summary>
    /// <param name="conversationContainer">The intended conversations</param>
    private void ShowConversationList(SupportConversationListContainer conversationContainer)
    {
        // Model Conversation
        var conversation = new ConversationModel()
        {
            ConversationType = (ConversationType)conversationContainer.ConversationType
        };

        // View Model Current Conversation
        if (conversationContainer.HasEditableConversation)
        {
            conversation.CurrentConversation = new ConversationItemModel(conversationContainer.EditableConversation);
        }
        else
        {
            // Despite its name, dateCreated holds the conversation type; it is passed as the type
            // and used for the title.
            var dateCreated = (ConversationType)conversationContainer.ConversationType;
            conversation.CurrentConversation = new ConversationItemModel(_entityId, dateCreated, DigEditMode.NewDig, GetPageTitle(dateCreated));
        }

        // Set View model Conversations
        if (conversationContainer.HasReviewedConversations)
        {
            // Reviewed conversations are appended in the order the container returns them.
            foreach (var item in conversationContainer.ReviewedConversations)
            {
                conversation.Conversations.Add(new ConversationItemModel(item));
            }
        }

        // Store View model
        switch (conversationContainer.ConversationType)
        {
            case SupportConversationType.Antenatal:
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    AntenatalConversation = null;   // Force refresh
                    AntenatalConversation = conversation;
                });                
                break;
            case SupportConversationType.Birth:
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    BirthConversation = null;   // Force refresh
                    BirthConversation = conversation;
                });
               
                break;
            case SupportConversationType.Postnatal:
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    PostnatalConversation = null;   // Force refresh
                    PostnatalConversation = conversation;
                });
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns a localized page title based on the conversation type
    /// </summary>
    /// <param name="typeOfConversation">The conversation type</param>
    /// <returns>The localized page title</returns>
    private string GetPageTitle(ConversationType typeOfConversation)
    {
        // Only the three known types have titles; any other value throws, which also stops a
        // NewDig placeholder from being built for it.
        switch (typeOfConversation)
        {
            case ConversationType.Antenatal:
                return AppResources.GenericAntenatal;
            case ConversationType.Birth:
                return AppResources.GenericBirth;
            case ConversationType.Postnatal:
                return AppResources.GenericPostnatal;
            default:
                throw new ArgumentOutOfRangeException(nameof(typeOfConversation), typeOfConversation, null);
        }
    }

    #endregion -- Other methods --
}
