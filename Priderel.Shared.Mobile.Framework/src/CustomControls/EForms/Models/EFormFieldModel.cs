/*
 * Holds the state of one form field in a Prism bindable model: each setter goes through
 * SetProperty, which raises change notification only when the stored value actually differs. The
 * constructor fills every property with either an argument or a fixed default, and bound code can
 * change them individually afterwards. Value is the only property with a side effect, because any
 * assignment to it flags the field as modified. The constructor also assigns Value, so it must
 * clear IsModified afterwards to give a newly built field an unmodified starting state.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models
{
    public class EFormFieldModel : BindableBase
    {
        private FieldType _fieldType;
        private string _automationId;
        private double _requestedHeight;
        /// <summary>
        /// This is nullable, but the constructor always stores an int here (0 when no argument is
        /// given), so it becomes null only if a caller later assigns null; the same holds for
        /// _maxValue.
        /// </summary>
        private int? _baseLineValue;
        private int? _maxValue;
        private object _value;
        private IEnumerable<object> _picklist;
        private string _picklistDisplayField;
        private string _picklistValueField;
        private string _picklistGroupField;
        private bool _allowPickerEdit;
        private string _placeholderText;
        private string _promptText;
        private string _fieldName;
        private string _fieldDescription;
        private string _fieldGuidance;
        private string _fieldImage;
        private string _groupName;
        private string _groupId;
        private string _warningMessage;
        private bool _isModified;
        private bool _isValid;
        private bool _isRequired;
        private bool _isVisible;
        private bool _userMustConfirmChanges;
        private bool _hasCellSeparator;


        public FieldType FieldType { get => _fieldType; set => SetProperty(ref _fieldType, value); }
        public string AutomationId { get => _automationId; set => SetProperty(ref _automationId, value); }
        public double RequestedHeight { get => _requestedHeight; set => SetProperty(ref _requestedHeight, value); }
        public int? BaseLineValue { get => _baseLineValue; set => SetProperty(ref _baseLineValue, value); }
        public int? MaxValue { get => _maxValue; set => SetProperty(ref _maxValue, value); }
        /// <summary>
        /// IsModified is set to true on every assignment, even when SetProperty finds the value
        /// unchanged and raises no notification. For example, assigning 5 to a field already
        /// holding 5 still marks it modified.
        /// </summary>
        public object Value { get => _value; set { SetProperty(ref _value, value); IsModified = true;} }
        public IEnumerable<object> Picklist { get => _picklist; set => SetProperty(ref _picklist, value); }
        public string PicklistDisplayField { get => _picklistDisplayField; set => SetProperty(ref _picklistDisplayField, value); }
        public string PicklistValueField { get => _picklistValueField; set => SetProperty(ref _picklistValueField, value); }
        public string PicklistGroupField { get => _picklistGroupField; set => SetProperty(ref _picklistGroupField, value); }
        public bool AllowPickerEdit { get => _allowPickerEdit; set => SetProperty(ref _allowPickerEdit, value); }
        public string PlaceholderText { get => _placeholderText; set => SetProperty(ref _placeholderText, value); }
        public string PromptText { get => _promptText; set => SetProperty(ref _promptText, value); }
        public string FieldName { get => _fieldName; set => SetProperty(ref _fieldName, value); }
        public string FieldDescription { get => _fieldDescription; set => SetProperty(ref _fieldDescription, value); }
        public string GuidanceText { get => _fieldGuidance; set => SetProperty(ref _fieldGuidance, value); }
        public string FieldImage { get => _fieldImage; set => SetProperty(ref _fieldImage, value); }
        public string GroupName { get => _groupName; set => SetProperty(ref _groupName, value); }
        public string GroupId { get => _groupId; set => SetProperty(ref _groupId, value); }
        public string WarningMessage { get => _warningMessage; set => SetProperty(ref _warningMessage, value); }
        public bool IsModified { get => _isModified; set => SetProperty(ref _isModified, value); }
        public bool IsValid { get => _isValid; set => SetProperty(ref _isValid, value); }
        public bool IsRequired { get => _isRequired; set => SetProperty(ref _isRequired, value); }
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public bool UserMustConfirmChanges { get => _userMustConfirmChanges; set => SetProperty(ref _userMustConfirmChanges, value); }
        public bool HasCellSeparator { get => _hasCellSeparator; set => SetProperty(ref _hasCellSeparator, value); }

        /// <summary>
        /// The optional arguments cover only some properties. AllowPickerEdit, IsValid, IsVisible,
        /// RequestedHeight, the picklist member names, the group properties, PromptText and
        /// UserMustConfirmChanges always start from the fixed values below and must be set after
        /// construction to differ.
        /// </summary>
        public EFormFieldModel(FieldType fieldType, string fieldName, object value, string fieldDescription = null,  int baseValue = 0, int maxValue = 0, IEnumerable<object> pickList = null, string placeHolderText = null, string fieldImage = null, string warningMessage = null, bool isRequired = false, string guidanceText = "")
        {
            FieldName = fieldName;
            FieldDescription = fieldDescription;
            AutomationId = fieldName;
            // Assigning Value here sets IsModified to true as a side effect, and the later
            // IsModified = false undoes that. The reset must therefore stay after this assignment.
            Value = value;
            BaseLineValue = baseValue;
            MaxValue = maxValue;
            // A null pickList is replaced by an empty list, so Picklist is never null right after
            // construction and can be enumerated without a check.
            Picklist = pickList ?? new List<object>();
            // Only null gets the fallback text; an empty string passed in is kept as it is.
            PlaceholderText = placeHolderText ?? "Enter a value";
            FieldType = fieldType;
            FieldImage = fieldImage;
            WarningMessage = warningMessage;
            IsModified = false;
            IsRequired = isRequired;
            // guidanceText defaults to an empty string, whereas fieldDescription, fieldImage and
            // warningMessage default to null, so code reading these must handle both empty and
            // null.
            GuidanceText = guidanceText;
            AllowPickerEdit = false;
            IsValid = true;
            IsVisible = true;
            RequestedHeight = 67;
            // These are the default member names for a picklist entry's display text and stored
            // value, and the group member name starts empty.
            PicklistDisplayField = "DisplayValue";
            PicklistValueField = "StoreValue";
            PicklistGroupField = string.Empty;
            HasCellSeparator = false;
            GroupName = string.Empty;
            GroupId = string.Empty;
            PromptText = string.Empty;
            // Confirmation of changes is on by default; a caller turns it off by setting the
            // property to false after construction.
            UserMustConfirmChanges = true;
        }
    }
}
