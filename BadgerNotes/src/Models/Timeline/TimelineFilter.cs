/*
 * Bindable filter option with a label, the item type it selects and whether it is selected, each
 * notifying on change.
 */
using BadgerNotes.Enums;
using Prism.Mvvm;

namespace BadgerNotes.Models.Timeline
{
    public class TimelineFilter : BindableBase
    {
        string _label;
        TimelineEntryItemType _timelineEntryItemType;
        bool _isSelected;

        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value);
        }

        public TimelineEntryItemType TimelineEntryItemType
        {
            get => _timelineEntryItemType;
            set => SetProperty(ref _timelineEntryItemType, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Reads the label field directly, so it always equals Label.
        /// </summary>
        public string AutomationId => _label;
    }
}
