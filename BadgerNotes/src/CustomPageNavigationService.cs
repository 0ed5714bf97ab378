/*
 * Extends Prism's page navigation so that each forward, back and back-to-root call first sends a
 * screen-visited analytics event naming where navigation starts and where it is headed, then
 * passes to the base implementation unchanged. It also overrides the per-segment dispatch: each
 * call takes one segment off the queue, settles the modal and animation flags with the navigation
 * parameters taking priority over the segment's own query values, and routes the segment by the
 * current page's type. The page accessor passed to the constructor is kept so the logging
 * overrides can find the current page.
 */
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Microsoft.Maui.Controls;

namespace BadgerNotes;

public class CustomPageNavigationService : PageNavigationService
{
    /// <summary>
    /// A segment with exactly this name goes to the remove-page handler whatever the current page's
    /// type, even when there is no current page.
    /// </summary>
    internal const string RemovePageSegment = "__RemovePage";

    private IPageAccessor _pageAccessor;
    private readonly IEventTrackerService _eventTrackerService;
    
    public CustomPageNavigationService(IContainerProvider container, IWindowManager windowManager, IEventAggregator eventAggregator, IPageAccessor pageAccessor, IEventTrackerService eventTrackerService)
        : base(container, windowManager, eventAggregator, pageAccessor)
    {
        this._pageAccessor = pageAccessor;
        _eventTrackerService = eventTrackerService;
    }

