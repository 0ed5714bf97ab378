/*
 * Lets a diary entry on the timeline open the diary page. The owning view supplies ViewParams, and
 * the command copies that entry's keys and titles into the parameters DiaryPageViewModel reads on
 * arrival.
 */
using System.Threading.Tasks;
using BadgerNotes.CustomControls;
using BadgerNotes.Enums;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
	/// <summary>
	/// Timeline entry for a week's diary and photo; opens the diary page for the entry the owning
	/// view shows.
	/// </summary>
	public class DiaryViewModel : AppBaseViewModel, ITimelineEntryViewModel
	{
		public DelegateCommand ViewDiaryCommand { get; }

		/// <summary>
		/// Stays null until the owning view sets it, and ViewDiaryAsync reads it without a check.
		/// It must be set before the command can run.
		/// </summary>
		public ITimelineEntryView ViewParams { get; set; } = default!;

		public DiaryViewModel(
			IBaseServiceContainer baseServiceContainer,
			ILogService logService,
			IAuthService authService,
			IAnalyticsLogger analyticsLogger)
			: base(baseServiceContainer, logService, authService, analyticsLogger)
		{
			ViewDiaryCommand = new DelegateCommand(async () => { await InvokeAsync(ViewDiaryAsync); }).ObservesCanExecute(() => CanExecute);
		}

		internal async Task ViewDiaryAsync()
		{
			Busy = true;

			var entry = ViewParams.EntryModel;
			// The title joins descriptor and number and trims the result. For example, "Week" and
			// "12" give "Week 12", while an empty number leaves just "Week" with no trailing
			// space.
			var navParams = new NavigationParameters
			{
				{ "selectedEntityId", ViewParams.PregnancyEntityId },
				{ "selectedBabyEntityId", ViewParams.BabyEntityId },
				{ "timelineType", ViewParams.TimelineType },
				{ "carePlanEntryNumber", entry.EntryNumberKey },
				{ "viewTitle", $"{entry.EntryDescriptor} {entry.EntryNumberDisplay}".Trim() },
				{ "viewSubTitle", AppResources.DiaryEntry },
				{ "useModalNavigation", true }
			};

			// The view is logged, and awaited, before the navigation starts.
			await LogService.LogActivityAsync(ActivityType.ViewLoad, new MotherTimelineEntryViewEvent(TimelineEntryItemType.DiaryEntry.ToString(), entry.EntryNumberKey, entry.TimelineDate.StartDateUtc, entry.TimelineDate.EndDateUtc), true);
			await Navigation.NavigateAsync("DiaryPage", navParams);

			Busy = false;
		}
	}
}
