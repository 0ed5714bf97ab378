using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// IConfigurationRepository
/// </summary>
public interface IConfigurationRepository
{
    /// <summary>
    /// Checks if there is config item.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>Task</returns>
    Task<bool> HasConfigurationAsync(string key);

    /// <summary>
    /// Gets the config item.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>IConfiguration</returns>
    Task<IConfiguration> GetConfigurationAsync(string name);

    /// <summary>
    /// Gets the or default configuration asynchronous.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>IConfiguration</returns>
    Task<IConfiguration> GetOrDefaultConfigurationAsync(string name, string defaultValue);

    /// <summary>
    /// Gets the GUID config item.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>GUID</returns>
    Task<System.Guid> GetGuidConfigurationItemAsync(string key);

    /// <summary>
    /// Inserts the config item.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="val">The value.</param>
    /// <returns>Task</returns>
    Task InsertConfigurationAsync(string name, string val);

    /// <summary>
    /// Updates the config item.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="val">The value.</param>
    /// <returns>Task</returns>
    Task UpdateConfigurationAsync(string name, string val);

    /// <summary>
    /// Deletes the config item.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>Task</returns>
    Task DeleteConfigurationAsync(string name);

    /// <summary>
    /// Deletes all user config items and retains exceptions.
    /// </summary>
    /// <param name="exceptions">The keys to retain.</param>
    /// <returns>Task</returns>
    Task DeleteAllConfigurationAsync(List<string> exceptions);
}
