// Stands in for Prism's navigation contracts (Prism.Navigation): the service, its parameters and
// result, the request context the global observers get, and the page/view-model lifecycle interfaces.
using System.Collections;
using System.Globalization;

namespace Prism.Navigation;

public interface INavigationService
{
    Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
    Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters);
}

public static class INavigationServiceExtensions
{
    public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null) =>
        navigationService.NavigateAsync(new Uri(name, UriKind.RelativeOrAbsolute), parameters);

    public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService) => navigationService.GoBackAsync(null);
}

/// <summary>
/// Prism's interface also offers Count, Keys and GetValues.
/// </summary>
public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    object this[string key] { get; }
    void Add(string key, object value);
    bool ContainsKey(string key);
    T GetValue<T>(string key);
    bool TryGetValue<T>(string key, out T value);
}

/// <summary>
/// Prism keeps every pair and reads the first one for a repeated key, while this stub keeps one
/// value per key. It also has no constructor that parses a query string.
/// </summary>
public class NavigationParameters : INavigationParameters
{
    readonly Dictionary<string, object> _values = new();

    // A missing key reads as null.
    public object this[string key] => _values.GetValueOrDefault(key);

    // A repeated key keeps the last value.
    public void Add(string key, object value) => _values[key] = value;

    public bool ContainsKey(string key) => _values.ContainsKey(key);

    public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default;

    // Values from a query string arrive as text and are converted to the type asked for.
    public bool TryGetValue<T>(string key, out T value)
    {
        value = default;
        if (!_values.TryGetValue(key, out var raw) || raw == null)
            return false;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        value = raw is T typed ? typed
            : type.IsEnum && raw is string text ? (T)Enum.Parse(type, text, true)
            : (T)Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        return true;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Prism also defines CreateTab, SelectedTab and XamlParam, which this stub lacks.
/// </summary>
public static class KnownNavigationParameters
{
    public const string UseModalNavigation = "useModalNavigation";
    public const string Animated = "animated";
    internal const string NavigationMode = "__NavigationMode";
}

/// <summary>
/// Prism's enum also has Forward and Refresh; this stub has only these two.
/// </summary>
public enum NavigationMode
{
    New,
    Back,
}

public static class INavigationParametersExtensions
{
    // Parameters that did not come through a navigation read as New.
    public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
        parameters.GetValue<NavigationMode>(KnownNavigationParameters.NavigationMode);
}

public interface INavigationResult
{
    bool Success { get; }
    Exception Exception { get; }
}

internal sealed record NavigationResult(bool Success, Exception Exception) : INavigationResult;

public sealed class NavigationRequestContext
{
    internal NavigationRequestContext(Uri uri, INavigationResult result)
    {
        Uri = uri;
        Result = result;
    }

    // Null for GoBackAsync and GoBackToRootAsync.
    public Uri Uri { get; }

    public INavigationResult Result { get; }
}

public interface IInitialize
{
    void Initialize(INavigationParameters parameters);
}

public interface IInitializeAsync
{
    Task InitializeAsync(INavigationParameters parameters);
}

public interface INavigatedAware
{
    void OnNavigatedFrom(INavigationParameters parameters);
    void OnNavigatedTo(INavigationParameters parameters);
}

public interface INavigationAware : INavigatedAware
{
}

public interface IDestructible
{
    void Destroy();
}

public interface IConfirmNavigation
{
    bool CanNavigate(INavigationParameters parameters);
}

public interface IConfirmNavigationAsync
{
    Task<bool> CanNavigateAsync(INavigationParameters parameters);
}
