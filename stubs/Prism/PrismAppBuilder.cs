// Stands in for Prism for MAUI's start-up (namespace Prism): UsePrism, PrismAppBuilder, the global
// navigation observers, IActiveAware and the older PrismApplicationBase.Current.Container.
using Prism.Common;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Builder;
using Prism.Navigation.Xaml;
using Prism.Services;

namespace Prism;

public static class PrismAppBuilderExtensions
{
    public static MauiAppBuilder UsePrism(this MauiAppBuilder builder, Action<PrismAppBuilder> configure)
    {
        configure(new PrismAppBuilder(builder));
        return builder;
    }
}

public sealed class PrismAppBuilder
{
    readonly MauiAppBuilder _builder;
    readonly PrismContainer _container = new();
    readonly WindowManager _windowManager = new();
    readonly NavigationObservers _observers = new();
    readonly List<Action<IContainerProvider>> _initialized = new();

    internal PrismAppBuilder(MauiAppBuilder builder)
    {
        _builder = builder;
        ContainerLocator.Current = _container;
        _container.RegisterInstance<IContainerProvider>(_container);
        _container.RegisterInstance<IContainerRegistry>(_container);
        _container.RegisterInstance<IContainerExtension>(_container);
        _container.RegisterInstance<IWindowManager>(_windowManager);
        _container.RegisterInstance(_observers);
        _container.RegisterSingleton<IEventAggregator, EventAggregator>();
        _container.Register<IPageAccessor, PageAccessor>();
        _container.Register<INavigationService, PageNavigationService>();
        _container.Register<IDialogService, DialogService>();
        _container.RegisterForNavigation<NavigationPage>();
        builder.Services.AddSingleton<IMauiInitializeService>(new PrismInitializer(services =>
        {
            _container.Services = services;
            _initialized.ForEach(a => a(_container));
        }));
    }

    public PrismAppBuilder RegisterTypes(Action<IContainerRegistry> registerTypes)
    {
        registerTypes(_container);
        return this;
    }

    public PrismAppBuilder OnInitialized(Action<IContainerProvider> onInitialized)
    {
        _initialized.Add(onInitialized);
        return this;
    }

    public PrismAppBuilder AddGlobalNavigationObserver(Action<IObservable<NavigationRequestContext>> addObserver)
    {
        addObserver(_observers);
        return this;
    }

    public PrismAppBuilder CreateWindow(Func<IContainerProvider, INavigationService, Task> createWindow)
    {
        _builder.Services.AddSingleton<IWindowCreator>(new PrismWindowCreator(_container, _windowManager, createWindow));
        return this;
    }
}

internal sealed class NavigationObservers : IObservable<NavigationRequestContext>
{
    readonly List<IObserver<NavigationRequestContext>> _observers = new();

    public IDisposable Subscribe(IObserver<NavigationRequestContext> observer)
    {
        lock (_observers)
            _observers.Add(observer);
        return new Subscription(() => { lock (_observers) _observers.Remove(observer); });
    }

    internal void Publish(NavigationRequestContext context)
    {
        IObserver<NavigationRequestContext>[] observers;
        lock (_observers)
            observers = _observers.ToArray();
        foreach (var observer in observers)
            observer.OnNext(context);
    }

    sealed class Subscription(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}

public interface IActiveAware
{
    bool IsActive { get; set; }
    event EventHandler IsActiveChanged;
}

/// <summary>
/// Here PrismApplicationBase is a sealed singleton whose Container reads ContainerLocator; in Prism
/// for Xamarin.Forms it is the abstract Application subclass that the app derives from.
/// </summary>
public sealed class PrismApplicationBase
{
    public static PrismApplicationBase Current { get; } = new();

    public IContainerProvider Container => ContainerLocator.Container;
}
