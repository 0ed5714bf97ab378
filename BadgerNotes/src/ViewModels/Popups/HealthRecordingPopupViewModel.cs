/*
 * Reads a severity and a message from the navigation parameters and maps the severity to a message
 * type through the recordings helper. That type picks the popup's title, icon glyph and colour,
 * and the background is the same colour at one-tenth alpha. All display values are set once, on
 * arrival. The close command then goes back with isFromRecordingPopup set to true.
 */
using System.Globalization;
using System.Threading.Tasks;
using BadgerNotes.Converters;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Graphics;
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Popups;

/// <summary>
/// The server's answer to a health recording: its message under a title, icon and colour chosen by
/// the answer's severity, as the inbox shows the same kind of message. Closing it tells the
/// recording page below that it can close too.
/// </summary>
public class HealthRecordingPopupViewModel : AppBaseViewModel
{
    /// <summary>
    /// Maps the server's severity to the message type, which then chooses the title, icon and
    /// colour.
    /// </summary>
    private readonly IRecordingsHelper _recordingsHelper;

    private string _message;
    private string _severityTitle;
    private string _severityImage;
    private Color _severityColor;
    private Color _severityBackgroundColor;

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public string SeverityTitle
    {
        get => _severityTitle;
        set => SetProperty(ref _severityTitle, value);
    }

    /// <summary>
    /// The icon's glyph.
    /// </summary>
    public string SeverityImage
    {
        get => _severityImage;
        set => SetProperty(ref _severityImage, value);
    }

    public Color SeverityColor
    {
        get => _severityColor;
        set => SetProperty(ref _severityColor, value);
    }

    public Color SeverityBackgroundColor
    {
        get => _severityBackgroundColor;
        set => SetProperty(ref _severityBackgroundColor, value);
    }

    public DelegateCommand CloseCommand { get; }

    public HealthRecordingPopupViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        IRecordingsHelper recordingsHelper, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _recordingsHelper = recordingsHelper;

        // CloseAsync runs through InvokeAsync, and the button's enabled state follows CanExecute.
        CloseCommand = new DelegateCommand(async () => await InvokeAsync(CloseAsync)).ObservesCanExecute(() => CanExecute);
    }

    public override Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // A missing key leaves the severity at None and the message null, and does not throw. A
        // key that is present but holds a value of another type makes the cast throw.
        var severity = parameters.ContainsKey("recordingResponseSeverity") ? (Severity)parameters["recordingResponseSeverity"] : Severity.None;
        Message = parameters.ContainsKey("recordingResponseMessagey") ? (string)parameters["recordingResponseMessagey"] : null;

        // Only red and amber warnings get their own title and icon. Every other message type,
        // including whatever None maps to, gets the saved title and the info icon.
        var messageType = _recordingsHelper.MapSeverityToMessageType(severity);
        (SeverityTitle, SeverityImage) = messageType switch
        {
            MessageType.RedWarningReading => (AppResources.HealthRecordingSevereTitle, ResourceHelper.GetNamedResourceString("ExclamationCircle")),
            MessageType.AmberWarningReading => (AppResources.HealthRecordingWarningTitle, ResourceHelper.GetNamedResourceString("ExclamationTriangle")),
            _ => (AppResources.HealthRecordingSavedTitle, ResourceHelper.GetNamedResourceString("InfoCircle"))
        };
        // The message-type converter is called directly, not from a binding, and its result is
        // cast. It must therefore return a Color for each message type it is given.
        SeverityColor = (Color)new MessageTypeToColorConverter().Convert(messageType, typeof(Color), null, CultureInfo.CurrentCulture);
        // The background is the severity colour at alpha 0.1. For example, an opaque red becomes a
        // faint red tint behind the icon.
        SeverityBackgroundColor = SeverityColor.WithAlpha(0.1f);

        return Task.CompletedTask;
    }

    internal async Task CloseAsync()
    {
        Busy = true;
        // The page below receives isFromRecordingPopup = true in its navigation parameters.
        await Navigation.GoBackAsync(new NavigationParameters { { "isFromRecordingPopup", true } });
        Busy = false;
    }
}
