/*
 * Shows a popup of filter items and hands the chosen one back to an awaiting caller. Tapping an
 * item stores its BindingContext and raises a shared flag, and closing the popup raises the flag
 * too. GetFilterResultAsync waits on that flag on a thread-pool thread, then returns the stored
 * item, which is still null if the popup closed before any tap.
 */
namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    public partial class FilterPopup : Mopups.Pages.PopupPage
    {
        public FilterPopup()
        {
            this.InitializeComponent();
        }
        public System.Collections.Generic.IEnumerable<Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel> FilterItems
        {
            get
            {
                return ((System.Collections.Generic.IEnumerable<Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel>)(base.GetValue(FilterPopup.FilterItemsProperty)));
            }
            set
            {
                base.SetValue(FilterPopup.FilterItemsProperty, value);
            }
        }
        /// <summary>
        /// Volatile so the waiting thread-pool loop sees writes made on the UI thread; it is never
        /// reset, so later calls to GetFilterResultAsync return at once.
        /// </summary>
        private volatile bool _eventFired;
        private Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel _result;
        public async System.Threading.Tasks.Task<Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel> GetFilterResultAsync()
        {
            // Loops until a tap or disappearance sets the flag; ConfigureAwait(false) lets the
            // return run off the UI thread.
            await System.Threading.Tasks.Task.Run(() =>
            {
                while (!_eventFired) { }
            }).ConfigureAwait(false);
            return _result;
        }
        protected override void OnDisappearing()
        {
            if (!_eventFired)
            {
                _eventFired = true;
            }
        }
        private void SelectionList_OnTapped(object sender, System.EventArgs e)
        {
            // The sender's BindingContext must be a FilterItemModel, or this cast throws.
            _result = (Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel)((Microsoft.Maui.Controls.BindableObject)(Microsoft.Maui.Controls.View)sender).BindingContext;
            _eventFired = true;
        }
        /// <summary>
        /// Defaults to null, binds one-way and has no validation or change callbacks.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty FilterItemsProperty = Microsoft.Maui.Controls.BindableProperty.Create("FilterItems", typeof(System.Collections.Generic.IEnumerable<Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel>), typeof(Priderel.Shared.Mobile.Framework.Popup.Views.FilterPopup), default(System.Collections.Generic.IEnumerable<Priderel.Shared.Mobile.Framework.Popup.Models.FilterItemModel>), Microsoft.Maui.Controls.BindingMode.OneWay, default(Microsoft.Maui.Controls.BindableProperty.ValidateValueDelegate), default(Microsoft.Maui.Controls.BindableProperty.BindingPropertyChangedDelegate), default(Microsoft.Maui.Controls.BindableProperty.BindingPropertyChangingDelegate), default(Microsoft.Maui.Controls.BindableProperty.CoerceValueDelegate), default(Microsoft.Maui.Controls.BindableProperty.CreateDefaultValueDelegate));
    }
}
