/*
 * Turns a bound string holding simple HTML into a FormattedString for a Label, with one span per
 * text node. Anchor text is drawn as bold, underlined, tappable links, and text inside i tags is
 * drawn in italics. Tapping a link runs LaunchUrlCommand with the anchor's href, which hands it to
 * OpenUrlAsync to open in the browser. Services come either from the constructor arguments or,
 * with the parameterless constructor, from Prism's container. If the text has no href or i tag
 * markers, or building the spans throws, the raw string is shown unchanged.
 */
using BadgerNotes.Helpers;
using BadgerNotes.Services.Core.Interfaces;
using Microsoft.Extensions.Primitives;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading.Tasks;
using Priderel.Shared.Mobile.Framework.Popup;
using BadgerNotes.Resources.Strings;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using System.Reflection.Metadata;
using System.Diagnostics.Metrics;


namespace BadgerNotes.Converters
{
    public class HtmlHyperLinkLabelConverter : IValueConverter
    {
        private readonly IPreferences _preferences;
        private readonly ILogService _logService;
        private readonly IBrowser _browser;
        private readonly IPopupService _popupService;

        /// <summary>
        /// One command is shared by every link span that Convert builds. Its parameter is the href
        /// of the tapped anchor, or an empty string when the anchor has no href.
        /// </summary>
        public DelegateCommand<string> LaunchUrlCommand { get; }
        public HtmlHyperLinkLabelConverter(IPreferences preferences, ILogService logService, IBrowser browser, IPopupService popupService)
        {
            _preferences = preferences;
            _logService = logService;
            _browser = browser;
            _popupService = popupService;
            LaunchUrlCommand = new DelegateCommand<string>(async (url) => await OpenUrlAsync(url));
            _browser = browser;
        }

        /// <summary>
        /// Resolves the same four services from Prism's ContainerLocator so the converter can be
        /// created without arguments. The container must already be set up when this runs.
        /// </summary>
        public HtmlHyperLinkLabelConverter()
        {
            _preferences = ContainerLocator.Current.Resolve<IPreferences>();
            _logService = ContainerLocator.Current.Resolve<ILogService>();
            _browser = ContainerLocator.Current.Resolve<IBrowser>();
            _popupService = ContainerLocator.Current.Resolve<IPopupService>();
            LaunchUrlCommand = new DelegateCommand<string>(async (url) => await OpenUrlAsync(url));
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value yields null, so the Label gets no text.
            if (Equals(value, null))
                return null;

            string text = value as string;
            FormattedString formattedText = new FormattedString();

            // Only these three markers switch on HTML parsing. Text with other tags but none of
            // these, such as bold tags alone, is shown raw with the tags visible.
            if (text.Contains("href") || text.Contains("<i>") || (text.Contains("</i>")))
            {
                try
                {
                    HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
                    document.LoadHtml(text);

                    // Each text node becomes one span, in document order, and only its direct
                    // parent's tag decides its style. For example, "See <a href='u'>site</a> now"
                    // gives three spans: "See ", a link "site" that taps to u, and " now". Text
                    // nested one level deeper, such as bold text inside a link, gets the plain
                    // style.
                    foreach (HtmlAgilityPack.HtmlNode textNode in document.DocumentNode.SelectNodes("//text()"))
                    {
                        if (textNode.ParentNode.Name == "a")
                        {
                            //its a url
                            string url = textNode.ParentNode.GetAttributeValue("href", string.Empty);

                            Span linkSpan = new Span
                            {
                                Text = textNode.InnerText,
                                TextColor = ResourceHelper.GetNamedResourceColor("Highlight"),
                                FontAttributes = FontAttributes.Bold,
                                TextDecorations = TextDecorations.Underline
                            };
                            // Tapping this span passes this anchor's href to LaunchUrlCommand.
                            linkSpan.GestureRecognizers.Add(new TapGestureRecognizer { Command = LaunchUrlCommand, CommandParameter = url });
                            formattedText.Spans.Add(linkSpan);
                        }
                        else if(textNode.ParentNode.Name == "i")
                        {

                            //make italic
                            formattedText.Spans.Add(new Span
                            {
                                Text = textNode.InnerText,                             
                                TextColor =ResourceHelper.GetNamedResourceColor("LabelColour"),
                                FontAttributes = FontAttributes.Italic
                            });
                            continue;

                        }
                        else
                        {
                            formattedText.Spans.Add(new Span
                            {
                                Text = textNode.InnerText,
                                TextColor = ResourceHelper.GetNamedResourceColor("LabelColour"),
                                FontAttributes = FontAttributes.None
                            });
                            continue;
                        }
                    }

                }
                catch (Exception ex)
                {
                    _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
                    // When anything in the try block throws, the partly built spans are discarded.
                    // The whole string, tags included, is then shown through the implicit
                    // string-to-FormattedString conversion.
                    formattedText = text;
                }
            }
            else
                formattedText = text;

            return formattedText;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// On Android the "OutofProcessActivity" preference is set to true before the browser
        /// opens. It is cleared again here only if the browser fails to open.
        /// </summary>
        async Task OpenUrlAsync(string url)
        {
            if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.Android)
                _preferences.Set("OutofProcessActivity", true);

            try
            {
                // Any exception thrown while opening is handled below, where the Android flag is
                // also reset.
                await _browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
               
            }
            catch (Exception ex)
            {

                if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.Android)
                    _preferences.Set("OutofProcessActivity", false);

                // The user is told first, and the URL is then attached to the exception's Data
                // before logging. Nothing runs after the final await, so ConfigureAwait(false)
                // there affects no later UI work.
                await _popupService.ShowInformationPopup(AppResources.ErrorOpeningBrowser);
                ex.Data.Add("Url", url);
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod() + " Failed to open browser.", ex).ConfigureAwait(false);
            }

        }
    }
}
