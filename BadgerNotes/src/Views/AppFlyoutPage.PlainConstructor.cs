/*
 * Gives the flyout page a parameterless constructor that only builds its markup-defined content.
 */
using Microsoft.Maui.Controls;
using BadgerNotes.ViewModels;
using System.Diagnostics.CodeAnalysis;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Prism.Navigation;
using Prism.Events;
using Priderel.Shared.Mobile.Framework.Common.Mobile.Events;

namespace BadgerNotes.Views
{
    public partial class AppFlyoutPage : FlyoutPage
    {
        public AppFlyoutPage()
        {
            // Without this call the page's XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
