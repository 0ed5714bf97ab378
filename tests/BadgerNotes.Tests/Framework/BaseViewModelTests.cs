/*
 * Checks BaseViewModel's shared behaviour through a private subclass that exposes its protected
 * members and records which arrival hooks Prism's OnNavigatedTo reaches. Each test builds a fresh
 * view model whose popup service and loggers write to this test's own popup stack and analytics
 * recorder, so the popups and exceptions it asserts on are only its own. The busy flag, guarded
 * work, cancellation token and navigation split are each driven directly. Their visible effects
 * are then checked: property-change order, logged exceptions, pushed popups and token state.
 */
using Priderel.Shared.Mobile.Framework;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Priderel.Shared.Mobile.Framework.Popup;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Navigation;

namespace BadgerNotes.Tests.Framework;

/// <summary>
/// What every view model gets from BaseViewModel: the busy gate, guarded work, its cancellation
/// token and the split of Prism's arrival call.
/// </summary>
[Collection(MauiCollection.Name)]
public class BaseViewModelTests
{
    /// <summary>
    /// Turns the protected InvokeAsync, GetCurrentCancellationToken and
    /// ReleaseCurrentCancellationToken into public members, and logs each overridden arrival hook
    /// into Calls so the order in which the base class calls them can be asserted.
    /// </summary>
    private sealed class ViewModel(IBaseServiceContainer services) : BaseViewModel(services)
    {
        public List<string> Calls { get; } = new();
        public Task Run(Func<Task> action) => InvokeAsync(action);
        public CancellationToken Token => GetCurrentCancellationToken();
        public void Release() => ReleaseCurrentCancellationToken();

        public override Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Calls.Add("new");
            return Task.CompletedTask;
        }

        public override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            Calls.Add("arrived");
            return Task.CompletedTask;
        }
    }

    private readonly FrameworkTestKit.TestPopups _popups = new();
    private readonly FrameworkTestKit.RecordingAnalytics _analytics = new();
    private readonly ViewModel _viewModel;

    /// <summary>
    /// EnsurePhone runs before anything else because the popup service and MAUI objects need an
    /// installed phone.
    /// </summary>
    public BaseViewModelTests()
    {
        FrameworkTestKit.EnsurePhone();
        _viewModel = new ViewModel(new BaseServiceContainer(null, new PopupService(null, _popups), new DeviceService(), Connectivity.Current,
            Preferences.Default, new EventTrackerService(_analytics), new LoggerService(_analytics)))
        {
            // The failure test expects exactly this text as the popup message, so it is set here
            // rather than left to any default.
            ManagedExceptionMessage = "Something went wrong"
        };
    }

    [Fact]
    public async Task FailedWorkClearsBusyIsLoggedAndShownWhileCancelledWorkEndsQuietly()
    {
        var changed = new List<string>();
        _viewModel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        // Setting Busy to true makes CanExecute false, and the test expects notifications for Busy
        // first, then CanExecute.
        _viewModel.Busy = true;
        Assert.False(_viewModel.CanExecute);
        Assert.Equal(new[] { "Busy", "CanExecute" }, changed);

        var failure = new InvalidOperationException("server down");
        // Run is not awaited: the failed work shows an information popup, and the task stays
        // pending until that popup is confirmed, so the state can be inspected while it waits.
        var run = _viewModel.Run(() => throw failure);

        // Busy is already cleared while the run still waits on the popup, and the exception is
        // logged exactly once.
        Assert.True(_viewModel.CanExecute);
        Assert.Same(failure, Assert.Single(_analytics.Exceptions));
        var popup = _popups.Top<InformationPopup>();
        Assert.Equal("Something went wrong", popup.MessageText);
        popup.ConfirmCommand.Execute(null);
        await run;

        // Work that ends in a cancelled task is a quiet end: the exception count stays at one and
        // no popup is pushed.
        await _viewModel.Run(() => Task.FromCanceled(new CancellationToken(true)));
        Assert.Single(_analytics.Exceptions);
        Assert.Empty(_popups.PopupStack);
    }

    [Fact]
    public void TheTokenStaysTheSameUntilReleasedWhichCancelsIt()
    {
        var first = _viewModel.Token;
        // Two reads without a release return the same token.
        Assert.Equal(first, _viewModel.Token);

        // Releasing cancels the token that was handed out, and the next read returns a fresh token
        // that is not cancelled.
        _viewModel.Release();
        var second = _viewModel.Token;
        Assert.Equal((true, false), (first.IsCancellationRequested, second.IsCancellationRequested));

        // Destroy cancels whichever token is current at that moment.
        _viewModel.Destroy();
        Assert.True(second.IsCancellationRequested);
    }

    [Fact]
    public void ANewArrivalRunsTheNewPageStepBeforeTheArrivalStep()
    {
        // The test expects a first arrival to run OnNavigatedToNewAsync before OnNavigatedToAsync,
        // as the recorded order shows.
        _viewModel.OnNavigatedTo(new NavigationParameters());

        Assert.Equal(new[] { "new", "arrived" }, _viewModel.Calls);
    }
}
