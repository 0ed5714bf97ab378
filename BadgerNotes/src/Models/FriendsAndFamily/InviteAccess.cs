/*
 * Bindable per-record access settings for an invite. The reports and diary flags raise change
 * notifications when toggled, while the title, entity id, toggle-enabled flag and numeric
 * AutomationId are plain properties.
 */
using Prism.Mvvm;
using System;

namespace BadgerNotes.Models.FriendsAndFamily
{
    public class InviteAccess : BindableBase
    {
        private bool _hasReportAccess;
        private bool _hasDiaryAccess;

        public string Title { get; set; }
        public Guid EntityId { get; set; }

        public bool HasReportsAccess
        {
            get => _hasReportAccess;
            set => SetProperty(ref _hasReportAccess, value);
        }

        public bool HasDiaryAccess
        {
            get => _hasDiaryAccess;
            set => SetProperty(ref _hasDiaryAccess, value);
        }

        public bool IsReportsToggleEnabled { get; set; }

        public int AutomationId { get; set; }
    }
}
