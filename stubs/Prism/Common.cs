// Stands in for Prism's navigation helpers (Prism.Common): the page accessor, the window manager, the
// URI segment parser and MvvmHelpers, which calls the lifecycle interfaces on a page and on the view
// model it was given (a BindingContext merely inherited from the parent is not called twice).
using Mopups.Pages;
using Mopups.Services;
using Prism.DryIoc;
using Prism.Navigation;
using Prism.Navigation.Regions;
using Prism.Navigation.Xaml;
using Prism.Ioc;

namespace Prism.Common;

public interface IPageAccessor
{
    Page Page { get; set; }
}

public interface IWindowManager
{
    Window Current { get; }
}

internal sealed class WindowManager : IWindowManager
{
    public Window Current { get; set; }
}

public static class UriParsingHelper
{
    public static INavigationParameters GetSegmentParameters(string segment)
    {
        var parameters = new NavigationParameters();
        var query = segment.IndexOf('?') is var i and >= 0 ? segment[(i + 1)..] : "";
        foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = pair.Split('=', 2);
            parameters.Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "");
        }
        return parameters;
    }

    internal static string GetSegmentName(string segment) => segment.Split('?')[0];

    // "/A/B" (absolute) and "A/B" (relative) both give [A, B]; the caller tells them apart.
    internal static Queue<string> GetUriSegments(Uri uri) =>
        new(uri.OriginalString.Split('/', StringSplitOptions.RemoveEmptyEntries));
}

public static class MvvmHelpers
{
    public static void OnNavigatedTo(object page, INavigationParameters parameters) =>
        Walk(page, target => (target as INavigatedAware)?.OnNavigatedTo(parameters));

    // The page shown once the given page goes back: the popup or modal below it, or the previous
    // page of its NavigationPage.
    public static Page GetOnNavigatedToTarget(Page page, Page mainPage, bool useModalNavigation)
    {
        var popups = MopupService.Instance.PopupStack.ToList();
        if (page is PopupPage popup && popups.Contains(popup))
        {
            var index = popups.IndexOf(popup);
            return index > 0 ? popups[index - 1] : Leaf(mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage);
        }
        var stack = NavigationPageOf(page)?.Navigation.NavigationStack;
        if (!useModalNavigation && stack?.Count > 1)
            return stack[^2];
        var modals = mainPage?.Navigation.ModalStack;
        return modals?.Count > 0 ? Leaf(modals.Count > 1 ? modals[^2] : mainPage) : null;
    }

    internal static void OnNavigatedFrom(object page, INavigationParameters parameters) =>
        Walk(page, target => (target as INavigatedAware)?.OnNavigatedFrom(parameters));

    internal static async Task<bool> CanNavigateAsync(Page page, INavigationParameters parameters)
    {
        foreach (var target in Targets(page))
        {
            if (target is IConfirmNavigation confirm && !confirm.CanNavigate(parameters))
                return false;
            if (target is IConfirmNavigationAsync confirmAsync && !await confirmAsync.CanNavigateAsync(parameters))
                return false;
        }
        return true;
    }

    public static async Task InitializeAsync(Page page, INavigationParameters parameters)
    {
        foreach (var target in Targets(page))
        {
            (target as IInitialize)?.Initialize(parameters);
            if (target is IInitializeAsync initializeAsync)
                await initializeAsync.InitializeAsync(parameters);
        }
    }

    // A page that leaves for good: its children first, then the page and its view model.
    public static void Destroy(Page page)
    {
        IEnumerable<Page> children = page switch
        {
            NavigationPage navigationPage => navigationPage.Navigation.NavigationStack.ToList(),
            TabbedPage tabbedPage => tabbedPage.Children.ToList(),
            FlyoutPage flyoutPage => new[] { flyoutPage.Flyout, flyoutPage.Detail },
            _ => [],
        };
        foreach (var child in children.Where(c => c != null))
            Destroy(child);
        foreach (var target in Targets(page))
            (target as IDestructible)?.Destroy();
    }

    // The page resolved with its own page accessor and navigation service, which its view model
    // (the one named in the registration, if any) shares; the view model becomes the BindingContext.
    internal static Page CreateView(PrismContainer container, Type view, Type viewModel)
    {
        var accessor = new PageAccessor();
        var overrides = new Dictionary<Type, object> { [typeof(IPageAccessor)] = accessor };
        overrides[typeof(INavigationService)] = container.Resolve(typeof(INavigationService), overrides);
        var page = (Page)container.Resolve(view, overrides);
        accessor.Page = page;
        if (viewModel != null)
            page.BindingContext = container.Resolve(viewModel, overrides);
        if (page is TabbedPage tabbedPage)
            ActiveTabs.Track(tabbedPage);
        return page;
    }

    // The page the user sees: the top popup, else the top modal, else the window's page; inside it
    // the NavigationPage's current page and the FlyoutPage's detail (a TabbedPage is kept).
    internal static Page TopPage(Window window) =>
        MopupService.Instance.PopupStack.LastOrDefault() ?? Leaf(window?.Navigation.ModalStack.LastOrDefault() ?? window?.Page);

    internal static Page Leaf(Page page) => page switch
    {
        NavigationPage { CurrentPage: not null } navigationPage => Leaf(navigationPage.CurrentPage),
        FlyoutPage { Detail: not null } flyoutPage => Leaf(flyoutPage.Detail),
        _ => page,
    };

    // Only a direct NavigationPage parent, or NavigationPage → TabbedPage → page, counts.
    internal static NavigationPage NavigationPageOf(Page page) =>
        page?.Parent as NavigationPage ?? (page?.Parent is TabbedPage ? page.Parent.Parent as NavigationPage : null);

    internal static IEnumerable<object> Targets(Page page)
    {
        yield return page;
        var viewModel = page.BindingContext;
        if (viewModel != null && viewModel != page && viewModel != (page.Parent as BindableObject)?.BindingContext)
            yield return viewModel;
    }

    // With withChildren, the visible child of a container page (and its own child) comes first.
    internal static IEnumerable<object> Targets(Page page, bool withChildren)
    {
        var child = !withChildren ? null : page switch
        {
            NavigationPage navigationPage => navigationPage.CurrentPage,
            TabbedPage tabbedPage => tabbedPage.CurrentPage,
            FlyoutPage flyoutPage => flyoutPage.Detail,
            _ => null,
        };
        return (child == null ? [] : Targets(child, true)).Concat(Targets(page));
    }

    static void Walk(object page, Action<object> action)
    {
        foreach (var target in page is Page p ? Targets(p, true) : [page])
            action(target);
    }
}
