/*
 * Loads one questionnaire for the row the list passes in, shows its DIG view model as an editable
 * form, and sends the edited questionnaire back. OnNavigatedToNewAsync stores the row and calls
 * LoadDataAsync, which fetches the questionnaire into _model. SaveChangesAsync later reads both
 * _model and the row, so it depends on that load having succeeded. The form is made read-only when
 * the questionnaire reports it is not editable.
 */
using System.Threading.Tasks;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Feedback;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Questionnaire;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// Fills in one feedback questionnaire in an editable form and sends it, only while online and
/// only when its required answers are given; then goes back to the list with "pageRefresh".
/// </summary>
public class FeedbackModifyPageViewModel : BaseDigEditorViewModel
{
    private readonly IQuestionnaireService _questionnaireService;
    private QuestionnaireResponseModel _model;
    private FeedbackListModel _selectedFeedback;

    public FeedbackModifyPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        IQuestionnaireService questionnaireService, ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        _questionnaireService = questionnaireService;

        CancelCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync());
        }).ObservesCanExecute(() => CanExecute);

        // The save delegate is re-checked whenever FormHasChanges or CanExecute changes, so Save
        // stays disabled until an edit is made.
        SaveCommand = new DelegateCommand(async () => await InvokeAsync(SaveChangesAsync), () => FormHasChanges && CanExecute)
            .ObservesProperty(() => FormHasChanges)
            .ObservesProperty(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The list passes the whole questionnaire row under this key: the record's id and the
        // questionnaire's type.
        _selectedFeedback = (FeedbackListModel)parameters["selectedFeedbackId"];
        Title = _selectedFeedback.Title;

        // LoadDataAsync reads _selectedFeedback, so the row must be stored first.
        await InvokeAsync(LoadDataAsync);
        await base.OnNavigatedToNewAsync(parameters);
    }

    public override void Destroy()
    {
        _selectedFeedback = null;
        _model = null;
        base.Destroy();
    }

    internal async Task LoadDataAsync()
    {
        Busy = true;
        var cancellationToken = GetCurrentCancellationToken();

        _model = await _questionnaireService.GetQuestionnaireDetailsAsync(_selectedFeedback.Id, _selectedFeedback.QuestionnaireType, cancellationToken);

        // A missing model, container or DIG view model, or a cancelled load, leaves the form empty
        // and sets HasError; Busy is cleared either way.
        if (_model?.Container?.DIGViewModel != null && !cancellationToken.IsCancellationRequested)
        {
            // Drafts are kept per record and questionnaire.
            DigAutoSaveEntityId = $"{_selectedFeedback.Id}{_selectedFeedback.QuestionnaireType}";
            // Setting IsDigReadonly before mapping means the form fields are built already locked.
            IsDigReadonly = !_model.Container.Questionnaire.IsEditable();
            await MapDigToEForm(_model.Container.DIGViewModel, cancellationToken);
        }
        else
        {
            HasError = true;
        }

        Busy = false;
    }

    internal async Task SaveChangesAsync()
    {
        if (!IsFormValid())
            return;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.FeedbackSaveOfflineWarning);
            return;
        }

        Busy = true;
        // Copies the form's values back into the DIG view model inside _model, because _model as a
        // whole is what the update sends.
        MapEFormToDig(_model.Container.DIGViewModel);

        if (await _questionnaireService.UpdateQuestionnaireAntenatalCareDetailsAsync(_selectedFeedback.Id, _model))
        {
            // Clearing FormHasChanges before going back also disables SaveCommand.
            FormHasChanges = false;
            await Navigation.GoBackAsync(new NavigationParameters { { "pageRefresh", string.Empty } });
        }
        else
        {
            // On failure the page stays open with the user's edits, so they can try again.
            await PopupService.ShowInformationPopup(AppResources.FeedbackSaveErrorMessage);
        }

        Busy = false;
    }
}
