using System;
using Microsoft.Maui.Controls;
using Prism.Mvvm;

namespace Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView
{
    /// <summary>
    /// The title bar of a page inside the flyout: its leading button opens the flyout menu.
    /// </summary>
    public class FlyoutTitleView : TitleView
    {
        public FlyoutTitleView()
        {
            var menuButton = new Button { AutomationId = "FlyoutMenuButton", BackgroundColor = Colors.Transparent, Command = new Command(OpenFlyout) };
            menuButton.SetDynamicResource(Button.TextProperty, "Bars");
            menuButton.SetDynamicResource(Button.FontFamilyProperty, "FontAwesomeProRegular");
            LeadingView = menuButton;
        }

        private void OpenFlyout()
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is FlyoutPage flyoutPage)
                {
                    flyoutPage.IsPresented = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// One entry of the flyout menu; Route is where choosing it navigates.
    /// </summary>
    public class FlyoutNavigationItem : BindableBase
    {
        private bool _isVisible = true;

        public string Text { get; set; }
        public string FontIcon { get; set; }
        public string AutomationId { get; set; }
        public string Route { get; set; }
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
    }

    public interface IFlyoutService
    {
        /// <summary>
        /// Raised with the type that asked and the care record to select.
        /// </summary>
        event Action<Type, string> RefreshRequested;

        void RefreshFlyout(Type requestedBy, string selectedEntityId);
    }

    /// <summary>
    /// Passes a page's request to rebuild the flyout menu to the flyout's view model.
    /// </summary>
    public class FlyoutService : IFlyoutService
    {
        public event Action<Type, string> RefreshRequested;

        public void RefreshFlyout(Type requestedBy, string selectedEntityId) => RefreshRequested?.Invoke(requestedBy, selectedEntityId);
    }
}
