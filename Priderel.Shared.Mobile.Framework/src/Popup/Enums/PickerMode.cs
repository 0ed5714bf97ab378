/*
 * Tells ShowPickerPopup whether the user picks several items or one.
 */
namespace Priderel.Shared.Mobile.Framework.Popup.Enums
{
    public enum PickerMode
    {
        MultiSelect,
        SingleSelect
    }
}
