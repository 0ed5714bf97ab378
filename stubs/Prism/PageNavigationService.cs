// Stands in for Prism's PageNavigationService (Prism.Navigation): URI navigation over real MAUI pages.
// "/A/B" replaces the window's page (modals are closed), "A" goes from the service's page (or the page
// on top), "NavigationPage" wraps the segments after it, a PopupPage goes onto MopupService's stack.
// Pages get Initialize when made, then OnNavigatedFrom/OnNavigatedTo once the navigation is done, and
// Destroy when they leave for good. Every request is reported to the global navigation observers.
using Mopups.Pages;
using Mopups.Services;
using Prism.Common;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;

namespace Prism.Navigation;

public class PageNavigationService : INavigationService
{
    const string RemovePageSegment = "__RemovePage";

    readonly PrismContainer _container;
    readonly IWindowManager _windowManager;
    readonly IPageAccessor _pageAccessor;
    List<(Page Page, INavigationParameters Parameters)> _shown = new();
    List<Page> _removed = new();
    List<Func<Task>> _deferred = new();

    public PageNavigationService(IContainerProvider container, IWindowManager windowManager, IEventAggregator eventAggregator, IPageAccessor pageAccessor)
    {
        _container = (PrismContainer)container;
        _windowManager = windowManager;
        _pageAccessor = pageAccessor;
    }

    protected Window Window => _windowManager.Current;

    public virtual Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => Report(uri, async () =>
    {
        var navigationParameters = Prepare(parameters, NavigationMode.New);
        var from = _pageAccessor.Page ?? MvvmHelpers.TopPage(Window);
        await ConfirmAsync(from, navigationParameters);
        _shown = new();
        _removed = new();
        _deferred = new();
        var absolute = uri.OriginalString.StartsWith('/');
        await ProcessNavigation(absolute ? null : from, UriParsingHelper.GetUriSegments(uri), navigationParameters, null, true);
        for (var i = 0; i < _deferred.Count; i++)
            await _deferred[i]();
        if (from != null)
            MvvmHelpers.OnNavigatedFrom(from, navigationParameters);
        // A container page passes the call on to its visible child; each target is called once.
        var called = new HashSet<object>();
        foreach (var (page, pageParameters) in _shown)
            foreach (var target in MvvmHelpers.Targets(page, true).Where(called.Add))
                (target as INavigatedAware)?.OnNavigatedTo(pageParameters);
        _removed.ForEach(MvvmHelpers.Destroy);
    });

