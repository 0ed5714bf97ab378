/*
 * Base view model for the app's pages. It sends exceptions to the log service, tagged with the
 * current user's selected entity ID when the credentials can be read. It also offers title
 * truncation and a blocking lookup of the current entity ID. Failures while logging go to the
 * analytics logger and are never rethrown.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.Extensions;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;

namespace BadgerNotes.ViewModels.BaseViewModels;

public class AppBaseViewModel : BaseViewModel
{
    private readonly ILogService _logService;
    private readonly IAuthService _authService;
    private readonly IAnalyticsLogger _analyticsLogger;

    protected ILogService LogService => _logService;

    protected IAuthService AuthService => _authService;

    public AppBaseViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer)
    {
        _logService = logService;
        _authService = authService;
        _analyticsLogger = analyticsLogger;

        // The managed exception message comes from the app's string resources and replaces
        // whatever the base class set.
        ManagedExceptionMessage = AppResources.ManagedExceptionMessage;
    }


    protected override async Task LogExceptionToExternalProvider(string errorMessage, Exception ex, Guid? userId = null, Guid? contextId = null)
    {
        try
        {
            // The user stays null if the credentials call throws or returns nothing, and the
            // exception is then logged without an entity ID.
            IMobileUser user = null;

            try
            {
                user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A credentials failure is recorded separately so the original exception still
                // gets logged below.
                _analyticsLogger.LogException(e);
            }

            if (Equals(user, null))
            {
                await LogService.LogExceptionAsync(errorMessage, ex).ConfigureAwait(false);
            }
            else
            {
                await LogService.LogExceptionAsync(errorMessage, ex, false,  user.SelectedEntityId).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            // Any failure in logging itself is recorded here so that reporting an error can never
            // raise a new one.
            _analyticsLogger.LogException(e);
        }
    }

    /// <summary>
    /// Titles longer than 30 characters are cut by the Truncate extension.
    /// </summary>
    protected string TruncateViewTitle(string title) => title.Truncate(30);


    protected Guid GetCurrentEntityId()
    {
        // Task.Run moves the awaited credentials call off the caller's synchronization context
        // before .Result blocks the calling thread. A failure surfaces wrapped in an
        // AggregateException.
        return Task.Run(async () =>
        {
            return await AuthService.GetCurrentUserCredentials();
        }).Result.SelectedEntityId;
    }
}
