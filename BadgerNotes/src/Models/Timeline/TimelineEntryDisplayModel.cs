/*
 * Represents one timeline entry and the items under it, and decides which sections, images and
 * dividers a view should show. The item lists are LINQ queries over Items, the Has* flags check
 * content while ignoring filters, and the Show* flags combine content with the filter flags.
 * IsAnyFilterApplied is the master switch: with it off, every section that has content shows; with
 * it on, recordings and likely events are hidden, and the other sections also need their own
 * filter on. Because these values are computed, the setters of Items and of each filter flag raise
 * change events for their dependents by hand.
 */
using BadgerNotes.Enums;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BadgerNotes.Models.Timeline
{
    public class TimelineEntryDisplayModel : BindableBase
    {
        bool _isBabyDiaryEntity = false;
        bool _isBirthWeek = false;
        bool _isCurrentEntry = false;

        bool _isAnyFilterApplied = false;
        bool _isAppointmentFilterApplied = false;
        bool _isReadingFilterApplied = false;
        bool _isDiaryFilterApplied = false;

        string _currentEntryLabel = string.Empty;
        ObservableCollection<TimelineEntryItemDisplayModel> _items = null;

        /// <summary>
        /// Starts with an empty collection so the Any and Where queries have something to read
        /// before data arrives.
        /// </summary>
        public TimelineEntryDisplayModel()
        {
            Items = new ObservableCollection<TimelineEntryItemDisplayModel>();
        }

        /// <summary>
        /// When true, ShowAddDiaryOrImageLink and RequiresRecommendedReadingAndDiaryEntryDivider
        /// are both false; changing it notifies only IsBabyDiaryEntity itself.
        /// </summary>
        public bool IsBabyDiaryEntity
        {
            get => _isBabyDiaryEntity;
            set => SetProperty(ref _isBabyDiaryEntity, value);
        }

        public bool IsBirthWeek
        {
            get => _isBirthWeek;
            set => SetProperty(ref _isBirthWeek, value);
        }

        public bool IsCurrentEntry
        {
            get => _isCurrentEntry; 
            set => SetProperty(ref _isCurrentEntry, value);
        }

        /// <summary>
        /// Setting this true with no specific filter on hides every section, since each Show* then
        /// needs a matching filter flag, and IsHiddenByAppliedFilters becomes true.
        /// </summary>
        public bool IsAnyFilterApplied
        {
            get => _isAnyFilterApplied; 
            set
            {
                if(SetProperty(ref _isAnyFilterApplied, value))
                {
                    //throw any property change events for those properties relying on this flag
                    //to automatically trigger updates when it changes
                    RaisePropertyChanged(nameof(ShowAddDiaryOrImageLink));
                    RaisePropertyChanged(nameof(ShowImage));
                    RaisePropertyChanged(nameof(ShowRecordings));
                    RaisePropertyChanged(nameof(ShowLikelyEvents));
                    RaisePropertyChanged(nameof(ShowDiaryEntry));
                    RaisePropertyChanged(nameof(ShowAppointments));
                    RaisePropertyChanged(nameof(ShowBabyDiaryEntries));
                    RaisePropertyChanged(nameof(ShowRecommendedReading));
                    RaisePropertyChanged(nameof(HasRecommendedReadingAndDiaryEntry));
                    RaisePropertyChanged(nameof(HasRecommendedReadingOrDiaryEntry));
                    RaisePropertyChanged(nameof(RequiresEventsAndAppointmentsDivider));
                    RaisePropertyChanged(nameof(RequiresRecommendedReadingAndDiaryEntryDivider));
                    RaisePropertyChanged(nameof(RequiresRecordingsDivider));

                    RaisePropertyChanged(nameof(IsHiddenByAppliedFilters));
                }
            }
        }

        /// <summary>
        /// IsHiddenByAppliedFilters, ShowAppointments, ShowBabyDiaryEntries and
        /// RequiresRecommendedReadingAndDiaryEntryDivider read this flag and are raised here.
        /// </summary>
        public bool IsAppointmentFilterApplied
        {
            get => _isAppointmentFilterApplied;
            set
            {
                if(SetProperty(ref _isAppointmentFilterApplied, value))
                {
                    RaisePropertyChanged(nameof(IsHiddenByAppliedFilters));
                    RaisePropertyChanged(nameof(ShowAppointments));
                    RaisePropertyChanged(nameof(ShowBabyDiaryEntries));
                    RaisePropertyChanged(nameof(RequiresRecommendedReadingAndDiaryEntryDivider));
                }
            }
        }

        /// <summary>
        /// Lets recommended reading show while filters are active; the reading, combined
        /// reading-and-diary and hidden checks all read it.
        /// </summary>
        public bool IsReadingFilterApplied
        {
            get => _isReadingFilterApplied;
            set
            {
                if(SetProperty(ref _isReadingFilterApplied, value))
                {
                    RaisePropertyChanged(nameof(IsHiddenByAppliedFilters));
                    RaisePropertyChanged(nameof(ShowRecommendedReading));
                    RaisePropertyChanged(nameof(HasRecommendedReadingAndDiaryEntry));
                    RaisePropertyChanged(nameof(HasRecommendedReadingOrDiaryEntry));
                    RaisePropertyChanged(nameof(RequiresRecommendedReadingAndDiaryEntryDivider));
                }
            }
        }

        /// <summary>
        /// Also governs images, because ShowImage and IsHiddenByAppliedFilters treat images as part
        /// of the diary filter.
        /// </summary>
        public bool IsDiaryFilterApplied
        {
            get => _isDiaryFilterApplied;
            set
            {
                if(SetProperty(ref _isDiaryFilterApplied, value))
                {
                    RaisePropertyChanged(nameof(IsHiddenByAppliedFilters));
                    RaisePropertyChanged(nameof(ShowDiaryEntry));
                    RaisePropertyChanged(nameof(ShowImage));
                    RaisePropertyChanged(nameof(HasRecommendedReadingAndDiaryEntry));
                    RaisePropertyChanged(nameof(HasRecommendedReadingOrDiaryEntry));
                }
            }
        }

        public string CurrentEntryLabel
        {
            get => _currentEntryLabel;
            set => SetProperty(ref _currentEntryLabel, value);
        }

        /// <summary>
        /// Only replacing the whole collection raises these events; adding to or removing from the
        /// current collection raises none of them from this class.
        /// </summary>
        public ObservableCollection<TimelineEntryItemDisplayModel> Items
        {
            get => _items;
            set
            {
                if(SetProperty(ref _items, value))
                {
                    //throw any property change events for those properties relying on this flag
                    //to automatically trigger updates when it changes
                    RaisePropertyChanged(nameof(ShowDiaryEntry));
                    RaisePropertyChanged(nameof(ShowAddDiaryOrImageLink));
                    RaisePropertyChanged(nameof(ShowRecommendedReading));
                    RaisePropertyChanged(nameof(HasRecommendedReadingAndDiaryEntry));
                    RaisePropertyChanged(nameof(HasRecommendedReadingOrDiaryEntry));
                    RaisePropertyChanged(nameof(ShowImage));
                    RaisePropertyChanged(nameof(ImageEntry));
                    RaisePropertyChanged(nameof(BabyDiaryEntries));
                    RaisePropertyChanged(nameof(ShowBabyDiaryEntries));
                    RaisePropertyChanged(nameof(Appointments));
                    RaisePropertyChanged(nameof(ShowAppointments));
                    RaisePropertyChanged(nameof(Recordings));
                    RaisePropertyChanged(nameof(ShowRecordings));
                    RaisePropertyChanged(nameof(RequiresRecordingsDivider));
                    RaisePropertyChanged(nameof(LikelyEvents));
                    RaisePropertyChanged(nameof(ShowLikelyEvents));
                    RaisePropertyChanged(nameof(RequiresRecommendedReadingAndDiaryEntryDivider));
                    RaisePropertyChanged(nameof(RequiresEventsAndAppointmentsDivider));
                }
            }
        }

        public string EntryDescriptor { get; set; }
        public int EntryNumberKey { get; set; }
        public string EntryNumberDisplay { get; set; }

        public string SerializedData { get; set; }

        public TimelineDate TimelineDate { get; set; }
        /// <summary>
        /// Uses the entry number as text; for example, key 12 gives "12".
        /// </summary>
        public string AutomationId => EntryNumberKey.ToString();

        //represents everything in the timeline, if the filter is applied this grouping will remain un-affected by the applied filters

        //Used for divider logic and drawing
        public bool HasReading => Items.Any(item => item.Type == TimelineEntryItemType.RecommendedReading);

        /// <summary>
        /// An image without diary text still counts as diary content.
        /// </summary>
        public bool HasDiary => Items.Any(item => item.Type == TimelineEntryItemType.DiaryEntry || item.Type == TimelineEntryItemType.ImageNoDiary);

        /// <summary>
        /// HasAppointment, HasEvent and HasRecording run their queries afresh on each read and
        /// ignore every filter flag.
        /// </summary>
        public bool HasAppointment => Appointments.Any();

        public bool HasEvent => LikelyEvents.Any();

        public bool HasRecording => Recordings.Any();

        /// <summary>
        /// These combinations ignore filters, unlike HasRecommendedReadingAndDiaryEntry below,
        /// which uses the filtered Show* values.
        /// </summary>
        public bool HasReadingAndDiaryWithoutFilter => HasReading && HasDiary;
        public bool HasReadingOrDiaryWithoutFilter => HasReading || HasDiary;

        /// <summary>
        /// Example: with a diary item present, IsAnyFilterApplied true and only the reading filter
        /// on, this gives false; turning the diary filter on gives true.
        /// </summary>
        public bool ShowDiaryEntry => HasDiary && (!IsAnyFilterApplied || IsDiaryFilterApplied);

        /// <summary>
        /// Offers the add link only on a non-baby entry with no filter active and no item holding
        /// an image or diary entry; a single item with either hides it.
        /// </summary>
        public bool ShowAddDiaryOrImageLink => !IsBabyDiaryEntity && !IsAnyFilterApplied && !Items.Any(item => item.HasImage || item.HasDiaryEntry);

        public bool ShowRecommendedReading => HasReading && (!IsAnyFilterApplied || IsReadingFilterApplied);
        public bool HasRecommendedReadingAndDiaryEntry => ShowRecommendedReading && ShowDiaryEntry;
        public bool HasRecommendedReadingOrDiaryEntry => ShowRecommendedReading || ShowDiaryEntry;

        /// <summary>
        /// Relies on each item's HasImage, which looks at ImageSavedOnUtc rather than Type, so an
        /// item of any type with a saved image counts.
        /// </summary>
        public bool ShowImage => Items.Any(item => item.HasImage) && (!IsAnyFilterApplied || IsDiaryFilterApplied);
        /// <summary>
        /// Returns the first item with an image, or null when none has one; any further images are
        /// ignored here.
        /// </summary>
        public TimelineEntryItemDisplayModel ImageEntry => Items.FirstOrDefault(item => item.HasImage);


        /// <summary>
        /// Deferred LINQ query: it re-scans Items on each enumeration, so it reflects the
        /// collection's current contents.
        /// </summary>
        public IEnumerable<TimelineEntryItemDisplayModel> Appointments => Items.Where(item => item.Type == TimelineEntryItemType.Appointment);
        public bool ShowAppointments => HasAppointment && (!IsAnyFilterApplied || IsAppointmentFilterApplied);


        public IEnumerable<TimelineEntryItemDisplayModel> BabyDiaryEntries => Items.Where(item => item.Type == TimelineEntryItemType.BabyDiary); 
        /// <summary>
        /// Baby diary entries are governed by the appointment filter, not the diary filter.
        /// </summary>
        public bool ShowBabyDiaryEntries => BabyDiaryEntries.Any() && (!IsAnyFilterApplied || IsAppointmentFilterApplied);
        

        public IEnumerable<TimelineEntryItemDisplayModel> Recordings => Items.Where(item => item.Type == TimelineEntryItemType.BloodPressureMonitoring || item.Type == TimelineEntryItemType.PulseOximetryMonitoring);
        

        /// <summary>
        /// Catch-all: every enum value outside the seven excluded types lands here.
        /// </summary>
        public IEnumerable<TimelineEntryItemDisplayModel> LikelyEvents => Items.Where(item => item.Type != TimelineEntryItemType.Appointment && item.Type != TimelineEntryItemType.BabyDiary && item.Type != TimelineEntryItemType.DiaryEntry && item.Type != TimelineEntryItemType.RecommendedReading && item.Type != TimelineEntryItemType.ImageNoDiary && item.Type != TimelineEntryItemType.BloodPressureMonitoring && item.Type != TimelineEntryItemType.PulseOximetryMonitoring);
        
        /// <summary>
        /// Recordings and likely events have no filter of their own, so any active filter hides
        /// them.
        /// </summary>
        public bool ShowRecordings => !IsAnyFilterApplied && HasRecording;

        public bool ShowLikelyEvents => !IsAnyFilterApplied && HasEvent;
        /// <summary>
        /// Example: with no filter, no image and an appointment present, this is true; with the
        /// appointment filter on, appointments shown, no image and reading shown, it is also true;
        /// a shown image or a baby diary entity gives false.
        /// </summary>
        public bool RequiresRecommendedReadingAndDiaryEntryDivider => !IsBabyDiaryEntity 
            && ( 
                (IsAppointmentFilterApplied && ShowAppointments && !ShowImage && (ShowDiaryEntry || ShowRecommendedReading)) || 
                (!IsAnyFilterApplied && !ShowImage && (ShowAppointments || ShowLikelyEvents)) 
            );

        /// <summary>
        /// ShowRecordings already implies no filter, so this is true exactly when both recordings
        /// and likely events show.
        /// </summary>
        public bool RequiresRecordingsDivider => !IsAnyFilterApplied && ShowRecordings && ShowLikelyEvents;
        /// <summary>
        /// Needs appointments shown together with events or recordings, which can only happen when
        /// no filter is active.
        /// </summary>
        public bool RequiresEventsAndAppointmentsDivider => !IsAnyFilterApplied && ShowAppointments && (ShowLikelyEvents || ShowRecordings);

        /// <summary>
        /// Example: with filters on and only the reading filter set, but no reading item, this
        /// returns true; adding a reading item makes it return false. With no filter active it is
        /// always false.
        /// </summary>
        public bool IsHiddenByAppliedFilters
        {
            get
            {
                if (IsAnyFilterApplied)
                {
                    if (IsAppointmentFilterApplied && ShowAppointments)
                        return false;

                    if (IsDiaryFilterApplied && (ShowDiaryEntry || ShowImage))
                        return false;

                    if (IsReadingFilterApplied && ShowRecommendedReading)
                        return false;

                    // Reached when no enabled filter has matching visible content, including when
                    // no specific filter is on at all.
                    return true;
                }

                return false;
            }
        }
    }
}
