/*
 * On each new navigation, this page clears its tab view and rebuilds it with a leaflets tab and
 * then a glossary tab. Each tab pairs a freshly created view with a view model resolved from the
 * Prism container and initialized with the navigation parameters. Selection changes and the tab
 * view's Loaded event both go through one handler, which sets each view model's IsActive flag to
 * whether its tab is selected.
 */
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Ioc;
using Prism.Navigation;
using Syncfusion.Maui.TabView;

namespace BadgerNotes.Views
{
    public partial class LibraryPage : ContentPage, INavigatedAware
    {
        public LibraryPage()
        {
            InitializeComponent();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only NavigationMode.New rebuilds the tabs; other modes leave the existing tabs and
            // their view models as they are.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // This is captured before Clear so the check below can tell a rebuild from a first
                // build.
                bool isTabs = SFTabsView.Items.Any();
                SFTabsView.Items.Clear();

                var leafletsView = new LeafletLibrarySelection();
                var leafletViewModel = ContainerLocator.Container.Resolve<LeafletLibrarySelectionViewModel>();
                AddTabToPage(leafletsView, leafletViewModel, BadgerNotes.Resources.Strings.AppResources.LeafletsTabTitle, parameters);

                var glossaryView = new Glossary();
                var glossaryViewModel = ContainerLocator.Container.Resolve<GlossaryViewModel>();
                AddTabToPage(glossaryView, glossaryViewModel, BadgerNotes.Resources.Strings.AppResources.GlossaryTabTitle, parameters);

                if (isTabs == true || SFTabsView.IsLoaded)
                {
                    // On a rebuild, or once the tab view has loaded, IsActive is resynced by hand
                    // here. On a first build before it loads the Loaded handler does it.
                    TabView_OnSelectionChanged(this, null);
                }
            }
        }

        /// <summary>
        /// The binding context is set and Initialize is called before the tab is added, so the view
        /// model already has the navigation parameters when its tab joins the view.
        /// </summary>
        private void AddTabToPage(ContentView contentView, AppBaseViewModel viewModel, string header, INavigationParameters parameters)
        {
            // Add Views
            contentView.BindingContext = viewModel;
            viewModel.Initialize(parameters);
            var tab = new SfTabItem
            {
                Header = header,
                FontSize = 17,
                Content = contentView
            };

            PrismHelpers.ThreadSafeInvoke(() =>
            {
                SFTabsView.Items.Add(tab);
            });
        }
        
        /// <summary>
        /// Neither argument is read, so callers may pass null. Tabs whose binding context is
        /// neither view model type are skipped.
        /// </summary>
        private void TabView_OnSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            foreach (var tab in SFTabsView.Items)
            {
                if (tab.Content.BindingContext is GlossaryViewModel glossaryViewModel)
                {
                    glossaryViewModel.IsActive = tab.IsSelected;
                }
                else if (tab.Content.BindingContext is LeafletLibrarySelectionViewModel leafletLibraryViewModel)
                {
                    leafletLibraryViewModel.IsActive = tab.IsSelected;
                }
            }
        }

        private void TabView_OnLoaded(object sender, EventArgs e)
        {
            TabView_OnSelectionChanged(this, null);
        }
    }
}
