/*
 * Downloads the PDF named by the navigation parameters into a Stream that the page binds to. That
 * stream is disposed when the view model is destroyed. A null download result counts as failure:
 * after the error popup, the page navigates back by itself.
 */
using System.IO;
using System.Threading.Tasks;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// Shows a PDF from an address outside the app ("pdfUrl") under its title ("pdfTitle"). A
/// document that cannot be downloaded is reported and the page closes.
/// </summary>
public class PdfViewerPageViewModel : AppBaseViewModel
{
    private readonly IHttpService _httpService;

    /// <summary>
    /// Owned by this view model: set from the download and disposed in Destroy.
    /// </summary>
    private Stream _pdfDocumentStream;

    public Stream PdfDocumentStream
    {
        get => _pdfDocumentStream;
        set => SetProperty(ref _pdfDocumentStream, value);
    }

    public DelegateCommand BackCommand { get; }

    public PdfViewerPageViewModel(IBaseServiceContainer baseServiceContainer,
                                  ILogService logService,
                                  IAuthService authService,
                                  IHttpService httpService,
                                  IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _httpService = httpService;

        BackCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync());
        }).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The title is taken before the download and does not depend on whether the download
        // succeeds.
        Title = parameters.GetValue<string>("pdfTitle");

        await InvokeAsync(async () =>
        {
            Busy = true;
            PdfDocumentStream = await _httpService.DownloadExternalFile((string)parameters["pdfUrl"], GetCurrentCancellationToken());
            // Busy is cleared before the result is checked, so it is false on both the success and
            // failure paths.
            Busy = false;

            if (PdfDocumentStream is null)
            {
                await PopupService.ShowInformationPopup(AppResources.PdfLoadingError);
                await Navigation.GoBackAsync();
            }
        });

        await base.OnNavigatedToNewAsync(parameters);
    }

    public override void Destroy()
    {
        // Disposing releases the downloaded data. Setting the property to null afterwards drops
        // the page's reference and raises the change notice.
        PdfDocumentStream?.Dispose();
        PdfDocumentStream = null;
        base.Destroy();
    }
}
