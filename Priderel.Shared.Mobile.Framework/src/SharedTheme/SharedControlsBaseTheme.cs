/*
 * Defines a Xamarin.Forms resource dictionary whose entries are declared in the paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Priderel.Shared.Mobile.Framework.SharedTheme
{
    [XamlFilePath("SharedTheme/SharedControlsBaseTheme.xaml")]
    public partial class SharedControlsBaseTheme : ResourceDictionary
    {
        public SharedControlsBaseTheme()
        {
            // Loads the XAML-declared resources into this dictionary on construction.
            InitializeComponent();
        }
    }
}
