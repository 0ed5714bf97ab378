/*
 * A new arrival, or a Back navigation carrying "pageRefresh", runs LoadDataAsync. It asks the
 * questionnaire service what is available for the current entity and keeps only the editable
 * questionnaires, each wrapped in a FeedbackListModel. HasError, IsRefreshing and the list decide
 * together whether the list or the empty message shows. Each of their setters raises both
 * visibility properties, so the two never go stale. Choosing an item opens the modify page with
 * the chosen model itself as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Models.Feedback;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The feedback questionnaires of the selected care record that the patient can fill in now: those
/// available and not yet sent. The list is read again when a sent questionnaire comes back with
/// "pageRefresh".
/// </summary>
public class FeedbackListPageViewModel : AppBaseViewModel
{
    private readonly IQuestionnaireService _questionnaireService;

    private List<FeedbackListModel> _feedbackQuestionnaires = new();
    private bool _hasError;
    private bool _isRefreshing;

    public List<FeedbackListModel> FeedbackQuestionnaires
    {
        get => _feedbackQuestionnaires;
        set
        {
            if (SetProperty(ref _feedbackQuestionnaires, value))
            {
                RaiseListVisibility();
            }
        }
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
            {
                RaiseListVisibility();
            }
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set
        {
            if (SetProperty(ref _isRefreshing, value))
            {
                RaiseListVisibility();
            }
        }
    }

    /// <summary>
    /// Both this and the empty message are hidden while refreshing or after an error. Otherwise
    /// exactly one shows: for example, no error, not refreshing and zero items shows the empty
    /// message.
    /// </summary>
    public bool IsFeedbackListVisible => !HasError && !IsRefreshing && FeedbackQuestionnaires.Any();

    public bool IsNoQuestionnairesVisible => !HasError && !IsRefreshing && !FeedbackQuestionnaires.Any();

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand<FeedbackListModel> SelectCommand { get; }

    public FeedbackListPageViewModel(IBaseServiceContainer baseServiceContainer,
                                     ILogService logService,
                                     IAuthService authService,
                                     IQuestionnaireService questionnaireService,
                                     IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _questionnaireService = questionnaireService;

        CancelCommand = new DelegateCommand(async () =>
        {
            // Closes this page as a modal, with no result passed back.
            await InvokeAsync(() => Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } }));
        }).ObservesCanExecute(() => CanExecute);

        SelectCommand = new DelegateCommand<FeedbackListModel>(async feedback =>
        {
            await InvokeAsync(() => SelectFeedbackAsync(feedback));
        }).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // Any other arrival, such as a plain Back, keeps the list already shown.
        if (parameters.GetNavigationMode() == NavigationMode.New
            || (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("pageRefresh")))
        {
            // Hides both the list and the empty message until the load finishes.
            IsRefreshing = true;
            await InvokeAsync(LoadDataAsync);
            IsRefreshing = false;
        }

        await base.OnNavigatedToAsync(parameters);
    }

    internal async Task LoadDataAsync()
    {
        // The same id is used for the request and is stored in every list model.
        var entityId = GetCurrentEntityId();
        var available = await _questionnaireService.CheckAvailableQuestionnairesAsync(entityId, GetCurrentCancellationToken());

        // Only a null response counts as an error. A response with no questionnaires list gives an
        // empty list and shows the empty message.
        HasError = available is null;
        var questionnaires = available?.Questionnaires?.Where(questionnaire => questionnaire.IsEditable()).ToList() ?? new();
        // The third argument is true for every item but the last; for example, three
        // questionnaires give true, true, false.
        FeedbackQuestionnaires = questionnaires
            .Select((questionnaire, index) => new FeedbackListModel(questionnaire, entityId, index < questionnaires.Count - 1))
            .ToList();
    }

    internal async Task SelectFeedbackAsync(FeedbackListModel feedback)
    {
        // A null selection is ignored and Busy is never set.
        if (feedback is null)
        {
            return;
        }

        Busy = true;
        // The whole model is passed under "selectedFeedbackId", not just an id.
        await Navigation.NavigateAsync("FeedbackModifyPage", new NavigationParameters { { "selectedFeedbackId", feedback } });
        Busy = false;
    }

    private void RaiseListVisibility()
    {
        RaisePropertyChanged(nameof(IsFeedbackListVisible));
        RaisePropertyChanged(nameof(IsNoQuestionnairesVisible));
    }
}
