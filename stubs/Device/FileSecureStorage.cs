// Stand-in for the phone's secure storage (Essentials ISecureStorage): a JSON file in the per-run
// app-data folder. Nothing is encrypted; the folder belongs to the run.
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Device;

public sealed class FileSecureStorage(string file) : ISecureStorage
{
    readonly object _gate = new();

    Dictionary<string, string> Load() =>
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))! : [];

    void Save(Dictionary<string, string> values) => File.WriteAllText(file, JsonSerializer.Serialize(values));

    public Task<string?> GetAsync(string key)
    {
        lock (_gate) return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
    }

    public Task SetAsync(string key, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        lock (_gate)
        {
            var values = Load();
            values[key] = value;
            Save(values);
        }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (_gate)
        {
            var values = Load();
            if (!values.Remove(key)) return false;
            Save(values);
            return true;
        }
    }

    public void RemoveAll()
    {
        lock (_gate) Save([]);
    }
}
