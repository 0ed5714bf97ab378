using Mopups.Pages;

namespace BadgerNotes.Views.Popups;

public partial class CareRecordSelectPopup : PopupPage
{
	/// <summary>
	/// The new care records and the close button come from bindings supplied by a view model.
	/// </summary>
	public CareRecordSelectPopup()
	{
		InitializeComponent();
	}
}
