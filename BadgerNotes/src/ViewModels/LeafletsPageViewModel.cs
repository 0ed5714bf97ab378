using System;
using System.Collections.Generic;
using System.Linq;
using BadgerNotes.Models.Shared;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.Commands;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.ViewModels;

/// <summary>
/// A leaflet library as one list: every leaflet under its headings, with a link to its
/// default-language version when it is shown translated.
/// </summary>
public class LeafletsPageViewModel : BaseLeafletsViewModel
{
    private List<LeafletItem> _leaflets = new();
    private List<GenericListViewGroup> _leafletKnibbletGroups;
    private string _subTitle;

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    /// <summary>
    /// One group, headed by the library's title; none until the library is read.
    /// </summary>
    public List<GenericListViewGroup> LeafletKnibbletGroups
    {
        get => _leafletKnibbletGroups;
        set => SetProperty(ref _leafletKnibbletGroups, value);
    }

    public bool IsLeafLetChanged
    {
        get => LeafletsDownloaded;
        set => LeafletsDownloaded = value;
    }

    /// <summary>
    /// The parameter is the id of the leaflet, or of its default-language version. Settable
    /// because the leaflet view binds it both ways.
    /// </summary>
    public DelegateCommand<string> OpenLeafletCommand { get; set; }

    public LeafletsPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, ILeafletService leafletService,
        ILanguageService languageService, IHttpService httpService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, leafletService, languageService, httpService, browser, deviceInfo, analyticsLogger)
    {
        OpenLeafletCommand = new DelegateCommand<string>(async id =>
        {
            var leaflet = Guid.TryParse(id, out var leafletId) ? _leaflets.FirstOrDefault(item => item.Id == leafletId || item.DefaultLeaflet?.Id == leafletId) : null;
            if (leaflet is not null)
            {
                await InvokeAsync(() => OpenLeafletAsync(leaflet, leafletId));
            }
        }).ObservesCanExecute(() => CanExecute);

        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(LeafletsDownloaded))
            {
                RaisePropertyChanged(nameof(IsLeafLetChanged));
            }
        };
    }

    protected override void ShowLeaflets(List<LeafletItem> items)
    {
        _leaflets = Leaves(items).ToList();
        LeafletKnibbletGroups = new List<GenericListViewGroup>
        {
            new(Title, _leaflets.Select(leaflet => new GenericListViewItem
            {
                Id = leaflet.Id,
                Title = leaflet.Title,
                Content = leaflet.Detail?.Description,
                Url = leaflet.Detail?.Url,
                HasCellSeparator = true,
                IsLocalized = leaflet.DefaultLeaflet is not null,
                LanguageName = leaflet.Detail is null ? null : LanguageName(leaflet.Detail.LanguageCode),
                DefaultLanguageItemId = leaflet.DefaultLeaflet?.Id ?? Guid.Empty,
                DefaultLanguageName = leaflet.DefaultLeaflet is null ? null : LanguageName(leaflet.DefaultLeaflet.LanguageCode),
                DefaultLanguageUrl = leaflet.DefaultLeaflet?.URL
            }).ToList())
        };
    }

    /// <summary>
    /// The leaflets under the headings, in the order the library lists them.
    /// </summary>
    private static IEnumerable<LeafletItem> Leaves(IEnumerable<LeafletItem> items) =>
        items.SelectMany(item => item.KnibbletType == (int)KnibbletType.Heading ? Leaves(item.Items ?? new List<LeafletItem>()) : new[] { item });
}
