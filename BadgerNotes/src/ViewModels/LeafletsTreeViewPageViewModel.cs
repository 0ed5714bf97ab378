/*
 * Turns the leaflet items given to ShowLeaflets into the tree's top level. Deeper levels are
 * filled only when the tree asks, through TreeViewOnDemandCommand, which maps a heading's Items
 * with the same ToTreeItem used for the top level. Whether the tree starts opened depends on the
 * search text at the moment the list is shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BadgerNotes.Models.Leaflets;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Syncfusion.Maui.TreeView;

namespace BadgerNotes.ViewModels;

/// <summary>
/// A leaflet library as a tree of its headings: a heading's items are made when it is first
/// opened; the results of a search are shown opened.
/// </summary>
public class LeafletsTreeViewPageViewModel : BaseLeafletsViewModel
{
    private ObservableCollection<LeafletTreeItem> _dataSource = new();
    /// <summary>
    /// None until a search result is shown. It is set together with DataSource in ShowLeaflets.
    /// </summary>
    private AutoExpandMode _autoExpandMode = AutoExpandMode.None;

    public ObservableCollection<LeafletTreeItem> DataSource
    {
        get => _dataSource;
        set => SetProperty(ref _dataSource, value);
    }

    public AutoExpandMode AutoExpandMode
    {
        get => _autoExpandMode;
        set => SetProperty(ref _autoExpandMode, value);
    }

    /// <summary>
    /// Asked by the tree when a node with no child nodes is opened: a heading gets its items.
    /// </summary>
    public DelegateCommand<TreeViewNode> TreeViewOnDemandCommand { get; }

    public DelegateCommand<LeafletTreeItem> OpenLeafletCommand { get; }

    public LeafletsTreeViewPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, ILeafletService leafletService,
        ILanguageService languageService, IHttpService httpService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, leafletService, languageService, httpService, browser, deviceInfo, analyticsLogger)
    {
        // The second lambda limits the command to nodes that hold a LeafletTreeItem with items,
        // and the cast in the first lambda holds for exactly those nodes.
        TreeViewOnDemandCommand = new DelegateCommand<TreeViewNode>(
            node => node.PopulateChildNodes(((LeafletTreeItem)node.Content).Items.Select(ToTreeItem).ToList()),
            node => node?.Content is LeafletTreeItem { HasItems: true });

        OpenLeafletCommand = new DelegateCommand<LeafletTreeItem>(async leaflet =>
        {
            // The tapped item is passed both as the leaflet and by its own Id. ObservesCanExecute
            // re-evaluates the command whenever the base's CanExecute property changes.
            await InvokeAsync(() => OpenLeafletAsync(leaflet, leaflet.Id));
        }).ObservesCanExecute(() => CanExecute);
    }

    protected override void ShowLeaflets(List<LeafletItem> items)
    {
        // Blank or whitespace-only search text leaves the tree collapsed, while any other text,
        // such as "iron", opens every node. The mode is set before DataSource is replaced, so it
        // is already in place when the new items arrive.
        AutoExpandMode = string.IsNullOrWhiteSpace(SearchText) ? AutoExpandMode.None : AutoExpandMode.AllNodesExpanded;
        DataSource = new ObservableCollection<LeafletTreeItem>(items.Select(ToTreeItem));
    }

    /// <summary>
    /// Language names are filled only when the item carries a Detail or a DefaultLeaflet and stay
    /// null otherwise. The top level and the on-demand children both use this, so every level is
    /// labelled the same way.
    /// </summary>
    private LeafletTreeItem ToTreeItem(LeafletItem item) => new(item)
    {
        LanguageName = item.Detail is null ? null : LanguageName(item.Detail.LanguageCode),
        DefaultLanguageName = item.DefaultLeaflet is null ? null : LanguageName(item.DefaultLeaflet.LanguageCode)
    };
}
