/*
 * Builds and updates this tabbed page's tabs based on the care record type passed in navigation
 * parameters, and forwards navigation parameters to the tabs that are not selected. On the first
 * navigation that carries a type, the tabs are added through the root page from the page accessor.
 * Later navigation with a different type removes and re-adds the reports and conversations tabs
 * around the existing ones. The last applied type is kept between calls so repeated navigation
 * with the same type only forwards parameters. Tab icons are font glyphs that share one cached
 * font family.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.ViewModels;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Common;
using Prism.Navigation;
using BadgerNotes.CustomControls;
using Microsoft.Maui.Controls;
using static Microsoft.Maui.Controls.TabbedPage;

namespace BadgerNotes.Views;

public partial class MainTabsPage : CustomTabbedPage, INavigatedAware
{
    readonly IPageAccessor _pageAccessor;
    MainTabsPageViewModel _vm;
    /// <summary>
    /// Null until the first care record type is applied, so null means no care record tabs have
    /// been built yet.
    /// </summary>
    CareRecordType? _lastCareRecordType;
    /// <summary>
    /// Filled on the first icon request so the platform font lookup runs once per page instance.
    /// </summary>
    string _cachedFontFamily;

    public MainTabsPage(IPageAccessor pageAccessor)
    {
        _pageAccessor = pageAccessor;
        InitializeComponent();
    }

    public void OnNavigatedFrom(INavigationParameters parameters)
    {
    }

    public async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Resolved on every navigation because the baby diary check on first setup calls into this
        // view model.
        _vm = BindingContext as MainTabsPageViewModel;

        if (parameters.ContainsKey("careRecordType"))
            await SetCareRecordTabsAsync(parameters);
        else
            PassNavigationParameters(parameters);
    }

    async Task SetCareRecordTabsAsync(INavigationParameters navParams)
    {
        var newCareRecordType = (CareRecordType)navParams["careRecordType"];

        // If a tab is already active (not first-time navigation) and the care record type hasn't changed, just pass the parameters through.
        if (newCareRecordType == _lastCareRecordType)
        {
            PassNavigationParameters(navParams);

            return;
        }

        var rootPage = _pageAccessor.Page;

        // First setup adds the care plan tab first and the library tab last, with the
        // type-specific tabs added between them.
        if (_lastCareRecordType == null)
        {
            await rootPage.AddTabAsync(nameof(CarePlanPage), GetCarePlanPageTitle(newCareRecordType), navParams, GetFontImage("HomeAlt"));

            if (newCareRecordType == CareRecordType.MaternityNotes)
            {
                await rootPage.AddTabAsync(nameof(ReportsPage), AppResources.MaternityRecordTabTitle, navParams, GetFontImage("FileAlt"));
                await rootPage.AddTabAsync(nameof(ConversationListPage), AppResources.ConversationsTabTitle, navParams, GetFontImage("Comment"));
            }
            else
            {
                // Both conditions must hold: the type must be BabyDiary and the view model, given
                // the selected entity id, must allow the reports tab.
                if (newCareRecordType == CareRecordType.BabyDiary && await _vm.ShouldDisplayBabyCareRecordReportsTabAsync((Guid)navParams["selectedEntityId"]))
                    await rootPage.AddTabAsync(nameof(ReportsPage), AppResources.BabyReportsTabTitle, navParams, GetFontImage("FileAlt"), 1);
            }

            await rootPage.AddTabAsync(nameof(LibraryPage), AppResources.LibraryTabTitle, navParams, GetFontImage("BookOpen"));
        }
        else
        {
            // Existing tabs get the new parameters before any tabs are removed or added; tabs
            // added below receive the parameters through AddTabAsync.
            PassNavigationParameters(navParams);

            // Modify the existing tabs on the tabbed page to suit the new care record.
            this.DestroyTabbedPageChild(typeof(ReportsPage));

            // The care plan tab is kept and only retitled, so it is not rebuilt when the type
            // changes.
            var carePlanPage = Children.FirstOrDefault(x => x.GetType() == typeof(CarePlanPage));

            if (carePlanPage != null)
                carePlanPage.Title = GetCarePlanPageTitle(newCareRecordType);

            if (newCareRecordType == CareRecordType.BabyDiary)
            {
                // Destroy the conversations tab.
                this.DestroyTabbedPageChild(typeof(ConversationListPage));

                // Add the baby care records report tab.
                if ((bool)navParams["hasBabyCareRecordReportsAccess"])
                    await rootPage.AddTabAsync(nameof(ReportsPage), AppResources.BabyReportsTabTitle, navParams, GetFontImage("FileAlt"), 1);
            }
            else
            {
                // Add the maternity record report tab and the conversations tab.
                await rootPage.AddTabAsync(nameof(ReportsPage), AppResources.MaternityRecordTabTitle, navParams, GetFontImage("FileAlt"), 1);
                // Maternity records get both a reports tab and a conversations tab.
                await rootPage.AddTabAsync(nameof(ConversationListPage), AppResources.ConversationsTabTitle, navParams, GetFontImage("Comment"), 2);
            }
        }

        // Stored only after the tabs are updated, so navigation with the same type afterwards only
        // forwards parameters.
        _lastCareRecordType = newCareRecordType;
    }

    string GetCarePlanPageTitle(CareRecordType careRecordType)
    {
        // MaternityNotes gets the care plan title; every other type, such as BabyDiary, gets the
        // timeline title.
        return careRecordType == CareRecordType.MaternityNotes ?
            AppResources.CarePlanTabTitle : AppResources.TimelineTabTitle;
    }

    FontImageSource GetFontImage(string resourceName)
    {
        _cachedFontFamily ??= Helpers.ResourceHelper.GetOnPlatformNamedResourceString("FontAwesomeProLight");

        return new FontImageSource { Glyph = Helpers.ResourceHelper.GetNamedResourceString(resourceName), FontFamily = _cachedFontFamily, Size = 20 };
    }

    void PassNavigationParameters(INavigationParameters parameters)
    {
        foreach (var page in Children)
        {
            // The selected tab is skipped, so parameters are forwarded only to the other tabs.
            if (page == CurrentPage)
                continue;

            var navigationPage = page as NavigationPage;

            // If the page is a navigation page, don't iterate children, just pass the params to the current page.
            if (navigationPage != null)
                Prism.Common.MvvmHelpers.OnNavigatedTo(navigationPage.CurrentPage, parameters);
            else
                Prism.Common.MvvmHelpers.OnNavigatedTo(page, parameters);
        }
    }
}
