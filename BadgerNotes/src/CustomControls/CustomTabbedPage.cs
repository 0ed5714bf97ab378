using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;

namespace BadgerNotes.CustomControls
{
    /// <summary>
    /// The main tabs: a tabbed page whose tabs are pages registered for navigation, added and
    /// removed as the selected care record needs them.
    /// </summary>
    public class CustomTabbedPage : TabbedPage
    {
        /// <summary>
        /// Removes the tab showing a page of the given type (directly or as a NavigationPage's
        /// root), if there is one, and destroys it with its view model.
        /// </summary>
        public void DestroyTabbedPageChild(Type pageType)
        {
            var tab = Children.FirstOrDefault(x => x.GetType() == pageType || (x as NavigationPage)?.RootPage?.GetType() == pageType);

            if (tab == null)
                return;

            Children.Remove(tab);
            MvvmHelpers.Destroy(tab);
        }
    }

    public static class CustomTabbedPageExtensions
    {
        /// <summary>
        /// Adds the page registered for navigation under <paramref name="name"/> as a tab of this
        /// tabbed page, at <paramref name="index"/> when given, else last; the page and its view
        /// model are initialised and navigated to with <paramref name="parameters"/>, as
        /// navigation does.
        /// </summary>
        public static async Task AddTabAsync(this Page page, string name, string title, INavigationParameters parameters, ImageSource icon, int index = -1)
        {
            var tabbedPage = (TabbedPage)page;
            var tab = (Page)ContainerLocator.Container.Resolve(typeof(Page), name);
            tab.Title = title;
            tab.IconImageSource = icon;

            await MvvmHelpers.InitializeAsync(tab, parameters);

            if (index >= 0 && index < tabbedPage.Children.Count)
                tabbedPage.Children.Insert(index, tab);
            else
                tabbedPage.Children.Add(tab);

            MvvmHelpers.OnNavigatedTo(tab, parameters);
        }
    }
}
