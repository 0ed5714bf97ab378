/*
 * Mopups popup page whose whole layout comes from its paired XAML file.
 */
using Mopups.Pages;
using System.Runtime.CompilerServices;

namespace BadgerNotes.Views.Popups
{
    public partial class GlossarySectionPopup : PopupPage
    {
        public GlossarySectionPopup()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
