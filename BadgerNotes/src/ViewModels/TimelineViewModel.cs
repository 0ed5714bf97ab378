using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// One timeline of the care plan: the pregnancy's weeks, a baby's days (with the days of the baby's
/// diary), or a baby diary record's days. The timeline is downloaded when online and always shown
/// from the copy stored on the phone, so the last one downloaded is shown offline. The pregnancy
/// timeline can be filtered to the weeks with appointments, reading or diary entries.
/// </summary>
public class TimelineViewModel : AppBaseViewModel
{
    private readonly ITimelineService _timelineService;
    private readonly IBabyDiaryService _babyDiaryService;

    private TimelineDisplayModel _fullTimeline;
    private TimelineDisplayModel _timelineModel;
    private bool _hasError;
    private bool _showNoBabyDiaryEntriesMessage;
    private Guid _babyDiaryEntityId;

    public TimelineType TimelineType { get; set; }

    public Guid PregnancyEntityId { get; set; }

    public Guid BabyEntityId { get; set; }

    /// <summary>
    /// The entries shown: the whole timeline, or the entries the selected filters leave.
    /// </summary>
    public TimelineDisplayModel TimelineModel
    {
        get => _timelineModel;
        set
        {
            if (SetProperty(ref _timelineModel, value))
            {
                RaisePropertyChanged(nameof(IsTimelineVisible));
                RaisePropertyChanged(nameof(ShowNoFilterResultsMessage));
            }
        }
    }

    public List<TimelineFilter> TimelineFilters { get; } = new()
    {
        new TimelineFilter { Label = AppResources.AppointmentsLabel, TimelineEntryItemType = TimelineEntryItemType.Appointment },
        new TimelineFilter { Label = AppResources.Reading, TimelineEntryItemType = TimelineEntryItemType.RecommendedReading },
        new TimelineFilter { Label = AppResources.DiaryEntry, TimelineEntryItemType = TimelineEntryItemType.DiaryEntry }
    };

    /// <summary>
    /// Only the pregnancy timeline has appointments, reading and diary entries to filter.
    /// </summary>
    public bool AreFiltersVisible => TimelineType == TimelineType.PregPlanner && _fullTimeline != null && !HasError;

    public bool IsTimelineVisible => !HasError && TimelineModel?.Entries.Any() == true;

    public bool IsAnyFilterApplied => TimelineFilters.Any(filter => filter.IsSelected);

    /// <summary>
    /// The message card shows either when the filters leave no entry, or, in its baby diary form,
    /// when a baby diary has no entries yet.
    /// </summary>
    public bool ShowNoFilterResultsMessage => !HasError && TimelineModel != null
        && ((IsAnyFilterApplied && !TimelineModel.Entries.Any()) || ShowNoBabyDiaryEntriesMessage);

