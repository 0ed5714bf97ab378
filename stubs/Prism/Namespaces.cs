// Stands in for pieces of Prism that live in namespaces the app imports (Prism.Navigation.Xaml,
// Prism.Navigation.Regions, Prism.Navigation.Builder): the page accessor, IActiveAware on tab
// children, and the MAUI window creator and start-up hook behind PrismAppBuilder.
using Prism.Common;
using Prism.Ioc;
using Prism.DryIoc;
using Prism.Navigation;

namespace Prism.Navigation.Xaml
{
    internal sealed class PageAccessor : IPageAccessor
    {
        public Page Page { get; set; }
    }
}

namespace Prism.Navigation.Regions
{
    // The selected tab of a TabbedPage (and the current page of a NavigationPage tab), with their
    // view models, are IsActive; the others are not.
    internal static class ActiveTabs
    {
        internal static void Track(TabbedPage tabbedPage) => tabbedPage.CurrentPageChanged += (_, _) => Update(tabbedPage);

        static void Update(TabbedPage tabbedPage)
        {
            foreach (var child in tabbedPage.Children)
            {
                var pages = child is NavigationPage { CurrentPage: not null } navigationPage ? new[] { child, navigationPage.CurrentPage } : new[] { child };
                foreach (var target in pages.SelectMany(MvvmHelpers.Targets).OfType<IActiveAware>())
                    target.IsActive = child == tabbedPage.CurrentPage;
            }
        }
    }
}

namespace Prism.Navigation.Builder
{
    // MAUI asks this for the window when the application sets no MainPage: the window starts empty
    // and the app's CreateWindow callback navigates in it.
    internal sealed class PrismWindowCreator(PrismContainer container, WindowManager windows, Func<IContainerProvider, INavigationService, Task> createWindow) : IWindowCreator
    {
        public Window CreateWindow(Application app, IActivationState activationState)
        {
            var window = new Window();
            windows.Current = window;
            createWindow(container, container.Resolve<INavigationService>())
                .ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            return window;
        }
    }

    // Runs the OnInitialized callbacks when the MauiApp is built, with the app's services.
    internal sealed class PrismInitializer(Action<IServiceProvider> initialize) : IMauiInitializeService
    {
        public void Initialize(IServiceProvider services) => initialize(services);
    }
}
