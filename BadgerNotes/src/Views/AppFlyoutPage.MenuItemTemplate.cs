/*
 * Builds the visual for one flyout menu item: a grid whose tap runs a navigation command taken
 * from the element named RootFlyout and passes the tapped item as the parameter. The grid holds a
 * label that shows the item's Text.
 */
#pragma warning disable CS1591

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using Microsoft.Maui.Graphics;
using BadgerNotes.Converters;
using BadgerNotes.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using BadgerNotes.Models.Enums;
using ITimer = Priderel.Shared.Mobile.Framework.Interfaces.Services.ITimer;

namespace BadgerNotes.Views
{
    public partial class AppFlyoutPage : global::Microsoft.Maui.Controls.FlyoutPage
    {
        /// <summary>
        /// Each call creates a new grid and label, so no controls are shared between items.
        /// </summary>
        private object LoadDataTemplate()
        {
            var itemGrid = new global::Microsoft.Maui.Controls.Grid { RowSpacing = 0d };

            var tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
            // The binding reads the command from RootFlyout's BindingContext rather than from the
            // item, so all items use the same command.
            tapGestureRecognizer.SetBinding(
                global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty,
                new global::Microsoft.Maui.Controls.Binding("BindingContext.NavigateToFlyoutRouteCommand", source: FindByName("RootFlyout")));
            // The "." path binds to the item itself, so the command receives the tapped menu item.
            tapGestureRecognizer.SetBinding(
                global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty,
                new global::Microsoft.Maui.Controls.Binding("."));
            itemGrid.GestureRecognizers.Add(tapGestureRecognizer);

            var itemLabel = new global::Microsoft.Maui.Controls.Label();
            itemLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Text"));
            // This lets taps on the label reach the grid's tap recognizer.
            itemLabel.InputTransparent = true;
            // The label's AutomationId is the item's AutomationId with a "Label_" prefix.
            itemLabel.SetBinding(
                global::Microsoft.Maui.Controls.Element.AutomationIdProperty,
                new global::Microsoft.Maui.Controls.Binding("AutomationId", stringFormat: "Label_{0:A}"));
            itemLabel.SetValue(global::Microsoft.Maui.Controls.AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
            itemLabel.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "BaseHeaderLabelStyle");
            // These local values override any matching setters in the dynamic style.
            itemLabel.FontSize = 18d;
            itemLabel.Margin = new global::Microsoft.Maui.Thickness(0.0d, 0.0d, 0.0d, 18d);
            itemLabel.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.None;
            itemGrid.Children.Add(itemLabel);

            return itemGrid;
        }
    }
}
