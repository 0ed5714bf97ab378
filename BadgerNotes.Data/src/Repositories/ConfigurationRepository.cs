/*
 * Stores string key/value settings in the Configuration table, with Key as the lookup column.
 * Writes go through UpdateConfigurationAsync, which updates an existing row or falls back to an
 * insert. The get-or-default path relies on that to create a missing entry before reading it
 * again. The bulk delete removes every row except those whose keys are passed in as exceptions.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories;

public class ConfigurationRepository : IConfigurationRepository
{
    private readonly IDatabaseContextService _databaseContextService;
    public ConfigurationRepository(IDatabaseContextService databaseContextService) => _databaseContextService = databaseContextService;

    public async Task<bool> HasConfigurationAsync(string key)
        => await _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(1) " +
            "FROM Configuration WHERE Key = ?", key).ConfigureAwait(false) > 0;

    public async Task<IConfiguration?> GetConfigurationAsync(string name)
        => (await _databaseContextService.QueryAsync<Configuration>("SELECT * " +
            "FROM Configuration WHERE Key = ?", name).ConfigureAwait(false)).FirstOrDefault();

    public async Task<IConfiguration?> GetOrDefaultConfigurationAsync(string name, string defaultValue)
    {
        // When the key is missing, the default is written through the update-or-insert path, so
        // the second read returns the new row.
        if (await GetConfigurationAsync(name) == null)
        {
            await UpdateConfigurationAsync(name, defaultValue);
        }

        // Contents need to be added by now
        return await GetConfigurationAsync(name);
    }

    public async Task<Guid> GetGuidConfigurationItemAsync(string key)
    {
        var config = await GetConfigurationAsync(key).ConfigureAwait(false);
        // A missing key gives Guid.Empty. A stored value that is not a valid Guid makes Guid.Parse
        // throw a FormatException.
        return config != null ? Guid.Parse(config.Value) : Guid.Empty;
    }

    public async Task InsertConfigurationAsync(string name, string val)
    {
        var config = new Configuration
        {
            Key = name,
            Value = val
        };
        await _databaseContextService.InsertAsync(config).ConfigureAwait(false);
    }

    public async Task UpdateConfigurationAsync(string name, string val)
    {
        var config = await GetConfigurationAsync(name).ConfigureAwait(false);
        if (config != null)
        {
            config.Value = val;
            // The cast works because GetConfigurationAsync queries Configuration rows, so the
            // object returned is a Configuration.
            await _databaseContextService.UpdateAsync(config as Configuration).ConfigureAwait(false);
        }
        else
        {
            await InsertConfigurationAsync(name, val).ConfigureAwait(false);
        }
    }

    public async Task DeleteConfigurationAsync(string name)
        => await _databaseContextService.ExecuteScalarAsync<Configuration>("DELETE" +
            " FROM Configuration WHERE Key = ?", name).ConfigureAwait(false);

    public async Task DeleteAllConfigurationAsync(List<string> exceptions)
    {
        // Builds one placeholder per kept key. For example, ["a","b"] gives "Key NOT IN (?,?)",
        // and the keys are passed as parameters rather than placed in the SQL text.
        var exceptionsString = string.Join(",", exceptions.Select(_ => "?"));
        await _databaseContextService.ExecuteScalarAsync<Configuration>("DELETE" +
            " FROM Configuration WHERE Key NOT IN (" + exceptionsString + ")", exceptions.Cast<object>().ToArray()).ConfigureAwait(false);
    }
}
