/*
 * Code-behind for a MAUI page; the constructor loads its XAML-defined layout.
 */
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views.FriendsAndFamily
{
    public partial class FriendsAndFamilyPage : ContentPage
    {
        public FriendsAndFamilyPage()
        {
            InitializeComponent();
        }
    }
}
