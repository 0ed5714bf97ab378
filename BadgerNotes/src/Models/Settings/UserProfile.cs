/*
 * Bindable label and value pair with edit, info box and validation state; Value and ErrorText
 * notify through Prism's SetProperty, and the other properties are plain.
 */
using Prism.Mvvm;

namespace BadgerNotes.Models.Settings
{
    public class UserProfile : BindableBase
    {
        string _value;
        /// <summary>
        /// Starts empty so IsInvalid begins false; setting it to null makes IsInvalid true, because
        /// null is not equal to string.Empty.
        /// </summary>
        string _errorText = string.Empty;
        public UserProfile(string label, string value, bool isEditable, bool showInfoBox = false)
        {
            Label = label;
            Value = value;
            IsEditable = isEditable;
            ShowInfoBox = showInfoBox;
        }

        public string Label { get; set; }
        public string Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);
            }
        }

        public string ErrorText 
        { 
            get => _errorText; 
            set 
            { 
                // IsInvalid is computed from ErrorText, so it is raised only when SetProperty
                // reports a real change.
                if(SetProperty(ref _errorText, value))
                    RaisePropertyChanged(nameof(IsInvalid));
            } 
        }
        public bool IsEditable { get; set; }
        public bool IsInvalid => ErrorText != string.Empty;
        public bool ShowInfoBox { get; set; }
        /// <summary>
        /// Reuses Label as the automation id, so the two always match.
        /// </summary>
        public string AutomationID => Label;

    }
}
