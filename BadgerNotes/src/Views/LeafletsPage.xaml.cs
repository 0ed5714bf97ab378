/*
 * Code-behind for a MAUI page that loads its XAML content and, on Prism teardown, removes the
 * behaviors attached to SearchTitleViewTerm.
 */
using Prism.Events;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class LeafletsPage : Microsoft.Maui.Controls.ContentPage, Prism.Navigation.IDestructible
{
	public LeafletsPage(IEventAggregator eventAggregator)
	{
        InitializeComponent();
    }

    public void Destroy()
    {
        // Nothing is cleared when the element or its Behaviors collection is null.
        SearchTitleViewTerm?.Behaviors?.Clear();
    }
}
