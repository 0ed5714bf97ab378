// Stand-in for LocalizationResourceManager.Maui: the builder call with its settings, the manager (strings
// looked up in the registered ResourceManagers under CurrentCulture; a culture change is announced and, with
// RestoreLatestCulture(true), remembered in Preferences and restored at the next start) and the Translate
// XAML extension, a binding to the manager's indexer, so translated text follows a culture change.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace LocalizationResourceManager.Maui;

public interface ILocalizationSettings
{
    ILocalizationSettings AddResource(ResourceManager resource);
    ILocalizationSettings RestoreLatestCulture(bool restore);
}

public interface ILocalizationResourceManager : INotifyPropertyChanged
{
    string this[string text] { get; }
    CultureInfo CurrentCulture { get; set; }
}

public sealed class LocalizationManager : ILocalizationResourceManager, ILocalizationSettings
{
    const string CultureKey = "LocalizationResourceManager.Maui.CurrentCulture";

    readonly List<ResourceManager> _resources = [];
    bool _remember;
    CultureInfo _culture = CultureInfo.CurrentUICulture;

    /// <summary>The manager UseLocalizationResourceManager made; the Translate extension reads from it.</summary>
    public static LocalizationManager Current { get; internal set; } = new();

    public ILocalizationSettings AddResource(ResourceManager resource)
    {
        _resources.Add(resource);
        return this;
    }

    public ILocalizationSettings RestoreLatestCulture(bool restore)
    {
        _remember = restore;
        var saved = restore ? Preferences.Default.Get(CultureKey, "") : "";
        if (saved.Length > 0) _culture = CultureInfo.GetCultureInfo(saved);
        return this;
    }

    /// <summary>The string stored under the key for CurrentCulture; the key itself when no resource has it.</summary>
    public string this[string text] =>
        _resources.Select(r => r.GetString(text, _culture)).FirstOrDefault(s => s != null) ?? text;

    public CultureInfo CurrentCulture
    {
        get => _culture;
        set
        {
            _culture = value;
            if (_remember) Preferences.Default.Set(CultureKey, value.Name);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseLocalizationResourceManager(this MauiAppBuilder builder, Action<ILocalizationSettings> configure)
    {
        var manager = new LocalizationManager();
        configure(manager);
        LocalizationManager.Current = manager;
        builder.Services.AddSingleton<ILocalizationResourceManager>(manager);
        return builder;
    }
}

[ContentProperty(nameof(Text))]
public class TranslateExtension : IMarkupExtension<BindingBase>
{
    public string Text { get; set; } = string.Empty;

    public BindingBase ProvideValue(IServiceProvider? serviceProvider) =>
        new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationManager.Current);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
