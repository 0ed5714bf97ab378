/*
 * Bindable model for one picker entry that can be selected and edited, with each setter raising
 * change notification through Prism's SetProperty only on a real change. The class declares no
 * constructor, so a new item starts unselected and not editable, with AutomationId 0 and all
 * strings null.
 */
using Prism.Mvvm;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models
{
    public class EditablePickerItemModel : BindableBase
    {
        bool _isSelected;
        int _automationId;
        string _itemId;
        string _itemValue;
	    bool _isEditable;
        string _editValue;
        string _groupName;

	    public bool IsSelected { get => _isSelected; set => SetProperty(ref  _isSelected, value); }
		public int AutomationId { get => _automationId; set => SetProperty(ref _automationId, value); }
        public string ItemId { get => _itemId; set => SetProperty(ref _itemId, value); }
        public string ItemValue { get => _itemValue; set => SetProperty(ref _itemValue, value); }
		public bool IsEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }
		public string EditValue { get => _editValue; set => SetProperty(ref _editValue, value); }
		public string GroupName { get => _groupName; set => SetProperty(ref _groupName, value); }
    }
}
