// Stands in for Prism's event aggregator (Prism.Events): one event object per type; Publish calls
// every subscriber on the publishing thread.
namespace Prism.Events;

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

internal sealed class EventAggregator : IEventAggregator
{
    readonly Dictionary<Type, EventBase> _events = new();

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var e))
                _events[typeof(TEventType)] = e = new TEventType();
            return (TEventType)e;
        }
    }
}

public abstract class EventBase
{
    readonly List<Delegate> _subscribers = new();

    private protected void Add(Delegate subscriber)
    {
        lock (_subscribers)
            _subscribers.Add(subscriber);
    }

    private protected void Remove(Delegate subscriber)
    {
        lock (_subscribers)
            _subscribers.Remove(subscriber);
    }

    private protected IEnumerable<T> Subscribers<T>() where T : Delegate
    {
        lock (_subscribers)
            return _subscribers.OfType<T>().ToArray();
    }
}

public class PubSubEvent : EventBase
{
    /// <summary>
    /// Prism returns a SubscriptionToken and by default keeps only a weak reference to the
    /// subscriber. This stub returns nothing and holds the delegate strongly until it is
    /// unsubscribed.
    /// </summary>
    public void Subscribe(Action action) => Add(action);

    public void Unsubscribe(Action action) => Remove(action);

    public void Publish()
    {
        foreach (var action in Subscribers<Action>())
            action();
    }
}

public class PubSubEvent<TPayload> : EventBase
{
    public void Subscribe(Action<TPayload> action) => Add(action);

    public void Unsubscribe(Action<TPayload> action) => Remove(action);

    public void Publish(TPayload payload)
    {
        foreach (var action in Subscribers<Action<TPayload>>())
            action(payload);
    }
}
