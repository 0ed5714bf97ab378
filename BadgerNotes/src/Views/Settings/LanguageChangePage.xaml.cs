/*
 * Code-behind for a XAML page whose constructor only loads its build-time-compiled markup.
 */
namespace BadgerNotes.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageChangePage
    {
        public LanguageChangePage()
        {
            InitializeComponent();
        }
    }
}
