/*
 * A Mopups popup page that shows a header and a status line while a long operation runs. The
 * constructor subscribes to PopupBusyStatusChangeMessage on the injected Prism event aggregator.
 * Each published string is passed to the page's dispatcher and written to Status, so publishers
 * can send updates from any thread.
 */
using Priderel.Shared.Mobile.Framework.MessageTypes;
using Prism.Events;
using Mopups.Pages;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LongRunningProcessPopup : PopupPage
    {
        /// <summary>
        /// Bindable so XAML can bind the header text; it defaults to an empty string and binds
        /// two-way.
        /// </summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            propertyName: nameof(Header),
            returnType: typeof(string),
            declaringType: typeof(LongRunningProcessPopup),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Backing property for Status, with the same empty default and two-way mode as Header.
        /// </summary>
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(
            propertyName: nameof(Status),
            returnType: typeof(string),
            declaringType: typeof(LongRunningProcessPopup),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);


        public LongRunningProcessPopup(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<PopupBusyStatusChangeMessage>().Subscribe(OnStatusChanged);
            // The page is marked busy from construction; nothing in this page clears it.
            IsBusy = true;
        }

        private void OnStatusChanged(string status)
        {
            // The assignment is queued on the UI thread because the message may be published from
            // a background thread.
            Dispatcher.Dispatch(() =>
            {
                this.Status = status;
            });
        }
    }
}
