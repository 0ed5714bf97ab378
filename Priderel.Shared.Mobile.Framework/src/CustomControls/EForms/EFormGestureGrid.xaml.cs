/*
 * Responds to a tap anywhere on the grid by finding the first editable control among its children
 * and activating it: text-like entries get focus, while picker, text, date and toggle controls
 * open their editor or flip their value. The handler walks the grid's logical children in order. A
 * StackLayout child is searched one level down for the first matching control. A matching control
 * placed directly in the grid ends the search at once.
 */
using Priderel.Shared.Mobile.Framework.CustomControls.EForms;
using System;
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    public partial class EFormGestureGrid : Grid
    {
        public EFormGestureGrid()
        {
            // Builds the grid's children from the XAML markup; the tap handler can only find
            // controls after this has run.
            InitializeComponent();
        }


        /// <summary>
        /// Tap handler that maps each recognised control type to its action: BorderlessEntry and
        /// MinMaxIntEntry call Focus, MultiEditPickerEntry calls ShowPicker, TextEntry calls
        /// ShowTextEditor, BaselineDatePicker calls ShowDatePicker and ToggleSwitch calls
        /// ToggleSwitchValue.
        /// </summary>
        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // LogicalChildren are visited in declaration order, so the first matching control
            // wins; for example, an entry declared before a toggle receives focus and the toggle
            // is left unchanged.
            foreach (Microsoft.Maui.Controls.Element c in this.LogicalChildren)
            {
                // The comparison is on the exact runtime type, so a class derived from StackLayout
                // is not searched, and the same holds for every control check below.
                if (c.GetType() == typeof(StackLayout))
                {
                    StackLayout stackChild = c as StackLayout;
                    // A null stack or a null Children collection skips the inner search, and the
                    // outer loop moves on.
                    if (stackChild?.Children != null)
                        foreach (View gChild in stackChild.Children)
                        {
                            {
                                // The break in each of these inner branches leaves only the inner
                                // loop, so after acting on one control the outer loop continues; a
                                // later StackLayout or direct control can then be activated by the
                                // same tap.
                                if (gChild.GetType() == typeof(BorderlessEntry))
                                {
                                    BorderlessEntry control = gChild as BorderlessEntry;
                                    if (gChild is BorderlessEntry)
                                    {
                                        control.Focus();
                                    }
                                    break;
                                }
                                if (gChild.GetType() == typeof(MinMaxIntEntry))
                                {
                                    MinMaxIntEntry control = gChild as MinMaxIntEntry;
                                    if (gChild is MinMaxIntEntry)
                                    {
                                        control.Focus();
                                    }
                                    break;
                                }
                                // Pickers, text editors and date pickers are opened through their
                                // own methods instead of being focused.
                                if (gChild.GetType() == typeof(MultiEditPickerEntry))
                                {
                                    MultiEditPickerEntry control = gChild as MultiEditPickerEntry;
                                    if (gChild is MultiEditPickerEntry)
                                    {
                                        control.ShowPicker();
                                    }
                                    break;
                                }
                                if (gChild.GetType() == typeof(TextEntry))
                                {
                                    TextEntry control = gChild as TextEntry;
                                    if (gChild is TextEntry)
                                    {
                                        control.ShowTextEditor();
                                    }
                                    break;
                                }
                                if (gChild.GetType() == typeof(BaselineDatePicker))
                                {
                                    BaselineDatePicker control = gChild as BaselineDatePicker;
                                    if (gChild is BaselineDatePicker)
                                    {
                                        control.ShowDatePicker();
                                    }
                                    break;
                                }
                                if (gChild.GetType() == typeof(ToggleSwitch))
                                {
                                    ToggleSwitch control = gChild as ToggleSwitch;
                                    if (gChild is ToggleSwitch)
                                    {
                                        control.ToggleSwitchValue();
                                    }
                                    break;
                                }
                            }
                        }
                }
                // From here on the child is checked as a control placed directly in the grid; a
                // match acts on it and the break stops the whole outer loop.
                if (c.GetType() == typeof(BorderlessEntry))
                {
                    BorderlessEntry control = c as BorderlessEntry;
                    if (c is BorderlessEntry)
                    {
                        control.Focus();
                    }
                    break;
                }
                if (c.GetType() == typeof(MultiEditPickerEntry))
                {
                    MultiEditPickerEntry control = c as MultiEditPickerEntry;
                    if (c is MultiEditPickerEntry)
                    {
                        control.ShowPicker();
                    }
                    break;
                }
                if (c.GetType() == typeof(TextEntry))
                {
                    TextEntry control = c as TextEntry;
                    if (c is TextEntry)
                    {
                        control.ShowTextEditor();
                    }
                    break;
                }
                if (c.GetType() == typeof(BaselineDatePicker))
                {
                    BaselineDatePicker control = c as BaselineDatePicker;
                    if (c is BaselineDatePicker)
                    {
                        control.ShowDatePicker();
                    }
                    break;
                }
                if (c.GetType() == typeof(MinMaxIntEntry))
                {
                    MinMaxIntEntry control = c as MinMaxIntEntry;
                    if (c is MinMaxIntEntry)
                    {
                        control.Focus();
                    }
                    break;
                }
                // A child that matches none of these types is ignored, and the next logical child
                // is examined.
                if (c.GetType() == typeof(ToggleSwitch))
                {
                    ToggleSwitch control = c as ToggleSwitch;
                    if (c is ToggleSwitch)
                    {
                        control.ToggleSwitchValue();
                    }
                    break;
                }
            }
        }
    }
}
