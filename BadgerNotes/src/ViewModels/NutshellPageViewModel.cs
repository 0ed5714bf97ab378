/*
 * Reads the entry's identity from the navigation parameters and fetches one overview. It uses the
 * pregnancy planner service, or the baby service for a baby timeline, and exposes flags the page
 * binds to. Baby content is mapped into the same OverviewModel, so both timelines share one
 * layout. The derived flags HasSubTitleTwo, HasExternalLink, IsContentVisible and ShowEntryFrame
 * have no fields of their own. Their change notices are raised by the setters of Overview,
 * EntryModel and HasError, so any new flag built on these must be raised there too.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// "In a nutshell": the overview of one timeline entry (the pregnancy's week, or a baby's day) with
/// its link and births, and the entry's own reading, diary, appointments and events. The overview
/// is read from the server when online and from the copy kept on the phone otherwise.
/// </summary>
public class NutshellPageViewModel : BaseExternalLinkViewModel
{
    private readonly IPregnancyPlannerService _pregnancyPlannerService;
    private readonly IBabyService _babyService;

    private OverviewModel _overview;
    private TimelineEntryDisplayModel _entryModel;
    private bool _hasNoData;
    private bool _hasError;

    public OverviewModel Overview
    {
        get => _overview;
        set
        {
            if (SetProperty(ref _overview, value))
            {
                RaisePropertyChanged(nameof(HasSubTitleTwo));
                RaisePropertyChanged(nameof(HasExternalLink));
                RaisePropertyChanged(nameof(IsContentVisible));
            }
        }
    }

    public TimelineEntryDisplayModel EntryModel
    {
        get => _entryModel;
        set
        {
            if (SetProperty(ref _entryModel, value))
                RaisePropertyChanged(nameof(ShowEntryFrame));
        }
    }

    public Guid PregnancyEntityId { get; private set; }

    public Guid BabyEntityId { get; private set; }

    public TimelineType TimelineType { get; private set; }

    public bool HasSubTitleTwo => !string.IsNullOrEmpty(Overview?.SubTitleTwo);

    public bool HasExternalLink => !string.IsNullOrEmpty(Overview?.SummaryURL);

    /// <summary>
    /// With a null overview and no error, this is false and HasNoData is what remains for the page
    /// to show.
    /// </summary>
    public bool IsContentVisible => Overview != null && !HasError;

    /// <summary>
    /// The entry card shows when the entry has anything of its own to open.
    /// </summary>
    public bool ShowEntryFrame => EntryModel != null && !HasError
        && (EntryModel.HasReadingOrDiaryWithoutFilter || EntryModel.HasAppointment || EntryModel.HasRecording || EntryModel.HasEvent);

    public bool HasNoData
    {
        get => _hasNoData;
        set => SetProperty(ref _hasNoData, value);
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(IsContentVisible));
                RaisePropertyChanged(nameof(ShowEntryFrame));
            }
        }
    }

    public DelegateCommand BackCommand { get; }

    public DelegateCommand<string> OpenLinkCommand { get; }

    public NutshellPageViewModel(IBaseServiceContainer baseServiceContainer,
                                 ILogService logService,
                                 IAuthService authService,
                                 IPregnancyPlannerService pregnancyPlannerService,
                                 IBabyService babyService,
                                 IBrowser browser,
                                 IDeviceInfo deviceInfo,
                                 IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _pregnancyPlannerService = pregnancyPlannerService;
        _babyService = babyService;

        BackCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBack)).ObservesCanExecute(() => CanExecute);
        OpenLinkCommand = new DelegateCommand<string>(async url => await InvokeAsync(() => OpenLink(url))).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // Both keys are required. Without either one the page goes to the error state, nothing is
        // fetched and Busy is never raised.
        if (!parameters.ContainsKey("selectedEntityId") || !parameters.ContainsKey("carePlanEntryNumber"))
        {
            HasError = true;
            return;
        }

        // The casts expect a Guid and an int under these keys. A stored value of another type
        // throws InvalidCastException.
        PregnancyEntityId = (Guid)parameters["selectedEntityId"];
        // Missing optional keys fall back to defaults: no baby id gives Guid.Empty, no timeline
        // type means the pregnancy planner, and no entry model gives null, which hides the entry
        // card.
        BabyEntityId = parameters.ContainsKey("selectedBabyEntityId") ? (Guid)parameters["selectedBabyEntityId"] : Guid.Empty;
        TimelineType = parameters.ContainsKey("timelineType") ? (TimelineType)parameters["timelineType"] : TimelineType.PregPlanner;
        EntryModel = parameters.ContainsKey("TimelineEntryModel") ? (TimelineEntryDisplayModel)parameters["TimelineEntryModel"] : null;
        var entryNumberKey = (int)parameters["carePlanEntryNumber"];

        Busy = true;
        var token = GetCurrentCancellationToken();
        // The baby service gets the pregnancy id as well as the baby id. A null from the baby
        // service stays null through ToOverview.
        Overview = TimelineType == TimelineType.PregPlanner
            ? await _pregnancyPlannerService.GetSingleOverviewAsync(PregnancyEntityId, entryNumberKey, token)
            : ToOverview(await _babyService.GetSingleOverviewAsync(PregnancyEntityId, BabyEntityId, entryNumberKey, token));
        // HasNoData follows the fetched result, for example true when either service returns null,
        // and IsContentVisible is then false.
        HasNoData = Overview == null;
        Busy = false;
    }

    /// <summary>
    /// A baby's day is shown in the overview's form: the day of life as its title, the baby as its
    /// subtitles.
    /// </summary>
    private static OverviewModel ToOverview(BabiesContentModel content) => content == null ? null : new OverviewModel
    {
        EntryNumberKey = content.EntryNumberKey,
        Title = content.DayOfLifeText,
        SubTitleOne = $"{content.FirstName} {content.Surname}".Trim(),
        SubTitleTwo = content.BornOnText,
        SummaryTitle = content.SummaryTitle,
        Summary = content.Summary,
        SummaryURL = content.SummaryURL,
        SummaryURLLinkText = content.SummaryURLLinkText,
        ListOfBirths = new()
    };

    internal async Task NavigateBack()
    {
        Busy = true;
        // Goes back modally, with the key written as the literal "useModalNavigation".
        await Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } });
        Busy = false;
    }
}