    public virtual Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Report(null, async () =>
    {
        var navigationParameters = Prepare(parameters, NavigationMode.Back);
        var page = _pageAccessor.Page ?? MvvmHelpers.TopPage(Window) ?? throw new InvalidOperationException("There is no page to go back from.");
        await ConfirmAsync(page, navigationParameters);
        var modal = navigationParameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);
        var animated = IsAnimated(navigationParameters);
        var target = MvvmHelpers.GetOnNavigatedToTarget(page, Window?.Page, modal);
        var navigationPage = MvvmHelpers.NavigationPageOf(page);
        Page removed;
        if (page is PopupPage popup && MopupService.Instance.PopupStack.Contains(popup))
        {
            await MopupService.Instance.RemovePageAsync(popup, animated);
            removed = popup;
        }
        else if (!modal && navigationPage?.Navigation.NavigationStack.Count > 1)
            removed = await navigationPage.PopAsync(animated);
        else if (Window?.Navigation.ModalStack.Count > 0)
            removed = await Window.Navigation.PopModalAsync(animated);
        else
            throw new InvalidOperationException("There is no page to go back to.");
        MvvmHelpers.OnNavigatedFrom(page, navigationParameters);
        if (target != null)
            MvvmHelpers.OnNavigatedTo(target, navigationParameters);
        MvvmHelpers.Destroy(removed);
    });

    public virtual Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) => Report(null, async () =>
    {
        var navigationParameters = Prepare(parameters, NavigationMode.Back);
        var page = _pageAccessor.Page ?? MvvmHelpers.TopPage(Window);
        var navigationPage = MvvmHelpers.NavigationPageOf(page) ?? page as NavigationPage ?? throw new InvalidOperationException("The page is not in a NavigationPage.");
        await ConfirmAsync(page, navigationParameters);
        var removed = navigationPage.Navigation.NavigationStack.Skip(1).ToList();
        await navigationPage.PopToRootAsync(IsAnimated(navigationParameters));
        MvvmHelpers.OnNavigatedFrom(page, navigationParameters);
        MvvmHelpers.OnNavigatedTo(navigationPage.RootPage, navigationParameters);
        removed.ForEach(MvvmHelpers.Destroy);
    });

    // One segment per call; each step goes on with the rest from the page it showed.
    protected virtual Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        if (segments.Count == 0)
            return Task.CompletedTask;
        var segmentName = segments.Dequeue();
        var segmentParameters = UriParsingHelper.GetSegmentParameters(segmentName);
        bool? Read(string key, bool? fallback) =>
            parameters.ContainsKey(key) ? parameters.GetValue<bool>(key) : segmentParameters.ContainsKey(key) ? segmentParameters.GetValue<bool>(key) : fallback;
        useModalNavigation = Read(KnownNavigationParameters.UseModalNavigation, useModalNavigation);
        animated = Read(KnownNavigationParameters.Animated, animated) ?? true;
        return segmentName == RemovePageSegment
            ? ProcessNavigationForRemovePageSegments(currentPage, segmentName, segments, parameters, useModalNavigation, animated)
            : currentPage switch
            {
                null => ProcessNavigationForRootPage(segmentName, segments, parameters, useModalNavigation, animated),
                NavigationPage navigationPage => ProcessNavigationForNavigationPage(navigationPage, segmentName, segments, parameters, useModalNavigation, animated),
                TabbedPage tabbedPage => ProcessNavigationForTabbedPage(tabbedPage, segmentName, segments, parameters, useModalNavigation, animated),
                FlyoutPage flyoutPage => ProcessNavigationForFlyoutPage(flyoutPage, segmentName, segments, parameters, useModalNavigation, animated),
                _ => ProcessNavigationForContentPage(currentPage, segmentName, segments, parameters, useModalNavigation, animated),
            };
    }

    // The new page replaces the window's page whatever useModalNavigation says.
    protected async Task ProcessNavigationForRootPage(string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        var (page, pageParameters) = await CreatePageAsync(segmentName, parameters);
        await FillAsync(page, segments, parameters, useModalNavigation, animated);
        var window = Window ?? throw new InvalidOperationException("There is no window to navigate in.");
        while (window.Navigation.ModalStack.Count > 0)
            _removed.Add(await window.Navigation.PopModalAsync(false));
        if (window.Page != null)
            _removed.Add(window.Page);
        window.Page = page;
        await ShowAndContinueAsync(page, pageParameters, segments, parameters, useModalNavigation, animated);
    }

    // A modal page over a page still being built waits until that page is shown: showing a window's
    // page closes its modal pages.
    protected Task ProcessNavigationForContentPage(Page currentPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        if (useModalNavigation == true && currentPage.Window == null)
        {
            _deferred.Add(() => PushAsync(MvvmHelpers.NavigationPageOf(currentPage), segmentName, segments, parameters, useModalNavigation, animated));
            return Task.CompletedTask;
        }
        return PushAsync(MvvmHelpers.NavigationPageOf(currentPage), segmentName, segments, parameters, useModalNavigation, animated);
    }

    // An empty NavigationPage (just made for a "NavigationPage" segment) takes the page as its root.
    protected Task ProcessNavigationForNavigationPage(NavigationPage currentPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
        PushAsync(currentPage, segmentName, segments, parameters, currentPage.CurrentPage == null ? false : useModalNavigation, animated);

    // A segment naming one of the tabs selects it; any other page is pushed.
    protected Task ProcessNavigationForTabbedPage(TabbedPage currentPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        var view = _container.Pages.GetValueOrDefault(UriParsingHelper.GetSegmentName(segmentName)).View;
        var tab = currentPage.Children.FirstOrDefault(c => c.GetType() == view || (c as NavigationPage)?.RootPage?.GetType() == view);
        if (tab == null)
            return PushAsync(MvvmHelpers.NavigationPageOf(currentPage), segmentName, segments, parameters, useModalNavigation, animated);
        currentPage.CurrentPage = tab;
        _shown.Add((tab, Prepare(parameters, NavigationMode.New, UriParsingHelper.GetSegmentParameters(segmentName))));
        return ProcessNavigation(tab, segments, parameters, useModalNavigation, animated);
    }

    // The new page becomes the detail (the old one leaves for good), unless it is to be modal over
    // a detail already there: a flyout without a detail takes it as its detail whatever useModalNavigation says.
    protected async Task ProcessNavigationForFlyoutPage(FlyoutPage currentPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        if (useModalNavigation == true && currentPage.Detail != null)
        {
            await PushAsync(null, segmentName, segments, parameters, true, animated);
            return;
        }
        var (page, pageParameters) = await CreatePageAsync(segmentName, parameters);
        await FillAsync(page, segments, parameters, useModalNavigation, animated);
        if (currentPage.Detail != null)
            _removed.Add(currentPage.Detail);
        currentPage.Detail = page;
        currentPage.IsPresented = false;
        await ShowAndContinueAsync(page, pageParameters, segments, parameters, useModalNavigation, animated);
    }

    // "__RemovePage" segments (one per page) remove the current page and those below it, after the
    // segments that follow have been navigated.
    protected async Task ProcessNavigationForRemovePageSegments(Page currentPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        var count = 1;
        for (; segments.Count > 0 && segments.Peek() == segmentName; count++)
            segments.Dequeue();
        var navigationPage = MvvmHelpers.NavigationPageOf(currentPage) ?? throw new InvalidOperationException("Pages can only be removed from a NavigationPage.");
        var stack = navigationPage.Navigation.NavigationStack.ToList();
        var doomed = stack.Take(stack.IndexOf(currentPage) + 1).TakeLast(count).ToList();
        var followed = segments.Count > 0;
        await ProcessNavigation(currentPage, segments, parameters, useModalNavigation, animated);
        foreach (var page in doomed)
        {
            if (page == navigationPage.CurrentPage)
                await navigationPage.PopAsync(animated);
            else
                navigationPage.Navigation.RemovePage(page);
            _removed.Add(page);
        }
        if (!followed)
            _shown.Add((navigationPage.CurrentPage, parameters));
    }

    // Pushes into the NavigationPage when not modal and there is one, else modally on the window
    // (through the NavigationPage, which MAUI holds it for until the window shows it, as in
    // "/NavigationPage/A/B" with useModalNavigation); a PopupPage goes onto the popup stack.
    async Task PushAsync(NavigationPage navigationPage, string segmentName, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        var (page, pageParameters) = await CreatePageAsync(segmentName, parameters);
        await FillAsync(page, segments, parameters, useModalNavigation, animated);
        if (page is PopupPage popup)
            await MopupService.Instance.PushAsync(popup, animated);
        else if (useModalNavigation != true && !IsContainer(page) && navigationPage != null)
            await navigationPage.PushAsync(page, animated);
        else
            await (navigationPage?.Navigation ?? Window?.Navigation ?? throw new InvalidOperationException("There is no window to navigate in.")).PushModalAsync(page, animated);
        await ShowAndContinueAsync(page, pageParameters, segments, parameters, useModalNavigation, animated);
    }

    // A NavigationPage or FlyoutPage gets its pages (the segments after it) before it is shown, as
    // MAUI wants; any other page goes on with the segments once it is shown.
    static bool IsContainer(Page page) => page is NavigationPage or FlyoutPage;

    Task FillAsync(Page page, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
        IsContainer(page) ? ProcessNavigation(page, segments, parameters, useModalNavigation, animated) : Task.CompletedTask;

    Task ShowAndContinueAsync(Page page, INavigationParameters pageParameters, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        _shown.Add((page, pageParameters));
        return IsContainer(page) ? Task.CompletedTask : ProcessNavigation(page, segments, parameters, useModalNavigation, animated);
    }

    async Task<(Page Page, INavigationParameters Parameters)> CreatePageAsync(string segmentName, INavigationParameters parameters)
    {
        var name = UriParsingHelper.GetSegmentName(segmentName);
        if (!_container.Pages.TryGetValue(name, out var registration))
            throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
        var pageParameters = Prepare(parameters, NavigationMode.New, UriParsingHelper.GetSegmentParameters(segmentName));
        var page = MvvmHelpers.CreateView(_container, registration.View, registration.ViewModel);
        await MvvmHelpers.InitializeAsync(page, pageParameters);
        return (page, pageParameters);
    }

    async Task<INavigationResult> Report(Uri uri, Func<Task> navigate)
    {
        INavigationResult result;
        try
        {
            await navigate();
            result = new NavigationResult(true, null);
        }
        catch (Exception e)
        {
            result = new NavigationResult(false, e);
        }
        _container.Resolve<NavigationObservers>().Publish(new NavigationRequestContext(uri, result));
        return result;
    }

    static async Task ConfirmAsync(Page page, INavigationParameters parameters)
    {
        if (page != null && !await MvvmHelpers.CanNavigateAsync(page, parameters))
            throw new OperationCanceledException("The page did not allow the navigation.");
    }

    static bool IsAnimated(INavigationParameters parameters) =>
        !parameters.ContainsKey(KnownNavigationParameters.Animated) || parameters.GetValue<bool>(KnownNavigationParameters.Animated);

    // The caller's parameters are copied (the caller may reuse them), with the mode and a segment's query added.
    static NavigationParameters Prepare(INavigationParameters parameters, NavigationMode mode, INavigationParameters segmentParameters = null)
    {
        var prepared = new NavigationParameters();
        foreach (var (key, value) in (parameters ?? new NavigationParameters()).Concat(segmentParameters ?? new NavigationParameters()))
            prepared.Add(key, value);
        prepared.Add(KnownNavigationParameters.NavigationMode, mode);
        return prepared;
    }
}