    protected override Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
    {
        // An empty queue ends the recursive walk through the segments.
        if (segments.Count == 0)
            return Task.CompletedTask;

        var segmentName = segments.Dequeue();
        var segmentParameters = UriParsingHelper.GetSegmentParameters(segmentName);

        // Since PR: https://github.com/PrismLibrary/Prism/pull/2313 existing code is breaking on nested tabbed pages (segmentParameters is always null in
        // this case and default useModalNavigation = null will cause this to fail on the root View).
        // This bug has been addressed with a new issue: https://github.com/PrismLibrary/Prism/issues/2382 and has been fixed in the master branch, version 8.1.
        // Until the master changes can be done, fallback to 'parameters' first, then try segmentParameters - https://github.com/PrismLibrary/Prism/pull/2407/files#diff-548b8f9fb5db223cd4f2af0d902dd02f9160f1c40db3d49b846f48598c1d6007.
        useModalNavigation = parameters.ContainsKey(KnownNavigationParameters.UseModalNavigation)
            ? parameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation)
            : segmentParameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);
        // The flag always has a value here, since GetValue<bool> yields a plain bool. A non-modal
        // request becomes modal when no NavigationPage sits above the current page, including when
        // there is no current page at all. The exception is a FlyoutPage that is not the Flyout of
        // a parent FlyoutPage, which stays non-modal.
        if (!useModalNavigation.Value)
        {
            if (!HasNavigationPageParent(currentPage, out _))
            {
                // The empty branch leaves useModalNavigation false for that FlyoutPage case.
                if (currentPage is FlyoutPage && !(currentPage.Parent is FlyoutPage fp && fp.Flyout == currentPage))
                {}
                else
                {
                    useModalNavigation = true;
                }
            }
        }

        // Animation defaults to on: a segment such as "Detail?animated=false" turns it off, a
        // segment without the key keeps it on, and a value in the parameters overrides both.
        animated = parameters.ContainsKey(KnownNavigationParameters.Animated)
            ? parameters.GetValue<bool>(KnownNavigationParameters.Animated)
            : !segmentParameters.ContainsKey(KnownNavigationParameters.Animated) || segmentParameters.GetValue<bool>(KnownNavigationParameters.Animated);

        // The remove-page check comes first so it works with a null current page. A page type not
        // listed here completes without navigating, and any segments still queued are dropped.
        return segmentName == RemovePageSegment
            ? ProcessNavigationForRemovePageSegments(currentPage, segmentName, segments, parameters, useModalNavigation, animated)
            : currentPage == null
                ? ProcessNavigationForRootPage(segmentName, segments, parameters, useModalNavigation, animated)
                : currentPage is ContentPage
                    ? ProcessNavigationForContentPage(currentPage, segmentName, segments, parameters, useModalNavigation, animated)
                    : currentPage is NavigationPage navigationPage
                        ? ProcessNavigationForNavigationPage(navigationPage, segmentName, segments, parameters, useModalNavigation, animated)
                        : currentPage is TabbedPage tabbedPage
                            ? ProcessNavigationForTabbedPage(tabbedPage, segmentName, segments, parameters, useModalNavigation, animated)
                            : currentPage is FlyoutPage flyoutPage
                                ? ProcessNavigationForFlyoutPage(flyoutPage, segmentName, segments, parameters, useModalNavigation, animated)
                                : Task.CompletedTask;
    }

    /// <summary>
    /// Looks only at the parent, or at the grandparent when the parent is a TabbedPage, so a
    /// NavigationPage further up is not found. A null page gives false with a null out value.
    /// </summary>
    internal static bool HasNavigationPageParent(Page page, out NavigationPage navigationPage)
    {
        if (page?.Parent != null)
        {
            if (page?.Parent is NavigationPage np)
            {
                navigationPage = np;
                return true;
            }

            if (page?.Parent is TabbedPage)
            {
                //Fix for NavigationPage - TabbedPage - Page(s)
                if (page?.Parent?.Parent is NavigationPage np2)
                {
                    navigationPage = np2;
                    return true;
                }
            }
        }

        navigationPage = null;
        return false;
    }
    
    public override Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
    {
        parameters ??= new NavigationParameters();
        
        // A missing key leaves useModalNavigation false.
        parameters.TryGetValue<bool>(KnownNavigationParameters.UseModalNavigation, out var useModalNavigation);
        
        // Prefers the page the accessor reports and falls back to the window's page.
        var currentPage = _pageAccessor.Page ?? Window?.Page;
        // The target is worked out only to name it in the analytics event; base.GoBackAsync does
        // the actual navigation.
        var targetPage = Prism.Common.MvvmHelpers.GetOnNavigatedToTarget(currentPage, Window?.Page, useModalNavigation);

        LogNavigation(nameof(GoBackAsync), currentPage?.GetType().Name, targetPage?.GetType().Name);
            
        return base.GoBackAsync(parameters);
    }


    public override Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
    {
        parameters ??= new NavigationParameters();

        var currentPage = _pageAccessor.Page ?? Window?.Page;
      
        LogNavigation(nameof(NavigateAsync),currentPage?.GetType().Name, uri.ToString());
        
        return base.NavigateAsync(uri, parameters);
    }

    public override Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters)
    {
        parameters ??= new NavigationParameters();

        var currentPage = _pageAccessor.Page ?? Window?.Page;
        // The root is the first entry of the current page's navigation stack; for a stack of Home,
        // List, Detail it is Home. It is null when there is no current page.
        var rootPage = currentPage?.Navigation.NavigationStack.ToList().FirstOrDefault();
        
        LogNavigation(nameof(GoBackToRootAsync),currentPage?.GetType().Name, rootPage?.GetType().Name);
        
        return base.GoBackToRootAsync(parameters);
    }
    
    /// <summary>
    /// Sends one event whose single entry reads, for example, "NavigateAsync from: HomePage to:
    /// DetailPage"; a null page name leaves that part blank.
    /// </summary>
    private void LogNavigation(string navigationMethod,string currentPage, string toPage)
    {
        var parameters = new Dictionary<string, string>()
        {
            { "Navigation Event", $"{navigationMethod} from: {currentPage} to: {toPage}" }
        };
        
        _eventTrackerService.SendEvent($"{AnalyticsEventType.ScreenVisited}",parameters);
    }
}
