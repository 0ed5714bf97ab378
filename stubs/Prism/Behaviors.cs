// Stands in for Prism's EventToCommandBehavior (Prism.Behaviors, XAML namespace
// "http://prismlibrary.com"): runs Command when the named event of the element fires, with the
// event args (or the property at EventArgsParameterPath on them) as parameter. It binds against the
// element's BindingContext.
using System.Reflection;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism.Behaviors;

/// <summary>
/// Unlike Prism's behavior, this stub has no CommandParameter, EventArgsConverter or
/// EventArgsConverterParameter, so the command always gets the event args or the value at
/// EventArgsParameterPath on them.
/// </summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
    public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

    static readonly MethodInfo OnEventMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

    VisualElement _element;
    EventInfo _event;
    Delegate _handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public string EventArgsParameterPath
    {
        get => (string)GetValue(EventArgsParameterPathProperty);
        set => SetValue(EventArgsParameterPathProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        _element = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;
        _event = bindable.GetType().GetEvent(EventName) ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
        _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, OnEventMethod);
        _event.AddEventHandler(bindable, _handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        _event.RemoveEventHandler(bindable, _handler);
        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        BindingContext = null;
        _element = null;
        base.OnDetachingFrom(bindable);
    }

    void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _element.BindingContext;

    void OnEvent(object sender, EventArgs e)
    {
        object parameter = e;
        foreach (var name in (EventArgsParameterPath ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
            parameter = parameter?.GetType().GetProperty(name)?.GetValue(parameter);
        if (Command?.CanExecute(parameter) == true)
            Command.Execute(parameter);
    }
}
