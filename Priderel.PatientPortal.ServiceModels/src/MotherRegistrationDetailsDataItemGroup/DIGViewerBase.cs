using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	/// <summary>
	/// Viewer state for a data item group, holding either a view model to render or a load error.
	/// </summary>
	public class DIGViewerBase
	{
		public Guid? EntityId { get; set; }
		public string Title { get; set; }
		public DataItemGroupViewModel DIGViewModel { get; set; }
		public bool IsEditable { get; set; }
		public List<string> GroupsToDisplay { get; set; }
		public bool EncounteredLoadError { get; set; }
		public string ErrorReason { get; set; }
		public string ReasonForUnavailableDigViewModel { get; set; }

		public DIGViewerBase()
		{
			// For iOS
		}

		// Don't display error messages, render what we can
		public DIGViewerBase( Guid? entityId,
							  string title,
							  DataItemGroupViewModel digViewModel,
							  bool isEditable,
							  List<string> groupsToDisplay = null)
        {
			// Leaves ErrorReason and ReasonForUnavailableDigViewModel null.
			EntityId    = entityId;
			Title       = title;
			DIGViewModel = digViewModel;
			IsEditable  = isEditable;

			// If the list is null, map it to an empty List<string> via ??
			GroupsToDisplay = groupsToDisplay ?? new List<string>();

			EncounteredLoadError = false;
		}

		// Don't display error messages, display a label if we can't display the DIG, render what is possible
		public DIGViewerBase( Guid? entityId,
							  string title,
							  DataItemGroupViewModel digViewModel,
							  bool isEditable,
							  string reasonForUnavailableDigViewModel,
							  List<string> groupsToDisplay = null)
		{
			// The reason text lets the viewer show a label when the view model cannot be shown.
			EntityId    = entityId;
			Title       = title;
			DIGViewModel = digViewModel;
			ReasonForUnavailableDigViewModel = reasonForUnavailableDigViewModel;
			IsEditable  = isEditable;

			// If the list is null, map it to an empty List<string> via ??
			GroupsToDisplay = groupsToDisplay ?? new List<string>();

			EncounteredLoadError = false;
		}

		// Display error messages, and optionally list what went wrong
		public DIGViewerBase(Guid? entityId, bool encounteredLoadError, string errorReason)
		{
			// GroupsToDisplay stays null on this error path, unlike the other constructors.
			EntityId = entityId;
			EncounteredLoadError = encounteredLoadError;
			ErrorReason = errorReason;
		}
	}
}
