/*
 * Backs the tutorial video page with two commands: one navigates back, and the other opens the
 * tutorial address, built from the HTTP service's base URL, through the inherited OpenLink. Both
 * run inside InvokeAsync and are enabled only while CanExecute is true.
 */
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The tutorial videos: the maternity tutorial plays in the browser from the portal; the baby
/// diary one is still to come.
/// </summary>
public class TutorialVideoPageViewModel : BaseExternalLinkViewModel
{
    private readonly IHttpService _httpService;

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand PlayTutorialCommand { get; }

    public TutorialVideoPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IHttpService httpService,
        IBrowser browser,
        IDeviceInfo deviceInfo,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _httpService = httpService;

        CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await Navigation.GoBackAsync()))
            .ObservesCanExecute(() => CanExecute);
        // The path is appended straight onto BaseUrl with no separator added, so BaseUrl must end
        // in "/"; a base ending in "/" gives an address ending in "/Help/Tutorial".
        PlayTutorialCommand = new DelegateCommand(async () => await InvokeAsync(() => OpenLink($"{_httpService.BaseUrl}Help/Tutorial")))
            .ObservesCanExecute(() => CanExecute);
    }
}
