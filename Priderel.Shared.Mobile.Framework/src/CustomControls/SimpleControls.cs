using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls
{
    /// <summary>
    /// An entry drawn without the platform's border; ShowDoneButton asks the phone's keyboard for
    /// a Done key.
    /// </summary>
    public class BorderlessEntry : Entry
    {
        public static readonly BindableProperty ShowDoneButtonProperty = BindableProperty.Create(nameof(ShowDoneButton), typeof(bool), typeof(BorderlessEntry));

        public bool ShowDoneButton { get => (bool)GetValue(ShowDoneButtonProperty); set => SetValue(ShowDoneButtonProperty, value); }
    }

    /// <summary>
    /// The app's card: a frame that casts a shadow while HasShadow is set.
    /// </summary>
    public class FrameWithShadow : Frame
    {
    }

    /// <summary>
    /// A scroll view; AlwaysBounce lets the content bounce even when it fits (a phone setting).
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty AlwaysBounceProperty = BindableProperty.Create(nameof(AlwaysBounce), typeof(bool), typeof(CustomScrollView));

        public bool AlwaysBounce { get => (bool)GetValue(AlwaysBounceProperty); set => SetValue(AlwaysBounceProperty, value); }
    }

    /// <summary>
    /// Content that acts as one button: a tap runs Command with CommandParameter when it can run.
    /// </summary>
    public class StackButton : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(StackButton));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(StackButton));

        public StackButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (Command?.CanExecute(CommandParameter) == true)
                        Command.Execute(CommandParameter);
                })
            });
        }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    }
}
