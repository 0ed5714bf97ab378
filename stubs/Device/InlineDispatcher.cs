// Stand-in for the phone's UI thread (MAUI IDispatcherProvider/IDispatcher/IDispatcherTimer).
// Headless there is no UI thread to marshal to, so every thread counts as the UI thread: Dispatch runs the
// work at once on the calling thread (IsDispatchRequired is false, so bindings update as the source changes
// and a test sees the new value straight after), delayed work and timer ticks run on the thread pool after
// their delay. No SynchronizationContext is installed: awaits continue on the thread pool, so no
// sync-over-async call (Task.Run(...).Result) in the app can deadlock on a busy UI thread.
using Microsoft.Maui.Dispatching;

namespace BadgerNotes.Device;

public sealed class InlineDispatcherProvider : IDispatcherProvider
{
    public InlineDispatcher Dispatcher { get; } = new();
    public IDispatcher GetForCurrentThread() => Dispatcher;
}

public sealed class InlineDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Run(async () =>
        {
            await Task.Delay(delay);
            action();
        });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new InlineDispatcherTimer();
}

public sealed class InlineDispatcherTimer : IDispatcherTimer
{
    int _run;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }
    public event EventHandler? Tick;

    public void Start()
    {
        if (IsRunning) return;
        IsRunning = true;
        var run = Interlocked.Increment(ref _run);
        _ = Task.Run(async () =>
        {
            do
            {
                await Task.Delay(Interval);
                if (run != _run) return;
                Tick?.Invoke(this, EventArgs.Empty);
            } while (IsRepeating && run == _run);
            if (run == _run) IsRunning = false;
        });
    }

    public void Stop()
    {
        Interlocked.Increment(ref _run);
        IsRunning = false;
    }
}
