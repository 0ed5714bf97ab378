/*
 * Backs an appointment entry on the timeline; its command opens the appointment detail page.
 * ViewAppointmentAsync checks connectivity, builds navigation parameters with the keys the detail
 * page reads, logs a view activity and then navigates.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.CustomControls;
using BadgerNotes.Enums;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
	public class AppointmentViewModel : AppBaseViewModel, ITimelineEntryViewModel
	{
		public DelegateCommand<TimelineEntryItemDisplayModel> ViewAppointmentCommand { get; }

		/// <summary>
		/// Must be assigned before the command runs, since it supplies the pregnancy entity id.
		/// </summary>
		public ITimelineEntryView ViewParams { get; set; } = default!;

		public AppointmentViewModel(
			IBaseServiceContainer baseServiceContainer,
			ILogService logService,
			IAuthService authService,
			IAnalyticsLogger analyticsLogger)
			: base(baseServiceContainer, logService, authService, analyticsLogger)
		{
			ViewAppointmentCommand = new DelegateCommand<TimelineEntryItemDisplayModel>(async (TimelineEntryItemDisplayModel item) => { await InvokeAsync(() => ViewAppointmentAsync(item)); }).ObservesCanExecute(() => CanExecute);
		}

		internal async Task ViewAppointmentAsync(TimelineEntryItemDisplayModel appointment)
		{
			Busy = true;

			// When offline, a warning popup is shown, Busy is cleared and no navigation or logging
			// happens.
			if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
			{
				await PopupService.ShowInformationPopup(AppResources.AppointmentOfflineWarning, null, true);
				Busy = false;
				return;
			}

			var navParams = new NavigationParameters
			{
				{ "selectedEntityId", ViewParams.PregnancyEntityId },
				{ "selectedAppointmentId", appointment.AppointmentId },
				{ "viewTitle", $"{appointment.EntryDescriptor} {appointment.EntryNumberDisplay}" },
				{ "viewSubTitle", AppResources.BookedAppointment },
				{ "useModalNavigation", true }
			};

			// The view is logged before navigating, with the entry type, key and date range of the
			// timeline item.
			await LogService.LogActivityAsync(ActivityType.ViewLoad, new MotherTimelineEntryViewEvent(TimelineEntryItemType.Appointment.ToString(), appointment.EntryNumberKey, appointment.TimelineDate.StartDateUtc, appointment.TimelineDate.EndDateUtc), true);
			await Navigation.NavigateAsync("AppointmentDetailPage", navParams);

			Busy = false;
		}
	}
}