    public bool ShowNoBabyDiaryEntriesMessage
    {
        get => _showNoBabyDiaryEntriesMessage;
        set
        {
            if (SetProperty(ref _showNoBabyDiaryEntriesMessage, value))
                RaisePropertyChanged(nameof(ShowNoFilterResultsMessage));
        }
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(IsTimelineVisible));
                RaisePropertyChanged(nameof(AreFiltersVisible));
                RaisePropertyChanged(nameof(ShowNoFilterResultsMessage));
            }
        }
    }

    /// <summary>
    /// Asks the view to scroll back to the current entry.
    /// </summary>
    public event EventHandler IsTimelineRecenterRequested;

    public DelegateCommand<TimelineFilter> ToggleFilterCommand { get; }

    public DelegateCommand<TimelineEntryDisplayModel> ViewNutshellCommand { get; }

    public DelegateCommand<TimelineEntryItemDisplayModel> ViewBabyDiaryTopImageCommand { get; }

    public DelegateCommand<TimelineEntryItemDisplayModel> ViewBabyDiaryLeftImageCommand { get; }

    public DelegateCommand<TimelineEntryItemDisplayModel> ViewBabyDiaryRightImageCommand { get; }

    public TimelineViewModel(IBaseServiceContainer baseServiceContainer,
                             ILogService logService,
                             IAuthService authService,
                             ITimelineService timelineService,
                             IBabyDiaryService babyDiaryService,
                             IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _timelineService = timelineService;
        _babyDiaryService = babyDiaryService;

        ToggleFilterCommand = new DelegateCommand<TimelineFilter>(ToggleFilter);
        ViewNutshellCommand = new DelegateCommand<TimelineEntryDisplayModel>(async entry => await InvokeAsync(() => ViewNutshellAsync(entry))).ObservesCanExecute(() => CanExecute);
        ViewBabyDiaryTopImageCommand = new DelegateCommand<TimelineEntryItemDisplayModel>(async item => await InvokeAsync(() => ViewBabyDiaryImageAsync(item, item.TopImage))).ObservesCanExecute(() => CanExecute);
        ViewBabyDiaryLeftImageCommand = new DelegateCommand<TimelineEntryItemDisplayModel>(async item => await InvokeAsync(() => ViewBabyDiaryImageAsync(item, item.BottomLeftImage))).ObservesCanExecute(() => CanExecute);
        ViewBabyDiaryRightImageCommand = new DelegateCommand<TimelineEntryItemDisplayModel>(async item => await InvokeAsync(() => ViewBabyDiaryImageAsync(item, item.BottomRightImage))).ObservesCanExecute(() => CanExecute);
    }

    /// <summary>
    /// Downloads the timeline when online, then shows the copy stored on the phone; with no stored
    /// copy the error is shown. A baby's days also get the entries of the baby's diary.
    /// </summary>
    public Task LoadTimelineAsync() => InvokeAsync(async () =>
    {
        Busy = true;
        HasError = false;
        var token = GetCurrentCancellationToken();
        // A pregnancy timeline is kept under the pregnancy, a baby's under the baby.
        var linkedEntityId = TimelineType == TimelineType.Baby ? BabyEntityId : PregnancyEntityId;
        var isOnline = ConnectivityService.NetworkAccess == NetworkAccess.Internet;

        if (isOnline)
            await _timelineService.DownloadTimelineAsync(PregnancyEntityId, linkedEntityId, TimelineType, token);
        var timeline = await _timelineService.GetOfflineTimelineAsync(linkedEntityId);
        if (timeline == null)
        {
            HasError = true;
            Busy = false;
            return;
        }

        _babyDiaryEntityId = PregnancyEntityId;
        if (TimelineType == TimelineType.Baby)
        {
            if (isOnline)
                await _babyDiaryService.DownloadDiaryAsync(PregnancyEntityId, BabyEntityId, token);
            foreach (var entry in timeline.TimelineEntries)
                entry.BabyDiaryEntries = await GetBabyDiaryDayAsync(entry, token);
        }

        if (token.IsCancellationRequested)
            return;

        _fullTimeline = TimelineHelper.Convert(timeline, TimelineType == TimelineType.Neonatal);
        ShowNoBabyDiaryEntriesMessage = TimelineType == TimelineType.Neonatal
            && !_fullTimeline.Entries.Any(entry => entry.BabyDiaryEntries.Any());
        RaisePropertyChanged(nameof(AreFiltersVisible));
        ApplyFilters();
        Busy = false;

        await LoadImagesAsync(token);
    });

    /// <summary>
    /// The diary entries of the baby's day, as the timeline carries them for a baby diary record.
    /// </summary>
    private async Task<List<BabyDiaryEntry>> GetBabyDiaryDayAsync(TimelineEntryModel entry, CancellationToken token)
    {
        var day = await _babyDiaryService.GetOfflineDiaryForDayAsync(PregnancyEntityId, BabyEntityId, entry.StartDateUtc, entry.EndDateUtc, token);
        if (day == null)
            return null;

        // A baby has one diary: its images are read through it.
        if (day.Entries.Any())
            _babyDiaryEntityId = day.Entries[0].BabyDiaryEntityId;
        return day.Entries.Select(diaryEntry => new BabyDiaryEntry(diaryEntry.Time, diaryEntry.Time.ToLocalTime().ToString("HH:mm"), diaryEntry.Text,
                diaryEntry.Images.Select(image => new BabyDiaryImageMetadata(image.Id, image.Alt)).ToList(),
                diaryEntry.Videos.Select(video => new BabyDiaryVideoMetadata(video.Id, video.ImageId, diaryEntry.Title)).ToList()))
            .ToList();
    }

    /// <summary>
    /// The weeks' photos, and the thumbnails of the babies' diary pictures and videos.
    /// </summary>
    private async Task LoadImagesAsync(CancellationToken token)
    {
        var linkedEntityId = TimelineType == TimelineType.Baby ? BabyEntityId : PregnancyEntityId;
        foreach (var item in _fullTimeline.Entries.SelectMany(entry => entry.Items))
        {
            if (item.IsLoadingImage)
            {
                var image = await _timelineService.DownloadTimelineImageAsync(PregnancyEntityId, linkedEntityId, item.EntryNumberKey, TimelineType, item.ImageSavedOnUtc, false, token);
                if (image?.ImageData != null)
                {
                    var data = image.ImageData;
                    item.Image = ImageSource.FromStream(() => new MemoryStream(data));
                }
                item.IsLoadingImage = false;
            }

            foreach (var media in item.Images ?? new())
            {
                media.IsLoading = true;
                var path = await _babyDiaryService.GetBabyDiaryImage(_babyDiaryEntityId, media.ImageId, NoteImageType.Thumbnail, token);
                if (!string.IsNullOrEmpty(path))
                    media.Source = ImageSource.FromFile(path);
                media.IsLoading = false;
            }
        }
    }

    internal void ToggleFilter(TimelineFilter filter)
    {
        filter.IsSelected = !filter.IsSelected;
        ApplyFilters();
    }

    /// <summary>
    /// Each entry decides from the selected filters whether it has something to show; the entries
    /// that have are shown, or all of them when no filter is selected.
    /// </summary>
    private void ApplyFilters()
    {
        if (_fullTimeline == null)
            return;

        bool IsSelected(TimelineEntryItemType type) => TimelineFilters.Any(filter => filter.TimelineEntryItemType == type && filter.IsSelected);
        foreach (var entry in _fullTimeline.Entries)
        {
            entry.IsAppointmentFilterApplied = IsSelected(TimelineEntryItemType.Appointment);
            entry.IsReadingFilterApplied = IsSelected(TimelineEntryItemType.RecommendedReading);
            entry.IsDiaryFilterApplied = IsSelected(TimelineEntryItemType.DiaryEntry);
            entry.IsAnyFilterApplied = IsAnyFilterApplied;
        }

        var shown = new TimelineDisplayModel { TimelineEventTypes = _fullTimeline.TimelineEventTypes };
        shown.Entries.AddRange(_fullTimeline.Entries.Where(entry => !entry.IsHiddenByAppliedFilters));
        TimelineModel = shown;
        RequestRecenter();
    }

    private void RequestRecenter()
    {
        IsTimelineRecenterRequested?.Invoke(this, new TimelineRecenterRequestedEventArgs { DisableAnimation = true });
    }

    internal async Task ViewNutshellAsync(TimelineEntryDisplayModel entry)
    {
        Busy = true;

        var navParams = new NavigationParameters
        {
            { "TimelineEntryModel", entry },
            { "timelineType", TimelineType },
            { "carePlanEntryNumber", entry.EntryNumberKey },
            { "selectedEntityId", PregnancyEntityId },
            { "selectedBabyEntityId", TimelineType == TimelineType.Baby ? BabyEntityId : PregnancyEntityId },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("NutshellPage", navParams);

        Busy = false;
    }

    /// <summary>
    /// Opens the tapped picture or video of a baby diary entry, with the entry's other media to
    /// move through.
    /// </summary>
    internal async Task ViewBabyDiaryImageAsync(TimelineEntryItemDisplayModel item, BabyDiaryMedia media)
    {
        if (media == null)
            return;

        Busy = true;

        var navParams = new NavigationParameters
        {
            { "selectedBabyDiaryEntityId", _babyDiaryEntityId },
            { "selectedBabyDiaryImageId", media.ImageId },
            { "babyDiaryImages", item.Images },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("ImagePage", navParams);

        Busy = false;
    }
}
