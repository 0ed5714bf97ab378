// Stand-in for the phone's preferences store (Essentials IPreferences): one JSON file per shared name,
// written on every change.
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Device;

public sealed class FilePreferences(string folder) : IPreferences
{
    readonly object _gate = new();

    string FileOf(string? sharedName) => Path.Combine(folder, (string.IsNullOrEmpty(sharedName) ? "default" : sharedName) + ".json");

    Dictionary<string, string> Load(string? sharedName)
    {
        var file = FileOf(sharedName);
        return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))! : [];
    }

    void Save(string? sharedName, Dictionary<string, string> values)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(FileOf(sharedName), JsonSerializer.Serialize(values));
    }

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (_gate) return Load(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (_gate)
        {
            var values = Load(sharedName);
            if (values.Remove(key)) Save(sharedName, values);
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (_gate) Save(sharedName, []);
    }

    /// <summary>
    /// Any type is stored as invariant text, whereas Essentials throws NotSupportedException for
    /// types outside its supported set.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_gate)
        {
            var values = Load(sharedName);
            // As on the phone, storing a null removes the key.
            if (value is null) values.Remove(key);
            else values[key] = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture)!
            };
            Save(sharedName, values);
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? text;
        lock (_gate)
            if (!Load(sharedName).TryGetValue(key, out text)) return defaultValue;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        object value = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return (T)value;
    }
}
