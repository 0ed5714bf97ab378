/*
 * Bindable model for one item inside a timeline entry, covering appointments, diary text, a saved
 * image and baby diary photo slots. Most mutable state goes through Prism's SetProperty so that
 * bindings update. HasImage and HasDiaryEntry are derived from their timestamps and raised by
 * those setters. The entry-level model filters and groups these items by Type, HasImage and
 * HasDiaryEntry.
 */
using BadgerNotes.Enums;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Models.Timeline
{
    public class TimelineEntryItemDisplayModel : BindableBase
    {
        private bool _isBooked = false;
        private bool _isBirthWeek = false;

        private TimelineEntryItemType _type;
        private string _caption;
        private DateTime? _imageSavedOnUtc;
        private DateTime? _diaryEntryLastUpdatedOnUtc;
        private ImageSource _image;
        private bool _isLoadingImage;

        private string _diaryEntryTime;
        private string _diaryText;
        private List<BabyDiaryMedia> _images;
        private string _remainingImagesNumber;
        private BabyDiaryMedia _topImage;
        private BabyDiaryMedia _bottomLeftImage;
        private BabyDiaryMedia _bottomRightImage;
        private bool _hideBottomImages;
        private bool _showTopImage;

        /// <summary>
        /// An item has an image exactly when ImageSavedOnUtc holds a value, and a diary entry when
        /// DiaryEntryLastUpdatedOnUtc does; the timestamps are the only source for both.
        /// </summary>
        public bool HasImage => ImageSavedOnUtc.HasValue;
        public bool HasDiaryEntry => DiaryEntryLastUpdatedOnUtc.HasValue;

        /// <summary>
        /// These plain auto-properties raise no change notification, so a bound view sees only the
        /// value present when it reads them.
        /// </summary>
        public int EntryNumberKey { get; set; }
        public string EntryNumberDisplay { get; set; }
        public TimelineDate TimelineDate { get; set; }
        public string EntryDescriptor { get; set; }
        public Guid? AppointmentId { get; set; }
        public bool NeedsRecording { get; set; }
        public string LikelyEventKey { get; set; }
        public TimelineEventTypeMetadata TimelineEventMetadata { get; set; }
        public bool IsCancelled { get; set; }

        /// <summary>
        /// Joins four strings with +, where a null part adds nothing: Caption "Scan", display "12",
        /// descriptor "weeks" and a null time give "Scan12weeks".
        /// </summary>
        public string AutomationId => Caption + EntryNumberDisplay + EntryDescriptor + DiaryEntryTime;
        public bool IsBooked
        {
            get => _isBooked;
            set => SetProperty(ref _isBooked, value);
        }
        public bool IsBirthWeek
        {
            get => _isBirthWeek;
            set => SetProperty(ref _isBirthWeek, value);
        }

        /// <summary>
        /// The entry model's filtering queries read Type to decide which section shows this item.
        /// </summary>
        public TimelineEntryItemType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        public DateTime? ImageSavedOnUtc
        {
            get => _imageSavedOnUtc;
            set
            {
                // HasImage has no backing field, so it is raised here whenever the timestamp
                // actually changes, including a change to or from null.
                if (SetProperty(ref _imageSavedOnUtc, value))
                    RaisePropertyChanged(nameof(HasImage));
            }
        }

        public DateTime? DiaryEntryLastUpdatedOnUtc
        {
            get => _diaryEntryLastUpdatedOnUtc;
            set
            {
                // As with HasImage, only a real change of the timestamp raises HasDiaryEntry.
                if (SetProperty(ref _diaryEntryLastUpdatedOnUtc, value))
                    RaisePropertyChanged(nameof(HasDiaryEntry));
            }
        }

        public ImageSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public bool IsLoadingImage
        {
            get => _isLoadingImage;
            set => SetProperty(ref _isLoadingImage, value);
        }

        /// <summary>
        /// True for any non-empty text in RemainingImagesNumber; null and empty both count as none.
        /// </summary>
        public bool HasRemainingImages => !string.IsNullOrEmpty(RemainingImagesNumber);

        public string DiaryEntryTime
        {
            get => _diaryEntryTime;
            set => SetProperty(ref _diaryEntryTime, value);
        }

        public string DiaryText
        {
            get => _diaryText;
            set => SetProperty(ref _diaryText, value);
        }

        /// <summary>
        /// Images, TopImage and the two bottom slots are set independently; nothing here fills the
        /// slots from the list.
        /// </summary>
        public List<BabyDiaryMedia> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        public string RemainingImagesNumber
        {
            get => _remainingImagesNumber;
            set => SetProperty(ref _remainingImagesNumber, value);
        }

        public BabyDiaryMedia TopImage
        {
            get => _topImage;
            set => SetProperty(ref _topImage, value);
        }

        public BabyDiaryMedia BottomLeftImage
        {
            get => _bottomLeftImage;
            set => SetProperty(ref _bottomLeftImage, value);
        }

        public BabyDiaryMedia BottomRightImage
        {
            get => _bottomRightImage;
            set => SetProperty(ref _bottomRightImage, value);
        }

        public bool ShowBottomImages
        {
            get => _hideBottomImages;
            set => SetProperty(ref _hideBottomImages, value);
        }

        public bool ShowTopImage
        {
            get
            {
                return _showTopImage;
            }
            set
            {
                SetProperty(ref _showTopImage, value);
            }
        }
    }
}
