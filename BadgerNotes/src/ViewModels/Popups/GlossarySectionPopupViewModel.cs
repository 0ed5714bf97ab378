/*
 * Loads one glossary term by id when the popup is navigated to. If loading fails, it logs the
 * exception and shows a general error message instead. A failed load leaves GlossaryTerm unset and
 * fills ErrorText, which drives HasErrorText.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Glossary;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.ViewModels.Popups;

/// <summary>
/// One glossary term in a popup, read from the reference library. A term that has no text in its
/// language shows the English term's text, whose id the glossary passes on.
/// </summary>
public class GlossarySectionPopupViewModel : AppBaseViewModel
{
    private readonly IReferenceLibraryControllerService _referenceLibraryControllerService;

    private GlossaryTermModel _glossaryTerm;
    private string _errorText = string.Empty;

    public GlossaryTermModel GlossaryTerm
    {
        get => _glossaryTerm;
        set => SetProperty(ref _glossaryTerm, value);
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            if (SetProperty(ref _errorText, value))
            {
                RaisePropertyChanged(nameof(HasErrorText));
            }
        }
    }

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public DelegateCommand CloseCommand { get; }

    public GlossarySectionPopupViewModel(IBaseServiceContainer baseServiceContainer,
                                         ILogService logService,
                                         IAuthService authService,
                                         IReferenceLibraryControllerService referenceLibraryControllerService,
                                         IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _referenceLibraryControllerService = referenceLibraryControllerService;

        CloseCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } }));
        }).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        var termId = (Guid)parameters["glossaryItemId"];
        // GetValue gives Guid.Empty when the English id is absent, which turns off the fallback in
        // LoadTermAsync.
        var originalEnglishTermId = parameters.GetValue<Guid>("glossaryItemOriginalEnglishTermId");

        Busy = true;
        // Failures inside LoadTermAsync, including a term the library returns as null, end in the
        // catch. Busy is then still cleared and the base handler still runs.
        try
        {
            GlossaryTerm = await LoadTermAsync(termId, originalEnglishTermId);
        }
        catch (Exception ex)
        {
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
            ErrorText = AppResources.GlossaryErrorText;
        }

        Busy = false;
        await base.OnNavigatedToNewAsync(parameters);
    }

    private async Task<GlossaryTermModel> LoadTermAsync(Guid termId, Guid originalEnglishTermId)
    {
        // A null knibblet maps to a null term, which is turned into an exception here so that the
        // caller's catch shows the error text.
        var term = ToTerm(await _referenceLibraryControllerService.GetKnibbletAsync(new ClientKnibbletRequest(termId, ContentOptions.IncludeContent)))
                   ?? throw new InvalidOperationException($"Glossary term {termId} not found");

        // The fallback applies only when Content is null, empty or whitespace and an English id
        // was given. For example, a term with Content "" and a non-empty English id takes that
        // term's content, or null if that lookup also returns nothing.
        if (string.IsNullOrWhiteSpace(term.Content) && originalEnglishTermId != Guid.Empty)
        {
            term.OriginalEnglishTerm = ToTerm(await _referenceLibraryControllerService.GetKnibbletAsync(new ClientKnibbletRequest(originalEnglishTermId, ContentOptions.IncludeContent)));
            term.Content = term.OriginalEnglishTerm?.Content;
        }

        return term;
    }

    /// <summary>
    /// Maps id, title and HTML content, storing the HTML as Content unchanged.
    /// </summary>
    private static GlossaryTermModel ToTerm(Knibblet knibblet) => knibblet is null
        ? null
        : new GlossaryTermModel { TermId = knibblet.Id, Title = knibblet.Title, Content = knibblet.HTMLContent };
}
