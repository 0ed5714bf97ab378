// Stands in for Prism's DelegateCommand (Prism.Commands): ObservesProperty(() => Prop) and
// ObservesCanExecute(() => Prop) watch the property's owner and raise CanExecuteChanged when it changes.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    public event EventHandler CanExecuteChanged;

    public abstract bool CanExecute(object parameter);

    public abstract void Execute(object parameter);

    /// <summary>
    /// Public in Prism. This stub makes it protected and raises the event on the calling thread,
    /// not through a captured SynchronizationContext.
    /// </summary>
    protected void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    private protected void Observe<T>(Expression<Func<T>> property)
    {
        var member = property.Body as MemberExpression ?? throw new ArgumentException("Expected a property access such as () => Property.");
        var owner = Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
        if (owner is INotifyPropertyChanged notifier)
            notifier.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == member.Member.Name || string.IsNullOrEmpty(e.PropertyName))
                    RaiseCanExecuteChanged();
            };
    }
}

public class DelegateCommand : DelegateCommandBase
{
    readonly Action _execute;
    Func<bool> _canExecute;

    public DelegateCommand(Action execute, Func<bool> canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute ?? (() => true);
    }

    public override bool CanExecute(object parameter) => _canExecute();

    public override void Execute(object parameter) => _execute();

    public DelegateCommand ObservesProperty<T>(Expression<Func<T>> property)
    {
        Observe(property);
        return this;
    }

    public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecute)
    {
        _canExecute = canExecute.Compile();
        Observe(canExecute);
        return this;
    }
}

public class DelegateCommand<T> : DelegateCommandBase
{
    readonly Action<T> _execute;
    Func<T, bool> _canExecute = _ => true;

    public DelegateCommand(Action<T> execute) => _execute = execute;

    public DelegateCommand(Action<T> execute, Func<T, bool> canExecute) : this(execute) => _canExecute = canExecute;

    /// <summary>
    /// Prism casts the parameter and throws InvalidCastException when it is not a T. This stub
    /// passes default instead, both here and in Execute.
    /// </summary>
    public override bool CanExecute(object parameter) => _canExecute(parameter is T value ? value : default);

    public override void Execute(object parameter) => _execute(parameter is T value ? value : default);

    public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecute)
    {
        var compiled = canExecute.Compile();
        _canExecute = _ => compiled();
        Observe(canExecute);
        return this;
    }
}
