/*
 * Shows one appointment, fetched by entity and appointment ids received through navigation, and
 * offers an action to add or view a blood pressure and urinalysis recording. On first arrival,
 * OnNavigatedToNewAsync reads the title and ids from the parameters and calls LoadData. On
 * returning to this page, OnNavigatedToAsync reloads, passing a flag when the returning page
 * reported a submission. LoadData picks the recording label, then sets Appointment on the main
 * thread, which raises the two visibility properties. AddRecording opens the recording page only
 * when the label is one of the two add or view resource strings.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
	public class AppointmentDetailPageViewModel : AppBaseViewModel
	{
		private readonly IAppointmentService _appointmentService;

		/// <summary>
		/// Set only on back navigation, and true only when the returning page passed the submitted
		/// key; LoadData then shows the "view" label instead of the "add" one.
		/// </summary>
		private bool _recordingSubmitted = false;

		public AppointmentModel? Appointment
		{
			get => _appointment;
			set
			{
				// Both visibility properties depend on Appointment, so they are re-raised only
				// when SetProperty reports an actual change.
				if (SetProperty(ref _appointment, value))
				{
					RaisePropertyChanged(nameof(IsAppointmentVisible));
					RaisePropertyChanged(nameof(IsAddReadingVisible));
				}
			}
		}
		private AppointmentModel? _appointment;

		public string? SubTitle
		{
			get => _subTitle;
			set => SetProperty(ref _subTitle, value);
		}
		private string? _subTitle;

		public bool HasError
		{
			get => _hasError;
			set
			{
				// HasError feeds IsAppointmentVisible, and IsAddReadingVisible builds on that, so
				// both are re-raised on a change.
				if (SetProperty(ref _hasError, value))
				{
					RaisePropertyChanged(nameof(IsAppointmentVisible));
					RaisePropertyChanged(nameof(IsAddReadingVisible));
				}
			}

		}
		private bool _hasError;

		public string? RecordingLabel
		{
			get => _recordingLabel;
			set => SetProperty(ref _recordingLabel, value);
		}
		private string? _recordingLabel;

		public bool IsAppointmentVisible => !HasError && !Busy && Appointment != null;

		/// <summary>
		/// The null-forgiving operator relies on IsAppointmentVisible having already required a
		/// non-null Appointment.
		/// </summary>
		public bool IsAddReadingVisible => IsAppointmentVisible && Appointment!.BloodPressureAndUrinalysisRecordingPromptEnabled;

		public DelegateCommand AddRecordingCommand { get; }

		public DelegateCommand BackCommand { get; }

		/// <summary>
		/// Both ids are set from navigation parameters, used by LoadData and passed on to the
		/// recording page.
		/// </summary>
		private Guid _entityId;
		private Guid _appointmentId;

		public AppointmentDetailPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IAppointmentService appointmentService, IAnalyticsLogger analyticsLogger)
			: base(baseServiceContainer, logService, authService, analyticsLogger)
		{
			_appointmentService = appointmentService;

			BackCommand = new DelegateCommand(async () => await NavigateBack()).ObservesCanExecute(() => CanExecute);
			AddRecordingCommand = new DelegateCommand(async () => await InvokeAsync(async () => await AddRecording())).ObservesCanExecute(() => CanExecute);
		}

		public override async Task OnNavigatedToAsync(INavigationParameters parameters)
		{
			// Only back navigation triggers a reload; other modes leave the loaded data as it is.
			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				_recordingSubmitted = false;

				// Only the presence of the key is checked, not its value.
				if (parameters.ContainsKey("bloodPressureUrinalysisSubmitted"))
				{
					_recordingSubmitted = true;
				}

				await InvokeAsync(async () => await LoadData(_recordingSubmitted).ConfigureAwait(false));
			}
		}

		public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
		{
			RaisePropertyChanged(nameof(IsAppointmentVisible));
			RaisePropertyChanged(nameof(IsAddReadingVisible));

			if (parameters.ContainsKey("viewTitle"))
			{
				Title = (string)parameters["viewTitle"];
			}

			if (parameters.ContainsKey("viewSubTitle"))
			{
				SubTitle = (string)parameters["viewSubTitle"];
			}

			// Both ids are required; if either is missing, nothing loads and the page shows the
			// error state.
			if (parameters.ContainsKey("selectedEntityId") && parameters.ContainsKey("selectedAppointmentId"))
			{
				_entityId = (Guid)parameters["selectedEntityId"];
				_appointmentId = (Guid)parameters["selectedAppointmentId"];

				await InvokeAsync(async () => await LoadData().ConfigureAwait(false));
			}
			else
			{
				HasError = true;
			}

			await base.OnNavigatedToNewAsync(parameters);

			// Raised again after loading and the base call so the bindings reflect the final
			// HasError and Busy values.
			RaisePropertyChanged(nameof(IsAppointmentVisible));
			RaisePropertyChanged(nameof(IsAddReadingVisible));
		}

		#region Internal methods

		internal async Task LoadData(bool recordingSubmitted = false)
		{
			AppointmentModel? appointment;

			var apptResponse = await _appointmentService.GetAppointmentAsync(_entityId, _appointmentId, GetCurrentCancellationToken()).ConfigureAwait(false);
			// A null response or an empty appointment list is treated as an error. Visibility is
			// raised explicitly because the HasError setter stays silent when the flag was already
			// true.
			if (apptResponse == null || !apptResponse.Container.Appointments.Any())
			{
				Busy = false;
				HasError = true;
				RaisePropertyChanged(nameof(IsAppointmentVisible));
				RaisePropertyChanged(nameof(IsAddReadingVisible));
				return;
			}

			// Only the first appointment in the container is shown.
			appointment = apptResponse.Container.Appointments.FirstOrDefault();

			// The label changes only when the prompt feature is enabled, and otherwise keeps its
			// previous value. For example, a shown prompt with recordingSubmitted true gives the
			// "view" text, and a prompt not yet shown gives the server's waiting text.
			if (appointment != null && appointment.BloodPressureAndUrinalysisRecordingPromptEnabled)
			{
				if (appointment!.ShowBloodPressureAndUrinalysisRecordingPrompt)
				{
					if (!recordingSubmitted)
					{
						RecordingLabel = AppResources.AddUrianalysisAndBloodPressureRecording;
					}
					else
					{
						RecordingLabel = AppResources.ViewUrianalysisAndBloodPressureRecording;
					}
				}
				else
				{
					RecordingLabel = appointment.BloodPressureUrinalysisPromptWaitingText;
				}
			}

			// Assigned through the main thread so that the change notifications it raises happen
			// there.
			DeviceService.BeginInvokeOnMainThread(() =>
			{
				Appointment = appointment;
			});
		}

		internal async Task AddRecording()
		{
			// A match is by string equality, so a waiting text or a null label does nothing.
			if (RecordingLabel == AppResources.AddUrianalysisAndBloodPressureRecording || RecordingLabel == AppResources.ViewUrianalysisAndBloodPressureRecording)
			{
				await AddUrinalysisAndBPRecording();
			}
		}

		internal async Task AddUrinalysisAndBPRecording()
		{
			if (ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
			{
				DeviceService.BeginInvokeOnMainThread(async () => { await PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly, null, true); });
				return;
			}

			// Navigation is queued on the main thread and not awaited, so Busy is cleared before
			// the new page opens.
			Busy = true;

			var navParams = new NavigationParameters
			{
				{ "bloodPressureUrinalysisDateTime", Appointment!.DatetimeUtcUrlSafe },
				{ "selectedEntityId", _entityId },
				{ "useModalNavigation", true }
			};

			DeviceService.BeginInvokeOnMainThread(async () => { await Navigation.NavigateAsync("AddUrinalysisAndBPRecordingPage", navParams); });

			Busy = false;
		}

		internal async Task NavigateBack()
		{
			Busy = true;

			var navParams = new NavigationParameters
			{
				{ "useModalNavigation", true }
			};

			await Navigation.GoBackAsync(navParams);

			Busy = false;
		}
		#endregion
	}
}
