// Stand-in for the phone's UI thread (MAUI IDispatcherProvider/IDispatcher/IDispatcherTimer, and the
// SynchronizationContext a UI thread gives the awaits that start on it). Headless there is no UI thread,
// so the UI thread is a turn that any thread may take, one at a time, as the one UI thread runs its work
// one piece after another (MAUI's XAML reader and its views are not safe on two threads at once). Work
// dispatched runs at once on the calling thread when the turn is free or already its own (so a test sees
// the new value straight after), else after the work that holds it; an await begun in UI work continues
// in a later turn, delayed work and timer ticks take one after their delay. Nothing waits for the turn
// while it holds another lock, so a sync-over-async call (Task.Run(...).Result) in UI work cannot
// deadlock: its task runs on the thread pool, outside the turn. When the app's process ends (a new app
// starts, or the phone is put away) its UI thread ends with it: what was queued or comes later for it never
// runs. An exception nothing catches in queued work crashes the app: its UI thread ends and keeps it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace BadgerNotes.Device;

public sealed class InlineDispatcherProvider : IDispatcherProvider
{
    public InlineDispatcher Dispatcher { get; } = new();
    public IDispatcher GetForCurrentThread() => Dispatcher;
}

public sealed class InlineDispatcher : IDispatcher
{
    public PhoneUiThread UiThread { get; private set; } = new();

    /// <summary>The app's process ends: its UI thread ends, and a new one serves what starts next.</summary>
    public void EndUiThread()
    {
        UiThread.End();
        UiThread = new();
    }

    public bool IsDispatchRequired => !UiThread.IsCurrent;

    public bool Dispatch(Action action)
    {
        UiThread.Run(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => UiThread.Run(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new InlineDispatcherTimer(UiThread);
}

public sealed class PhoneUiThread : SynchronizationContext
{
    readonly object _turn = new();
    readonly ConcurrentQueue<(SendOrPostCallback Work, object? State)> _queue = new();
    int _draining;
    volatile bool _ended;

    /// <summary>What crashed the app: an exception nothing caught in work that waited for its turn.</summary>
    public Exception? Crash { get; private set; }

    /// <summary>Whether the calling thread holds the UI thread's turn.</summary>
    public bool IsCurrent => Monitor.IsEntered(_turn);

    /// <summary>Whether no UI work waits for its turn.</summary>
    public bool IsIdle => _queue.IsEmpty && Volatile.Read(ref _draining) == 0;

    /// <summary>Runs the work now if the turn is free or the caller's, else after the work that holds it.</summary>
    public void Run(Action action)
    {
        if (_ended) return;
        if (!Monitor.TryEnter(_turn))
        {
            Post(_ => action(), null);
            return;
        }
        try { Within(action); }
        finally { Monitor.Exit(_turn); }
    }

    /// <summary>Starts async work on the UI thread: its awaits continue there.</summary>
    public Task InvokeAsync(Func<Task> work)
    {
        Task task = null!;
        Send(_ => task = work(), null);
        return task;
    }

    public override void Send(SendOrPostCallback d, object? state)
    {
        lock (_turn)
            Within(() => d(state));
    }

    public override void Post(SendOrPostCallback d, object? state)
    {
        if (_ended) return;
        _queue.Enqueue((d, state));
        Drain();
    }

    public override SynchronizationContext CreateCopy() => this;

    void Drain()
    {
        if (Interlocked.CompareExchange(ref _draining, 1, 0) != 0) return;
        ThreadPool.UnsafeQueueUserWorkItem(_ =>
        {
            while (!_ended && _queue.TryDequeue(out var item))
            {
                try { Send(item.Work, item.State); }
                catch (Exception e)
                {
                    Crash = e;
                    End();
                }
            }
            Volatile.Write(ref _draining, 0);
            if (!_queue.IsEmpty) Drain();
        }, null);
    }

    internal void End()
    {
        _ended = true;
        _queue.Clear();
    }

    void Within(Action action)
    {
        var previous = Current;
        SetSynchronizationContext(this);
        try { action(); }
        finally { SetSynchronizationContext(previous); }
    }
}

public sealed class InlineDispatcherTimer(PhoneUiThread uiThread) : IDispatcherTimer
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
                uiThread.Run(() => Tick?.Invoke(this, EventArgs.Empty));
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
