namespace Priderel.Shared.Mobile.Framework.Helpers
{
    /// <summary>
    /// Implemented by the phone's platform code.
    /// </summary>
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }

    /// <summary>
    /// Implemented by the phone's platform code.
    /// </summary>
    public interface IStatusBarHelper
    {
        void HideStatusBar();

        void ShowStatusBar();
    }
}
