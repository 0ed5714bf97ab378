/*
 * Builds and shows one care-record report as a single HTML document that a view can bind through
 * HtmlContent. OnNavigatedToNewAsync reads the report model, the care record type and an optional
 * row id, and then runs LoadData. LoadData downloads the report, loads the offline report CSS and
 * assembles the page. With no row id it shows the whole report; with a row id it shows only the
 * hidden element whose id matches. ShowGridViewRowDetailsAsync opens another ReportPage with the
 * same model and type plus a row id, so the same class renders row details. A failed download,
 * missing CSS, missing row element or any thrown exception ends in an error popup and a navigation
 * back, and only whole-report loads log a view activity.
 */
using System.Text;
using HtmlAgilityPack;
using Prism.Commands;
using Prism.Navigation;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Reports;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;

namespace BadgerNotes.ViewModels.Reports
{
    public class ReportPageViewModel : AppBaseViewModel
    {
        // PRIVATE MEMBERS
        private readonly IFileService _fileService;
        private readonly IReportService _reportService;

        /// <summary>
        /// Set in OnNavigatedToNewAsync and read by LoadData and ShowGridViewRowDetailsAsync, so
        /// neither of them may run before navigation has supplied it.
        /// </summary>
        private ReportModel _reportModel;
        private CareRecordType _careRecordType;
        /// <summary>
        /// True only for the MaternityNotes record type; it is passed as the first argument to
        /// DownloadReportAsync.
        /// </summary>
        private bool _isMaternity;
        /// <summary>
        /// Captured at the start of each LoadData call from the current network access and not
        /// refreshed afterwards.
        /// </summary>
        private bool _isOnline;

        // PUBLIC PROPERTIES
        public DelegateCommand BackCommand { get; }
        
        private string _lastUpdated;
        public string LastUpdated
        {
            get => _lastUpdated;
            set => SetProperty(ref _lastUpdated, value);
        }

        private string _htmlContent;
        /// <summary>
        /// Holds the complete document from BuildReportHtmlDoc, including the style and script
        /// blocks, and not only the report body.
        /// </summary>
        public string HtmlContent
        {
            get => _htmlContent;
            set => SetProperty(ref _htmlContent, value);
        }

        // CONSTRUCTORS ///////////////////////////////////////////

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseServiceContainer"></param>
        /// <param name="logService"></param>
        /// <param name="authService"></param>
        /// <param name="fileService"></param>
        public ReportPageViewModel(IBaseServiceContainer baseServiceContainer,
            ILogService logService, IAuthService authService, IFileService fileService, IReportService reportService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _fileService = fileService;
            _reportService = reportService;

            // Runs through InvokeAsync and is enabled only while the base CanExecute allows it.
            BackCommand = new DelegateCommand(async () =>
            {
                await InvokeAsync(async () =>
                {
                    await NavigateBack();
                });
            }).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // Both keys are required here, and ShowGridViewRowDetailsAsync passes both when it
            // opens a row page.
            _reportModel = (ReportModel)parameters["reportModel"];
            _careRecordType = (CareRecordType) parameters["careRecordType"];
            _isMaternity = _careRecordType == CareRecordType.MaternityNotes;
            Guid? reportRowId = null;
            // Present only for a row-detail page; the as-cast gives null for a value that is not a
            // Guid, and the page then renders as a whole report.
            if (parameters.ContainsKey("reportRowId"))
                reportRowId = parameters["reportRowId"] as Guid?;

            await InvokeAsync(async () =>
            {
                // Runs before the base navigation call, so the page content is loaded before base
                // handling runs.
                await LoadData(reportRowId).ConfigureAwait(false);
            });

            await base.OnNavigatedToNewAsync(parameters);
        }

        public override void Destroy()
        {
            // Drops the reference to the possibly large HTML string before the base teardown.
            HtmlContent = null;

            base.Destroy();
        }

