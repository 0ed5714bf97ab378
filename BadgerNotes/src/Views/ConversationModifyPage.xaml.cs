/*
 * Code-behind for a XAML page that adds no logic beyond loading its markup.
 */
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms;
using CommunityToolkit.Maui.Core;

namespace BadgerNotes.Views;

public partial class ConversationModifyPage : ContentPage
{
    public ConversationModifyPage()
    {
        // Without this call the XAML-declared controls are never created.
        InitializeComponent();
    }
}
