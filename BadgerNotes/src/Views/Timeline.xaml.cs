/*
 * A MAUI content view that shows timeline entries in a Syncfusion list and keeps the current entry
 * in view. When its binding context becomes a TimelineViewModel, it copies its own TimelineType
 * and entity ids into that view model and subscribes to the view model's recenter request and to
 * the list's Loaded event. Both lead to RecenterTimeline, which scrolls to the entry flagged as
 * current, or else to the last entry. After the view has been unloaded once, each later Loaded
 * moves the list away and back to refresh its scroll position. Destroy removes the handlers and
 * drops the view model.
 */
using System.Linq;
using BadgerNotes.Models.Timeline;
using BadgerNotes.ViewModels;
using ServiceModels = Priderel.PatientPortal.ServiceModels;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;

namespace BadgerNotes.Views
{
    public partial class Timeline : ContentView, Prism.Navigation.IDestructible
    {
        /// <summary>
        /// Together with the next flag, this keeps each handler from being attached more than once,
        /// since OnBindingContextChanged can run many times.
        /// </summary>
        private bool _timelineListViewLoadedEventSet;
        private bool _isTimelineRecenterRequestedEventSet;
        /// <summary>
        /// Set on the first Unloaded and never cleared, so every later Loaded runs the scroll
        /// refresh.
        /// </summary>
        private bool _refreshScrollPosition;
        private TimelineViewModel? _viewModel;

        public static readonly BindableProperty TimelineTypeProperty =
            BindableProperty
                .Create(
                    nameof(TimelineType),
                    typeof(ServiceModels.Timeline.TimelineType),
                    typeof(Timeline),
                    ServiceModels.Timeline.TimelineType.PregPlanner);

        public ServiceModels.Timeline.TimelineType TimelineType
        {
            get => (ServiceModels.Timeline.TimelineType)GetValue(TimelineTypeProperty);
            set => SetValue(TimelineTypeProperty, value);
        }

        /// <summary>
        /// This and BabyEntityId reach the view model only in OnBindingContextChanged, so they must
        /// be set before the binding context is assigned.
        /// </summary>
        public Guid PregnancyEntityId { get; set; }

        public Guid BabyEntityId { get; set; }

        public Timeline()
        {
            InitializeComponent();
            Loaded += Timeline_Loaded;
            Unloaded += Timeline_Unloaded;
        }

        private void Timeline_Loaded(object? sender, EventArgs e)
        {
            if (_refreshScrollPosition)
            {
                var scrollView = SfListViewHelper.GetScrollView(TimelineListView);
                if (scrollView != null)
                {
                    var currentPosition = scrollView.ScrollY;
                    // The saved offset is taken now, and the jump away and back is queued on the
                    // dispatcher.
                    Dispatcher.DispatchAsync(() =>
                    {
                        // With a frame height of 600: at ScrollY 400 (under 600) the target is the
                        // content bottom; at 1500 (900 past one frame, more than 600) it is 0; at
                        // 1000 (400 past) it is the bottom.
                        var position = (currentPosition < scrollView.Frame.Height)
                            ? scrollView.ContentSize.Height
                            : (currentPosition - scrollView.Frame.Height > scrollView.Frame.Height) ? 0 //go all the way up
                            : scrollView.ContentSize.Height;

                        TimelineListView.ScrollTo(position, disableAnimation: true);
                        // The list returns to the saved offset without animation, so the visible
                        // position ends where it was.
                        TimelineListView.ScrollTo(currentPosition, disableAnimation: true);
                    });
                }
            }
        }

        private void Timeline_Unloaded(object? sender, EventArgs e)
        {
            _refreshScrollPosition = true;
        }

        public void Destroy()
        {
            Loaded -= Timeline_Loaded;
            Unloaded -= Timeline_Unloaded;

            if (_viewModel != null)
            {
                _viewModel.IsTimelineRecenterRequested -= RecenterTimeline;
                _viewModel = null;
            }

            if (TimelineListView != null)
            {
                TimelineListView.Loaded -= TimelineListView_Loaded;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context type yields null, so nothing is copied and RecenterTimeline does
            // nothing.
            _viewModel = BindingContext as TimelineViewModel;
            if (_viewModel != null)
            {
                _viewModel.TimelineType = TimelineType;
                _viewModel.BabyEntityId = BabyEntityId;
                _viewModel.PregnancyEntityId = PregnancyEntityId;
                // The flag is set only once, so a later view model assigned as context is not
                // subscribed here.
                if (!_isTimelineRecenterRequestedEventSet)
                {
                    _viewModel.IsTimelineRecenterRequested += RecenterTimeline;
                    _isTimelineRecenterRequestedEventSet = true;
                }
            }

            if (TimelineListView != null)
            {
                if (!_timelineListViewLoadedEventSet)
                {
                    TimelineListView.Loaded += TimelineListView_Loaded;
                    _timelineListViewLoadedEventSet = true;
                }
            }
        }

        private void TimelineListView_Loaded(object? sender, ListViewLoadedEventArgs e)
        {
            // Passing DisableAnimation false makes the first recenter after loading animate.
            RecenterTimeline(this, new TimelineRecenterRequestedEventArgs { DisableAnimation = false });
        }

        private void RecenterTimeline(object? sender, EventArgs e)
        {
            // A null or empty entry list leaves the scroll position untouched.
            if (_viewModel?.TimelineModel?.Entries != null && _viewModel.TimelineModel.Entries.Any())
            {
                var currentEntry = _viewModel.TimelineModel.Entries.FirstOrDefault(entry => entry.IsCurrentEntry);
                // Only a TimelineRecenterRequestedEventArgs with DisableAnimation true takes the
                // unanimated branch. Other event args, or a DisableAnimation of false, animate.
                if (e is not TimelineRecenterRequestedEventArgs timelineRecenterRequestedEventArgs ||
                    timelineRecenterRequestedEventArgs.DisableAnimation == false)
                {
                    if (currentEntry != null)
                    {
                        TimelineListView.ScrollTo(currentEntry, ScrollToPosition.Center, disableAnimation: false);
                    }
                    else //assume the user is seeing the future, push them all the way down
                    {
                        TimelineListView.ScrollTo(_viewModel.TimelineModel.Entries.Last(), ScrollToPosition.End, disableAnimation: false);
                    }
                }
                else
                {
                    if (currentEntry != null)
                    {
                        TimelineListView.ScrollTo(currentEntry, ScrollToPosition.Center, disableAnimation: true);
                    }
                    else //assume the user is seeing the future, push them all the way down
                    {
                        TimelineListView.ScrollTo(_viewModel.TimelineModel.Entries.Last(), ScrollToPosition.End, disableAnimation: true);
                    }
                }
            }
        }
    }
}
