/*
 * Bindable list item for a care record, filled from an EntityRole or left empty by the
 * parameterless constructor. Only IsSelected, IsOpen and IsHidden raise change notifications; the
 * other properties are plain.
 */
using Priderel.PatientPortal.ServiceModels.Membership;
using Prism.Mvvm;
using System;

namespace BadgerNotes.Models.CareRecord
{
    public class CareRecordModel : BindableBase
    {
        private bool _isSelected;
        private bool _isOpen;
        private bool _isHidden;

        public CareRecordModel()
        {
        }

        public CareRecordModel(EntityRole entityRole)
        {
            Id = entityRole.EntityId;
            HeaderText = entityRole.EntityDescriptor;
            SubHeaderText = entityRole.EntityName;
            // Any role that is not a baby diary role is treated as maternity notes.
            RecordType = entityRole.IsBabyDiaryRole ? CareRecordType.BabyDiary : CareRecordType.MaternityNotes;
            IsOpen = entityRole.IsOpen;
            IsHidden = entityRole.IsHidden;
        }

        public Guid Id { get; set; }
        public string SubHeaderText { get; set; }
        public string HeaderText { get; set; }
        public CareRecordType RecordType { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }
        public bool IsHidden
        {
            get => _isHidden;
            set => SetProperty(ref _isHidden, value);
        }
        /// <summary>
        /// Derived from Id on each read, so it follows later changes to Id.
        /// </summary>
        public string AutomationId => Id.ToString();
    }
}
