namespace BadgerNotes.CustomControls;

/// <summary>
/// The baby-diary video player: a plain view holding the stream address and the token that
/// authorises it. It draws nothing itself; on Android MauiVideoHandler plays the stream once both
/// values are set.
/// </summary>
public class CustomVideoView : View
{
    public static readonly BindableProperty VideoStreamUrlProperty =
        BindableProperty.Create(nameof(VideoStreamUrl), typeof(string), typeof(CustomVideoView));

    public static readonly BindableProperty TokenProperty =
        BindableProperty.Create(nameof(Token), typeof(string), typeof(CustomVideoView));

    public string VideoStreamUrl
    {
        get => (string)GetValue(VideoStreamUrlProperty);
        set => SetValue(VideoStreamUrlProperty, value);
    }

    public string Token
    {
        get => (string)GetValue(TokenProperty);
        set => SetValue(TokenProperty, value);
    }
}
