/*
 * Turns a server timeline into display models and supports refreshing them. Convert builds one
 * display entry per timeline entry and fills its item list in a fixed order: a diary or image
 * item, then appointments, baby diary posts, events that happened and predicted events. Each
 * display entry keeps a JSON snapshot of its source, and FindUpdatedEntries compares two converted
 * timelines position by position using those snapshots. The key helpers map event keys to item
 * types and item types to icon names, and both Convert and GetImageResourceNameFromKey use them.
 */
using BadgerNotes.Enums;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BadgerNotes.Helpers
{
    public static class TimelineHelper
    {
        /// <summary>
        /// Entries are paired by index, so both models must list the same entries in the same
        /// order. newModel needs at least as many entries as currentModel, and extra trailing
        /// entries in newModel are never returned. The result holds the new versions of entries
        /// whose snapshot text differs.
        /// </summary>
        public static List<TimelineEntryDisplayModel> FindUpdatedEntries(TimelineDisplayModel currentModel, TimelineDisplayModel newModel)
        {
            List<TimelineEntryDisplayModel> updatedEntries = new List<TimelineEntryDisplayModel>();

            for (int i = 0; i < currentModel.Entries.Count; i++)
            {
                // SerializedData is the JSON that Convert wrote for the whole source entry, so a
                // change to any serialized field marks the entry as updated. String != compares
                // text, not references.
                if (currentModel.Entries[i].SerializedData != newModel.Entries[i].SerializedData)
                {
                    updatedEntries.Add(newModel.Entries[i]);
                }
            }

            return updatedEntries;
        }

        /// <summary>
        /// A null model gives null. isBabyDiaryEntity changes how the current entry is found and is
        /// also copied onto each display entry.
        /// </summary>
        public static TimelineDisplayModel Convert(TimelineModel model, bool isBabyDiaryEntity)
        {
            if (model == null)
                return null;

            TimelineDisplayModel displayModel = new TimelineDisplayModel();

            foreach (var entry in model.TimelineEntries)
            {
                // The match ignores case, so "BirthWeek" and "birthweek" both mark the birth week;
                // a null status is not the birth week.
                bool isBirthWeek = entry.EntryStatus != null && entry.EntryStatus.ToLower().Equals("birthweek");
                // For baby diaries, the entry with no descriptor is the current one. Otherwise now
                // must fall strictly between start and end, so an entry spanning day 0 to day 7 is
                // current at day 3 but not at exactly day 0 or day 7.
                bool isCurrentEntry = isBabyDiaryEntity ? entry.EntryDescriptor == null : entry.StartDateUtc < DateTime.UtcNow && DateTime.UtcNow < entry.EndDateUtc;

                // SerializedData holds the snapshot that FindUpdatedEntries compares. Every item
                // below rebuilds TimelineDate from the same start and end.
                TimelineEntryDisplayModel tempDisplayModel = new TimelineEntryDisplayModel
                {
                    EntryDescriptor = entry.EntryDescriptor,
                    EntryNumberKey = entry.EntryNumberKey,
                    EntryNumberDisplay = entry.EntryNumberDisplay,
                    IsBabyDiaryEntity = isBabyDiaryEntity,
                    IsBirthWeek = isBirthWeek,
                    IsCurrentEntry = isCurrentEntry,
                    SerializedData = JsonConvert.SerializeObject(entry),
                    TimelineDate = new TimelineDate(entry.StartDateUtc, entry.EndDateUtc)
                };

                // A diary entry takes precedence: an entry with both a diary and an image gets one
                // DiaryEntry item that loads the image. ImageNoDiary appears only when there is an
                // image but no diary.
                if (entry.DiaryEntryLastUpdatedOnUTC != null)
                {
                    tempDisplayModel.Items.Add(new TimelineEntryItemDisplayModel
                    {
                        Type = TimelineEntryItemType.DiaryEntry,
                        IsBirthWeek = isBirthWeek,
                        EntryNumberKey = entry.EntryNumberKey,
                        EntryNumberDisplay = entry.EntryNumberDisplay,
                        EntryDescriptor = entry.EntryDescriptor,
                        Caption = AppResources.DiaryEntry,
                        IsLoadingImage = entry.ImageSavedOnUTC != null,
                        ImageSavedOnUtc = entry.ImageSavedOnUTC,
                        DiaryEntryLastUpdatedOnUtc = entry.DiaryEntryLastUpdatedOnUTC,
                        IsBooked = true,
                        TimelineDate = new TimelineDate(entry.StartDateUtc, entry.EndDateUtc)
                    });
                }
                else if (entry.ImageSavedOnUTC != null)
                {
                    // This branch runs only when ImageSavedOnUTC has a value, so the cast to
                    // DateTime succeeds.
                    tempDisplayModel.Items.Add(new TimelineEntryItemDisplayModel
                    {
                        Type = TimelineEntryItemType.ImageNoDiary,
                        IsBirthWeek = isBirthWeek,
                        EntryNumberKey = entry.EntryNumberKey,
                        EntryNumberDisplay = entry.EntryNumberDisplay,
                        EntryDescriptor = entry.EntryDescriptor,
                        IsLoadingImage = true,
                        ImageSavedOnUtc = (DateTime)entry.ImageSavedOnUTC,
                        TimelineDate = new TimelineDate(entry.StartDateUtc, entry.EndDateUtc)
                    });
                }

                // Every appointment summary becomes an item, including cancelled ones, which stay
                // visible with the cancelled flag set.
                foreach (AppointmentBaseModel appointment in entry.AppointmentSummaries)
                {
                    // Cancelled status alone decides this, whatever the appointment's date, and
                    // AppointmentCaption uses the same test for its text.
                    bool isPastCancelled = appointment.StatusEnum == AppointmentStatus.Cancelled;
                    var timelineentryDisplayModel = new TimelineEntryItemDisplayModel
                    {
                        Type = TimelineEntryItemType.Appointment,
                        IsBirthWeek = isBirthWeek,
                        EntryNumberKey = entry.EntryNumberKey,
                        EntryNumberDisplay = entry.EntryNumberDisplay,
                        EntryDescriptor = entry.EntryDescriptor,
                        Caption = AppointmentCaption(appointment),
                        IsBooked = true,
                        AppointmentId = appointment.NoteSessionID,
                        IsCancelled = isPastCancelled,
                        NeedsRecording = appointment.ShowBloodPressureAndUrinalysisRecordingNeeded,
                        TimelineDate = new TimelineDate(entry.StartDateUtc, entry.EndDateUtc)
                    };

                    tempDisplayModel.Items.Add(timelineentryDisplayModel);
                }

                if (entry.BabyDiaryEntries != null)
                {
                    // Each baby diary post becomes its own item, and SetupTimelineDisplayImages
                    // lays out that item's images.
                    foreach (var babyEntry in entry.BabyDiaryEntries)
                    {
                        TimelineEntryItemDisplayModel timelineentryDisplayModel = new TimelineEntryItemDisplayModel
                        {
                            Type = TimelineEntryItemType.BabyDiary,
                            EntryNumberKey = entry.EntryNumberKey,
                            EntryNumberDisplay = entry.EntryNumberDisplay,
                            EntryDescriptor = entry.EntryDescriptor,
                            DiaryEntryTime = babyEntry.TimeLocalReadable,
                            DiaryText = babyEntry.Text,
                            Images = MapImageAndVideoMetadataToBabyDiaryMedia(babyEntry),
                        };

                        // Images must already be set, because the layout is chosen from the Images
                        // count.
                        timelineentryDisplayModel = SetupTimelineDisplayImages(timelineentryDisplayModel);

                        tempDisplayModel.Items.Add(timelineentryDisplayModel);
                    }
                }

                // The events that happened are booked, the predicted ones are not; each keeps its key and
                // event metadata. Appointment keys are skipped because appointments were already added
                // from AppointmentSummaries above.
                var eventKeys = entry.ActualEventKeys.Where(key => key != "appointment").Select(key => (key, isBooked: true))
                    .Concat(entry.PredictedEventKeys.Select(key => (key, isBooked: false)));
                foreach (var (key, isBooked) in eventKeys)
                {
                    // The key is looked up by exact, case-sensitive match. With no match,
                    // FirstOrDefault gives a default pair whose Value is null, so Caption and the
                    // metadata stay null.
                    var eventMetadata = model.TimelineEventTypes.FirstOrDefault(t => t.Key == key).Value;
                    // Unknown keys still produce an item, which GetTimelineEntryItemTypeFromKey
                    // types as Other.
                    tempDisplayModel.Items.Add(
                        new TimelineEntryItemDisplayModel
                        {
                            Type = GetTimelineEntryItemTypeFromKey(key),
                            IsBirthWeek = isBirthWeek,
                            EntryNumberKey = entry.EntryNumberKey,
                            EntryNumberDisplay = entry.EntryNumberDisplay,
                            EntryDescriptor = entry.EntryDescriptor,
                            Caption = eventMetadata?.Caption,
                            IsBooked = isBooked,
                            LikelyEventKey = key,
                            TimelineDate = new TimelineDate(entry.StartDateUtc, entry.EndDateUtc),
                            TimelineEventMetadata = eventMetadata
                        });
                }

                // Display entries are added in source order, which FindUpdatedEntries relies on
                // when it pairs entries by index.
                displayModel.Entries.Add(tempDisplayModel);
            }

            // The event type list is passed through unchanged to the display model.
            displayModel.TimelineEventTypes = model.TimelineEventTypes;

            return displayModel;
        }

        /// <summary>
        /// An appointment's caption, on the timeline and the pre-booking card: a cancelled one reads
        /// cancelled, whatever its date.
        /// </summary>
        public static string AppointmentCaption(AppointmentBaseModel appointment)
        {
            return appointment.StatusEnum == AppointmentStatus.Cancelled
                ? $"{AppResources.CancelledLabelUpperCase}: {AppResources.Appointment} {appointment.DateReadable}"
                : AppResources.Appointment + " " + appointment.DateReadable;
        }

        /// <summary>
        /// Several types share an icon: Appointment and HealthCentreVisit both give "healthcentre",
        /// BloodTests and EndocrineTests give "bloodtest", and DiaryEntry and RecommendedReading
        /// give "reading". Types with no case, such as Other, ImageNoDiary and BabyDiary, give
        /// "other". BabyCheck is the only name with a capital letter.
        /// </summary>
        public static string ConvertTypeToImageName(TimelineEntryItemType type)
        {
            switch (type)
            {
                case TimelineEntryItemType.DiaryEntry:
                    return "reading";
                case TimelineEntryItemType.Appointment:
                    return "healthcentre";
                case TimelineEntryItemType.Ultrasound:
                    return "ultrasound";
                case TimelineEntryItemType.BloodTests:
                    return "bloodtest";
                case TimelineEntryItemType.HomeVisit:
                    return "homevisit";
                case TimelineEntryItemType.HealthCentreVisit:
                    return "healthcentre";
                case TimelineEntryItemType.BloodPressureMonitoring:
                    return "heartbeat";
                case TimelineEntryItemType.PulseOximetryMonitoring:
                    return "pulseoximetry";
                case TimelineEntryItemType.MaternityUnitAssessment:
                    return "maternityunit";
                case TimelineEntryItemType.ParentEducation:
                    return "university";
                case TimelineEntryItemType.RelaxationSessions:
                    return "sparegular";
                case TimelineEntryItemType.DiabetesTests:
                    return "diabetictest";
                case TimelineEntryItemType.DiabetesReview:
                    return "diabeticreview";
                case TimelineEntryItemType.Screening:
                    return "immunisation";
                case TimelineEntryItemType.FeedingAssessment:
                    return "feedingcheck";
                case TimelineEntryItemType.HearingTest:
                    return "hearingtest";
                case TimelineEntryItemType.EndocrineTests:
                    return "bloodtest";
                case TimelineEntryItemType.RecommendedReading:
                    return "reading";
                case TimelineEntryItemType.BabyCheck:
                    return "babyCheck";
                default:
                    return "other";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Ultrasound" maps to Other. Antenatal and
        /// postnatal variants share a type, and "screening", "antidinjection" and "immunisation"
        /// all map to Screening.
        /// </summary>
        public static TimelineEntryItemType GetTimelineEntryItemTypeFromKey(string key)
        {
            switch (key)
            {
                case "recommendedreading":
                    return TimelineEntryItemType.RecommendedReading;
                case "ultrasound":
                    return TimelineEntryItemType.Ultrasound;
                case "homevisit":
                case "antenatalassessmenthome":
                case "postnatalassessmenthome":
                    return TimelineEntryItemType.HomeVisit;
                case "bloodtests":
                    return TimelineEntryItemType.BloodTests;
                case "antenatalassessmentclinic":
                case "postnatalassessmentclinic":
                    return TimelineEntryItemType.HealthCentreVisit;
                case "homebphypertensive":
                    return TimelineEntryItemType.BloodPressureMonitoring;
                case "homepulseoximetry":
                    return TimelineEntryItemType.PulseOximetryMonitoring;
                case "unitassessment":
                    return TimelineEntryItemType.MaternityUnitAssessment;
                case "appointment":
                    return TimelineEntryItemType.Appointment;
                case "endocrine":
                    return TimelineEntryItemType.EndocrineTests;
                case "antenatalparenteducation":
                case "postnatalparenteducation":
                    return TimelineEntryItemType.ParentEducation;
                case "antenatalrelaxationsessions":
                case "postnatalrelaxationsessions":
                    return TimelineEntryItemType.RelaxationSessions;
                case "diabetestests":
                    return TimelineEntryItemType.DiabetesTests;
                case "diabetesreview":
                    return TimelineEntryItemType.DiabetesReview;
                case "screening":
                case "antidinjection":
                case "immunisation":
                    return TimelineEntryItemType.Screening;
                case "hearingtest":
                    return TimelineEntryItemType.HearingTest;
                case "feedingassessment":
                    return TimelineEntryItemType.FeedingAssessment;
                case "babycheck":
                    return TimelineEntryItemType.BabyCheck;
                default:
                    return TimelineEntryItemType.Other;
            }
        }

        /// <summary>
        /// Goes from key to type to image name. For example, key "homevisit" with suffix
        /// "_selected" gives "iconhomevisit_selected.png", and an unknown key gives
        /// "iconother_selected.png".
        /// </summary>
        public static string GetImageResourceNameFromKey(string key, string suffix)
        {
            string imageName = ConvertTypeToImageName(GetTimelineEntryItemTypeFromKey(key));
            return $"icon{imageName}{suffix}.png";
        }

        /// <summary>
        /// Lays out up to three thumbnails, then changes and returns the same item. One image goes
        /// on top, two sit side by side at the bottom, and three or more fill the top and both
        /// bottom slots. With no images nothing is set, so the Show flags keep their defaults.
        /// </summary>
        private static TimelineEntryItemDisplayModel SetupTimelineDisplayImages(TimelineEntryItemDisplayModel entryItem)
        {
            if (entryItem.Images.Count == 1)
            {
                entryItem.TopImage = entryItem.Images[0];
                entryItem.ShowBottomImages = false;
                entryItem.ShowTopImage = true;
            }
            else if (entryItem.Images.Count == 2)
            {
                entryItem.BottomLeftImage = entryItem.Images[0];
                entryItem.BottomRightImage = entryItem.Images[1];
                entryItem.ShowBottomImages = true;
                entryItem.ShowTopImage = false;
            }
            else if (entryItem.Images.Count >= 3)
            {
                entryItem.TopImage = entryItem.Images[0];
                entryItem.BottomLeftImage = entryItem.Images[1];
                entryItem.BottomRightImage = entryItem.Images[2];
                entryItem.ShowBottomImages = true;
                entryItem.ShowTopImage = true;

                // Shows how many images are hidden: 5 images give "+2". With exactly 3 images,
                // RemainingImagesNumber is left unset.
                if (entryItem.Images.Count - 3 != 0)
                {
                    entryItem.RemainingImagesNumber = $"+{entryItem.Images.Count - 3}";
                }
            }

            return entryItem;
        }

        /// <summary>
        /// All images come before all videos, whatever their order in the entry. Images are
        /// identified by image id, and videos by thumbnail id plus video id along with the entry's
        /// UTC time. Each gets fixed alt text.
        /// </summary>
        private static List<BabyDiaryMedia> MapImageAndVideoMetadataToBabyDiaryMedia(BabyDiaryEntry babyDiaryEntry)
        {
            var imageList = new List<BabyDiaryMedia>();
            var videoList = new List<BabyDiaryMedia>();

            babyDiaryEntry.Images.ForEach(img =>
            {
                imageList.Add(new BabyDiaryMedia(BabyDiaryMediaType.Image, img.ImageId, "Image of baby"));
            });

            babyDiaryEntry.Videos.ForEach(video =>
            {
                videoList.Add(new BabyDiaryMedia(BabyDiaryMediaType.Video, video.ThumbnailImageId, video.VideoId,
                    babyDiaryEntry.DateTimeUTC, "Video of baby"));
            });

            // The spread copies the joined sequence into a new list.
            return [.. imageList.Concat(videoList)];
        }
    }
}
