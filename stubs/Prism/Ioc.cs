// Stands in for Prism's container abstractions (Prism.Ioc) and the DryIoc container behind them
// (Prism.DryIoc): constructor injection, the last registration of a type wins, registrations may be
// added at any time, what is not registered comes from the MauiApp's services, unregistered concrete
// classes are built on request.
using System.Reflection;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        // By name: the page registered for navigation under it, made and bound as navigation makes it.
        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterInstance<T>(T instance);
        void RegisterForNavigation<TView>() where TView : Page;
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
        void RegisterDialog<TView>() where TView : Page;
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; internal set; }

        public static IContainerProvider Container => Current;
    }
}

namespace Prism.DryIoc
{
    using Prism.Common;
    using Prism.Ioc;

    internal sealed class PrismContainer : IContainerExtension
    {
        sealed class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public object Instance;
        }

        readonly Dictionary<Type, Registration> _registrations = new();
        internal readonly Dictionary<string, (Type View, Type ViewModel)> Pages = new();
        internal readonly Dictionary<string, Type> Dialogs = new();

        // The MauiApp's services (what the builder's Use... calls add), once it is built: Prism's
        // container is the app's service provider too.
        internal IServiceProvider Services;

        public void Register<TFrom, TTo>() where TTo : TFrom =>
            _registrations[typeof(TFrom)] = new Registration { Implementation = typeof(TTo) };

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom =>
            _registrations[typeof(TFrom)] = new Registration { Implementation = typeof(TTo), Singleton = true };

        public void RegisterInstance<T>(T instance) =>
            _registrations[typeof(T)] = new Registration { Implementation = instance.GetType(), Singleton = true, Instance = instance };

        public void RegisterForNavigation<TView>() where TView : Page => Pages[typeof(TView).Name] = (typeof(TView), null);

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page => Pages[typeof(TView).Name] = (typeof(TView), typeof(TViewModel));

        public void RegisterDialog<TView>() where TView : Page => Dialogs[typeof(TView).Name] = typeof(TView);

        public T Resolve<T>() => (T)Resolve(typeof(T), (IDictionary<Type, object>)null);

        public object Resolve(Type type, string name) => Pages.TryGetValue(name, out var page)
            ? MvvmHelpers.CreateView(this, page.View, page.ViewModel)
            : throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");

        // The overrides (a page's own IPageAccessor and INavigationService) reach every transient
        // built for that page; singletons are built without them.
        internal object Resolve(Type type, IDictionary<Type, object> overrides)
        {
            if (overrides != null && overrides.TryGetValue(type, out var given))
                return given;
            if (_registrations.TryGetValue(type, out var registration))
            {
                if (!registration.Singleton)
                    return Create(registration.Implementation, overrides);
                lock (registration)
                    return registration.Instance ??= Create(registration.Implementation, null);
            }
            if (Services?.GetService(type) is { } service)
                return service;
            if (type.IsClass && !type.IsAbstract && type != typeof(string))
                return Create(type, overrides);
            throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
        }

        object Create(Type type, IDictionary<Type, object> overrides)
        {
            bool Known(Type t) => _registrations.ContainsKey(t) || overrides?.ContainsKey(t) == true;
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            if (constructors.Count == 0)
                throw new InvalidOperationException($"{type.FullName} has no public constructor.");
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || Known(p.ParameterType))) ?? constructors[0];
            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !Known(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType, overrides))
                .ToArray();
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
