/*
 * Gives SharedControlsBaseTheme a way to fill itself from its own XAML at run time through the
 * Xamarin.Forms XAML loader.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Priderel.Shared.Mobile.Framework.SharedTheme
{
    public partial class SharedControlsBaseTheme : ResourceDictionary
    {
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsBaseTheme>(this, typeof (SharedControlsBaseTheme));
        }
    }
}
