/*
 * Page whose activation phrase entry gets focus through a helper each time the page appears, and
 * loses its behaviors when the page is destroyed.
 */
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Navigation;
using Xamarin.Forms;
namespace BadgerNotes.Views
{
    public partial class CarePlanAddPage : ContentPage, IDestructible
    {
        public CarePlanAddPage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            // Prism calls Destroy through IDestructible, so the behaviors are removed when the
            // page is torn down.
            ActivationPhraseEntry.Behaviors.Clear();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await EntryHelpers.SetFocusOnViewAppearing(ActivationPhraseEntry);
        }
    }
}
