// Stands in for Mopups' PopupPage and MoveAnimation (Mopups package, not served here): a ContentPage
// shown on MopupService's popup stack instead of the window; the animation is kept as data, nothing is drawn.
namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public bool HasSystemPadding { get; set; } = true;

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public Animations.MoveAnimation Animation { get; set; }

        // The back button closes the popup (MopupService pops it) unless a popup answers true here.
        protected override bool OnBackButtonPressed() => false;
    }
}

namespace Mopups.Animations
{
    public enum MoveAnimationOptions { Bottom }

    public class MoveAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}
