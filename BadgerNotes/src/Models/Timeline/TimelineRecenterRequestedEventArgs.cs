/*
 * Carries one flag for a recenter request: whether to skip animating it.
 */
using System;

namespace BadgerNotes.Models.Timeline
{
    public class TimelineRecenterRequestedEventArgs : EventArgs
    {
        public bool DisableAnimation { get; set; }
    }
}