        /// <summary>
        /// Shows the glossary knibblet
        /// </summary>
        /// <param name="knibbletId"></param>
        public async Task OpenGlossaryAsync(Guid knibbletId)
        {
            Busy = true;

            // Opens the glossary as a modal popup with the tapped glossary id.
            NavigationParameters navParams = new()
            {
                { "glossaryItemId", knibbletId },
                { "useModalNavigation", true }
            };

            await Navigation.NavigateAsync("GlossarySectionPopup", navParams);

            Busy = false;
        }

        /// <summary>
        /// Shows the row tapped from a report that has a single row grid view
        /// </summary>
        public async Task ShowGridViewRowDetailsAsync(Guid rowId)
        {
            Busy = true;

            // Passes the current report model and type together with the row id, so the new page
            // downloads the same report again and shows only that row's element.
            NavigationParameters navParams = new()
            {
                { "reportRowId", rowId },
                { "reportModel", _reportModel },
                { "careRecordType",  _careRecordType },
            };

            await Navigation.NavigateAsync("ReportPage", navParams);

            Busy = false;
        }

        #region Methods

        /// <summary>
        /// Loads the data
        /// </summary>
        internal async Task LoadData(Guid? reportRowId)
        {
            Busy = true;

            try
            {
                // Only full internet access counts as online; any other access state is passed to
                // the download as offline.
                _isOnline = ConnectivityService.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;

                var report = await _reportService.DownloadReportAsync(_isMaternity, GetCurrentEntityId(), _reportModel.ReportTypeId,
                    _reportModel.ReportQueryId, _isOnline, GetCurrentCancellationToken());

                // A null report is logged, reported to the user, and the page leaves itself
                // without building any content.
                if (report is null)
                {
                    Logger.Error($"ReportPage.LoadData{_reportModel.Title}: error reading offline report");
                    await PopupService.ShowInformationPopup(AppResources.OpenReportError);

                    await NavigateBack();
                    return;
                }
                
                Title = report.Name;

                /* Get the report CSS */
                var localCss = await _fileService.GetOfflineFileAsync(ReportService.ReportRendererCssOfflineFileKeyAppOverride);

                // The report cannot be styled without the offline CSS file, so its absence ends
                // the load in the same way as a missing report.
                if (localCss is null)
                {
                    await PopupService.ShowInformationPopup(AppResources.OpenReportError);
                    Logger.Error($"ReportPage.LoadData{_reportModel.Title}: CSS file not found");
                    await NavigateBack();
                    return;
                }

                // Decodes the entire byte array as UTF-8 and wraps it in a style element that
                // comes before all report content.
                var cssTxt = Encoding.UTF8.GetString(localCss.Bytes, 0, localCss.Bytes.Length);
                var cssString = $"<style>{cssTxt}</style>";

                /* Build the final report HTML */
                var sb = new StringBuilder();
                sb.Append(cssString); // add the css to the html

                if (!reportRowId.HasValue) // this is a normal report (not a grid view expansion of a row)
                {
                    // Whole report: a creation line, then the table notice if the content has any
                    // table, then the full report HTML.
                    sb.Append($"<div class=\"createdOn\">This report was generated on {report.CreatedOnLocalFormatted}</div>");
                    var notice = BuildUserInstructions(report.HtmlContent);
                    if (notice is not null)
                        sb.Append(notice);

                    sb.Append(report.HtmlContent); // this is the report content that the renderer has split into a hidden element
                }
                else // this is a grid view expansion
                {
                    // Row detail: the hidden element's inner HTML is used; an empty or whitespace
                    // result throws, and the catch below turns that into a popup and a navigation
                    // back.
                    var gridViewElementHtml = GetHiddenReportElement(reportRowId.Value, report.HtmlContent);
                    if (string.IsNullOrWhiteSpace(gridViewElementHtml))
                        throw new ApplicationException($"Hidden report element missing for report id {_reportModel.ReportTypeId};" +
                                                       $" hidden element id: {reportRowId}");

                    var notice = BuildUserInstructions(gridViewElementHtml); // add the usage notice if there are tables in the content

                    if (notice is not null)
                        sb.Append(notice);

                    sb.Append(gridViewElementHtml);
                    // Replaces the report name set above as the page title.
                    Title = "Details";
                }

                var reportContentHtml = sb.ToString();
                HtmlContent = BuildReportHtmlDoc(reportContentHtml);

                // log activity, but not if this is a grid view row load
                if (!reportRowId.HasValue)
                {
                    object data;
                    // Maternity notes log a maternity event; every other record type logs a baby
                    // care record event, which needs the report's ReportQueryId.
                    if (_careRecordType == CareRecordType.MaternityNotes)
                    {
                        data = new MaternityReportViewEvent(report.ReportTypeId, report.Version);
                    }
                    else
                    {
                        var dataId = report.ReportQueryId!.Value;
                        data = new BabyCareRecordReportViewEvent(report.ReportTypeId, report.Version, report.ReportDate, dataId);
                    }

                    await LogService.LogActivityAsync(ActivityType.ReportView, data);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is logged under an operation id that includes the
                // report title, then shown to the user before navigating back.
                var opId = $"ReportPage.LoadData{_reportModel.Title}";
                await LogService.LogExceptionAsync(opId, ex);
                await PopupService.ShowInformationPopup(AppResources.OpenReportError);
                await NavigateBack();
            }

            // The early returns above skip this line, but NavigateBack itself ends by setting Busy
            // to false.
            Busy = false;
        }

        /// <summary>
        /// Goes back to the previous page
        /// </summary>
        internal async Task NavigateBack()
        {
            Busy = true;

            await Navigation.GoBackAsync();

            Busy = false;
        }
        
        /// <summary>
        /// Returns the landscape and tap notice when the parsed HTML contains at least one table
        /// element anywhere, and null otherwise.
        /// </summary>
        private string BuildUserInstructions(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            if (doc.DocumentNode.Descendants("table").Any()) // render report help notice
                return "<div class=\"notice\">For the best user experience, please rotate your phone to landscape mode. Click on the table rows below to view more details about each event.</div>";

            return null;
        }

        /// <summary>
        /// Finds the element by XPath on its id attribute and returns its inner HTML, not the
        /// element itself; the Guid is formatted in its default lowercase hyphenated form, so the
        /// id in the report must match that text exactly.
        /// </summary>
        private string GetHiddenReportElement(Guid elementId, string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            return doc.DocumentNode.SelectSingleNode($"//*[@id='{elementId}']").InnerHtml;
        }

        /// <summary>
        /// Wraps the body in a fixed HTML shell; doubled braces are literal braces in the
        /// interpolated string and doubled quotes are literal quotes. The two script functions
        /// navigate to a URL that ends with a row id or a glossary id.
        /// </summary>
        private string BuildReportHtmlDoc(string bodyContent)
        {
            var finalHtml = $@"<html>
                                    <head>
                                        <meta name=""viewport"" content=""width=device-width, initial-scale=1.0, minimum-scale=0.8"" />
                                        <style>
                                            body {{ }}
                                            a {{ color: #0079BA; }}
                                            p {{ padding: 0px; }}
                                            .createdOn {{
                                                padding:10px 10px 20px 10px;
                                                color:#727272;
                                                font-family:Arial;
                                                font-size:10pt;
                                                text-align:center;
                                            }}
                                            .notice {{
                                                padding:10px 10px 20px 10px;
                                                color:#4f4f4f;
                                                font-family:Arial;
                                                font-weight:800;
                                                font-size:11pt;
                                                text-align:center;
                                            }}
                                        span.patPortalRptRenderer-clickable {{
                                        color: #EE1470;
                                        }}
                                        </style>
                                    </head>
                                    <body style=""margin:0px;padding-top:0px;"">
                                        {bodyContent}

                                        <script type=""text/javascript"">
                                            function GridViewOpenRow(id)
                                            {{
                                                window.location=""http://CSharp.GridViewOpenRow.rowId"" + id;
                                            }}

                                            function OpenGlossary(id)
                                            {{
                                                window.location=""http://CSharp.OpenGlossary.knibbletId"" + id;
                                            }}
                                        </script>
                                    </body>
                                </html>";
            return finalHtml;
        }

        #endregion
    }
}
