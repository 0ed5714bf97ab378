namespace BadgerNotes.Views
{
    public partial class SelectedCarePlanLoadingPage : ContentPage
    {
        /// <summary>
        /// A spinner while the chosen care record loads; its view model moves on when done.
        /// </summary>
        public SelectedCarePlanLoadingPage()
        {
            InitializeComponent();
        }
    }
}
