/*
 * Turns a block of hospital contact text into formatted text where each phone number is an
 * underlined, highlight-coloured tappable span that dials it. Lines are split on newlines, and
 * each line is cut around the regex matches, so text fragments and number links alternate. Tapping
 * a number runs MakeCallCommand, which opens a tel: URI. If parsing fails, the raw text is shown
 * unformatted.
 */
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prism.Ioc;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BadgerNotes.Converters
{
    public class HospitalNumbersConverter : IValueConverter
    {
        /// <summary>
        /// Bound to every number span's tap gesture, with the trimmed number as the command
        /// parameter.
        /// </summary>
        public Prism.Commands.DelegateCommand<string> MakeCallCommand { get; }
        private readonly ILogService _logService;

        public HospitalNumbersConverter(ILogService logService)
        {
            _logService = logService;
            MakeCallCommand = new Prism.Commands.DelegateCommand<string>(async phone => await MakeCallAsync(phone));
        }

        /// <summary>
        /// Lets XAML create the converter without arguments. The log service is then resolved from
        /// Prism's container, which must already be set up.
        /// </summary>
        public HospitalNumbersConverter()
        {
            _logService = ContainerLocator.Container.Resolve<ILogService>();
            MakeCallCommand = new Prism.Commands.DelegateCommand<string>(async phone => await MakeCallAsync(phone));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var formattedString = new FormattedString();

            if (value == null)
            {
                // Relies on the implicit string-to-FormattedString conversion to show the
                // localized no-contacts message.
                formattedString = AppResources.NoHospitalContactsFound;
            }
            else
            {
                string returnedPhoneNumbers = value as string;

                try
                {
                    // Matches an optional plus followed by 8 to 16 digits or spaces, so trailing
                    // or leading spaces can be part of a match.
                    Regex regexPhoneNumbers = new(@"\+?[\d\s]{8,16}");
                    foreach (var phone in returnedPhoneNumbers.Split('\n'))
                    {
                        // Example: the line "Ward A +44 1234 567890 ext" matches "+44 1234 567890
                        // " and splits into "Ward A " and "ext".
                        var regSplit = regexPhoneNumbers.Split(phone);

                        if (regSplit == null || regSplit.Length == 0)
                        {
                            formattedString.Spans.Add(new Span { Text = phone + "\n" });
                            continue;
                        }

                        var regPhones = regexPhoneNumbers.Matches(phone);

                        // j indexes the next unused match. A line has one more fragment than
                        // matches, so the last fragment finds j equal to the count.
                        int j = 0;
                        foreach (var r in regSplit)
                        {
                            formattedString.Spans.Add(new Span { Text = r + " " });

                            // Continuing the example, "Ward A " is followed by the link "+44 1234
                            // 567890" and a space, while "ext" is followed by a newline.
                            if (j != regPhones.Count)
                            {
                                var phoneText = regPhones[j].Value.Trim(' ');
                                var hyperlinkSpan = new Span
                                {
                                    Text = phoneText,
                                    TextDecorations = TextDecorations.Underline,
                                    TextColor = ResourceHelper.GetNamedResourceColor("Highlight")
                                };
                                hyperlinkSpan.GestureRecognizers.Add(new TapGestureRecognizer
                                {
                                    Command = MakeCallCommand,
                                    CommandParameter = phoneText
                                });
                                formattedString.Spans.Add(hyperlinkSpan);
                                formattedString.Spans.Add(new Span { Text = " " });
                                j++;
                            }
                            else
                            {
                                formattedString.Spans.Add(new Span { Text = "\n" });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _logService.LogExceptionAsync("Hospital numbers converters", e, false);
                    // Any failure discards the spans built so far and falls back to the raw text,
                    // again through the implicit string conversion.
                    formattedString = returnedPhoneNumbers;
                }
            }

            return formattedString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        private async Task MakeCallAsync(string number)
        {
            // The tel: scheme hands the number to the platform dialer.
            await Launcher.OpenAsync("tel:" + number);
        }
    }
}
