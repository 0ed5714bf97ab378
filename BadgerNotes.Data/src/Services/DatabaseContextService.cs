/*
 * Owns the app's encrypted SQLite database and gives the repositories one place to run queries.
 * OpenConnection must be called first: it reads or creates the encryption password in
 * SecureStorage, opens an async and a sync connection to the same file with that key, and checks
 * that SQLCipher responds. InitialiseDatabase then creates every table the data layer uses. The
 * async members wrap their call in a Polly policy that retries on SQLiteException, while the sync
 * members call the sync connection directly with no retry. The file location is worked out on each
 * read of DatabasePath, which prefers an older file in the parent of the app data folder while no
 * file exists in the new place.
 */
using System.Linq;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.Shared.Mobile.Framework.Logging;
using Microsoft.Maui.Storage;
using Polly;
using Prism.Ioc;
using SQLite;

namespace BadgerNotes.Data.Services;

public class DatabaseContextService : IDatabaseContextService
{
    private readonly IAnalyticsLogger _analyticsLogger;

    public DatabaseContextService(IAnalyticsLogger analyticsLogger)
    {
        _analyticsLogger = analyticsLogger;
    }

    /// <summary>
    /// Name of the SecureStorage entry that holds the SQLCipher key for the database file.
    /// </summary>
    private const string PasswordKey = "DatabasePassword";
    public async Task InitialiseDatabase()
    {
        // Set after each table is created, so when a failure happens it names the last table that
        // succeeded, or stays empty if the first one failed.
        var dbLog = string.Empty;

        try
        {
            // CreateTableAsync creates a missing table and adds any missing columns to an existing
            // one, so this runs safely against a database that already has these tables.
            await _connectionAsync.CreateTableAsync<Models.Dal.TempModel>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.TempModel);

            await _connectionAsync.CreateTableAsync<Models.Dal.MobileUser>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.MobileUser);

            await _connectionAsync.CreateTableAsync<Models.Dal.UserRole>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.UserRole);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineFile>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineFile);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineReportTypeDetails>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineReportTypeDetails);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineUserSupportTeam>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineUserSupportTeam);

            await _connectionAsync.CreateTableAsync<Models.Dal.Timeline>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.Timeline);

            await _connectionAsync.CreateTableAsync<Models.Dal.PregnancyPlannerOverview>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.PregnancyPlannerOverview);

            await _connectionAsync.CreateTableAsync<Models.Dal.EntryImage>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.EntryImage);

            await _connectionAsync.CreateTableAsync<Models.Dal.EntryDiary>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.EntryDiary);

            await _connectionAsync.CreateTableAsync<Models.Dal.MotherRegistration>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.MotherRegistration);

            await _connectionAsync.CreateTableAsync<Models.Dal.CareLocationPreferences>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.CareLocationPreferences);

            await _connectionAsync.CreateTableAsync<Models.Dal.MotherPreferences>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.MotherPreferences);

            await _connectionAsync.CreateTableAsync<Models.Dal.Baby>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.Baby);

            await _connectionAsync.CreateTableAsync<Models.Dal.BabyOverview>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.BabyOverview);

            await _connectionAsync.CreateTableAsync<Models.Dal.Snapshot>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.Snapshot);

            await _connectionAsync.CreateTableAsync<Models.Dal.SnapshotValue>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.SnapshotValue);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineActivityLog>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineActivityLog);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineDisplayIdPair>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineDisplayIdPair);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineExceptionLog>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineExceptionLog);

            await _connectionAsync.CreateTableAsync<Models.Dal.Configuration>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.Configuration);

            await _connectionAsync.CreateTableAsync<Models.Dal.Message>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.Message);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineHospitalContacts>().ConfigureAwait(false);
            dbLog = nameof(Models.Dal.OfflineHospitalContacts);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineKnibblet>();
            dbLog = nameof(Models.Dal.OfflineKnibblet);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineLibrary>();
            dbLog = nameof(Models.Dal.OfflineLibrary);
            
            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineTreeNode>();
            dbLog = nameof(Models.Dal.OfflineTreeNode);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineKnibbletGroup>();
            dbLog = nameof(Models.Dal.OfflineKnibbletGroup);

            await _connectionAsync.CreateTableAsync<Models.Dal.OfflineDiary>(); // read and written by BabyDiaryRepository
            dbLog = nameof(Models.Dal.OfflineDiary);
        }
        catch (Exception e)
        {
            // The event and the exception carry the same table name, so the two log entries can be
            // matched.
            _analyticsLogger.LogEvent("InitialiseDatabaseFailed",
                new Dictionary<string, string> { ["Failed to create table"] = dbLog });
            _analyticsLogger.LogException(e,
                new Dictionary<string, string> { ["Failed to create table"] = dbLog });
            // Rethrows after logging so the caller still sees the original exception and can stop
            // startup.
            throw;
        }
    }
    
    public async Task CloseConnection()
    {
        // The async connection is closed under the retry policy first, then the sync connection is
        // closed directly.
        await AttemptAndRetry(async () =>
        {
            await _connectionAsync.CloseAsync();
        }).ConfigureAwait(false);
        _connection.Close();
    }
    
    public async Task<bool> OpenConnection()
    {
        try
        {
            // SecureStorage returns null when no entry exists under this key, which is the
            // first-run case.
            var password = await SecureStorage.GetAsync(PasswordKey);

            if (string.IsNullOrEmpty(password))
            {
                // If the file exists but no password can be read, this is only logged, and the
                // connections below are opened with the value as read.
                if (File.Exists(DatabasePath))
                {
                    _analyticsLogger.LogEvent("DatabaseStartupFailed",
                        new Dictionary<string, string> { ["Error reading Password"] = password == null ? "null" : "empty" });
                }
                else
                {
                    // No db file, assume first run and create a password
                    password = Guid.NewGuid().ToString();
                    // The new key is saved before the database file is created below, so the next
                    // start finds both the file and its password.
                    await SecureStorage.SetAsync(PasswordKey, password);
                    _analyticsLogger.LogEvent("NewDatabasePasswordCreation", new Dictionary<string, string>());
                }
            }

            // The Create flag lets SQLite create the file, but not the folders above it, so the
            // directory is made here first.
            if (!Directory.Exists(Path.GetDirectoryName(DatabasePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            }

            // The third argument stores DateTime values as ticks, and key hands the password to
            // SQLCipher for this connection. Both connections must use the same key to open the
            // same file.
            _connectionAsync = new SQLiteAsyncConnection(new SQLiteConnectionString(DatabasePath, Flags, true, key: password));
            _connection = new SQLiteConnection(new SQLiteConnectionString(DatabasePath, Flags, true, key: password));

            if (_connectionAsync != null && _connection != null)
            {
                await Helpers.DatabaseContextServiceHelpers.ValidateBadgerNotesSqlCipherLicense(_connectionAsync, _connection).ConfigureAwait(false);
            }
            
            var async = await _connectionAsync.ExecuteScalarAsync<string>("PRAGMA cipher_version;").ConfigureAwait(false);
            var sync = _connection.ExecuteScalar<string>("PRAGMA cipher_version;");
            
            if (async == null || sync == null)
            {
                // For example, a null async result with a non-null sync result gives "Async
                // connection", and two nulls give "both".
                var connectionFailed = async == null && sync == null ? "both" :
                    async == null ? "Async connection" :
                    "Sync connection";
                // A missing SQLCipher is only logged here; only a thrown exception stops
                // OpenConnection.
                _analyticsLogger.LogEvent("DatabaseStartupFailed",
                    new Dictionary<string, string> { ["SQLCipher not loaded"] = connectionFailed });
                _analyticsLogger.LogException(new Exception("Failed to load SQLCipher"),
                    new Dictionary<string, string> { ["Async connection"] = async ?? "null", ["Sync connection"] = sync ?? "null"});
            }

        }
        catch (Exception ex)
        {
            _analyticsLogger.LogException(ex);
            throw;
        }

        // Reports success when both connection fields are set.
        return _connectionAsync != null && _connection != null;
    }

    /// <summary>
    /// The synchronous members run directly on _connection and get no retry.
    /// </summary>
    public int Delete<T>(object item) where T : new()
        => _connection.Delete<T>(item);

    public async Task DeleteAllAsync<T>()
    {
        // Passing a function rather than a started task lets the policy rerun the whole call on
        // each attempt.
        async Task<int> Execute() => await _connectionAsync.DeleteAllAsync<T>();
        await AttemptAndRetry(Execute).ConfigureAwait(false);
    }

    public async Task DeleteAsync<T>(T item) where T : new()
    {
        await AttemptAndRetry(async () =>
        {
            return await _connectionAsync.DeleteAsync(item);
        }).ConfigureAwait(false);
    }

    public async Task DeleteAsync<T>(string id) where T : new()
    {
        await AttemptAndRetry(async () =>
        {
            return await _connectionAsync.DeleteAsync<T>(id);
        }).ConfigureAwait(false);
    }

    public async Task DeleteAsync<T>(int id) where T : new()
    {
        await AttemptAndRetry(async () =>
        {
            return await _connectionAsync.DeleteAsync<T>(id);
        }).ConfigureAwait(false);
    }

    public int Execute(string query) => _connection.Execute(query);
    public async Task<int> ExecuteAsync(string query)
    {
        async Task<int> Execute() => await _connectionAsync.ExecuteAsync(query);
        return await AttemptAndRetry(Execute).ConfigureAwait(false);
    }

    public T? ExecuteScalar<T>(string query, params object[] args) where T : new()
        => _connection.ExecuteScalar<T>(query, args);
    /// <summary>
    /// Repositories use this with COUNT queries for existence checks. When the query returns no
    /// row, the result is the default value of T.
    /// </summary>
    public async Task<T?> ExecuteScalarAsync<T>(string query, params object[] args) where T : new()
    {
        async Task<T?> Execute() => await _connectionAsync.ExecuteScalarAsync<T>(query, args).ConfigureAwait(false);
        return await AttemptAndRetry(Execute).ConfigureAwait(false);
    }

    public void Insert<T>(T item) where T : new()
        => _connection.Insert(item);
    public async Task InsertAsync<T>(T item) where T : new()
    {
        await AttemptAndRetry(async () =>
        {
            return await _connectionAsync.InsertAsync(item).ConfigureAwait(false);
        });
    }


    public List<T>? Query<T>(string query, params object[] args) where T : new()
        => _connection.Query<T>(query, args);
    public async Task<List<T>?> QueryAsync<T>(string query, params object[] args) where T : new()
    {
        // The list returned comes straight from sqlite-net, and repositories call FirstOrDefault
        // on it.
        async Task<List<T>?> Execute() => await _connectionAsync.QueryAsync<T>(query, args).ConfigureAwait(false);
        return await AttemptAndRetry(Execute).ConfigureAwait(false);
    }

    public async Task<List<T>> Table<T>() where T : new()
    {
        // Reads the whole table into memory in one call.
        async Task<List<T>> Execute() => await _connectionAsync.Table<T>().ToListAsync();
        return await AttemptAndRetry(Execute).ConfigureAwait(false);
    }

    public int Update<T>(T item) where T : new()
        => _connection.Update(item);
    public async Task UpdateAsync<T>(T item) where T : new()
    {
        await AttemptAndRetry(async () =>
        {
            return await _connectionAsync.UpdateAsync(item);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Both fields are unset until OpenConnection assigns them, so every query member depends on
    /// that call having run.
    /// </summary>
    private SQLiteAsyncConnection _connectionAsync;
    private SQLiteConnection _connection;
    /// <summary>
    /// ReadWrite with Create opens the file or makes it, and SharedCache lets the two connections
    /// in this process share one cache.
    /// </summary>
    private const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;
    private readonly object _connectionLock = new();

    /// <summary>
    /// With numRetries at 3, the action runs up to four times, waiting 0.5 s, 1.0 s and 1.5 s
    /// between tries. Other exception types, and a fourth SQLiteException, pass through to the
    /// caller.
    /// </summary>
    private static Task<T> AttemptAndRetry<T>(Func<Task<T>> action, int numRetries = 3)
        => Policy.Handle<SQLiteException>()
            .WaitAndRetryAsync(numRetries, PollyRetryAttempt)
            .ExecuteAsync(action);

    private static Task AttemptAndRetry(Func<Task> action, int numRetries = 3)
        => Policy.Handle<SQLiteException>()
            .WaitAndRetryAsync(numRetries, PollyRetryAttempt)
            .ExecuteAsync(action);

    /// <summary>
    /// attemptNumber starts at 1, so the second retry waits 1 second.
    /// </summary>
    private static TimeSpan PollyRetryAttempt(int attemptNumber) => TimeSpan.FromSeconds(attemptNumber * 0.5);

    /// <summary>
    /// The path is worked out again and logged on every read, including the several reads during
    /// OpenConnection.
    /// </summary>
    private static string DatabasePath
    {
        get
        {
            const string
                fileName = "badgernotes.db"; //Unique sqlite database file name   
            
            // The logger comes from the Prism container, so the container must be built before the
            // path is first read.
            var logger = Prism.Ioc.ContainerLocator.Container.Resolve<IAnalyticsLogger>(); 
            var xamarinFolder = FileSystem.AppDataDirectory; // the app's files folder, MyDocuments on Android
            var mauiFolder = Path.Combine(xamarinFolder, fileName);
            // Older location: the same file name in the parent folder of AppDataDirectory.
            var sqliteFilepath = Path.Combine(Path.Combine(new[] { Directory.GetParent(xamarinFolder)?.ToString() ?? string.Empty }), fileName);

            //Is the Xamarin db present and the maui one doesnt exists?
            if (File.Exists(sqliteFilepath) && !File.Exists(mauiFolder))
            {
                // Only the old file exists, so it stays in use and the data already stored in it
                // remains readable.
                logger.LogEvent("DBTypeUsed", new Dictionary<string, string>{{"Type","Xamarin"}});
                return sqliteFilepath;
            }

            // Does the Xamarin db exist but so does the new so we should delete the old and continue to normal
            if (File.Exists(sqliteFilepath) && File.Exists(mauiFolder))
            {
                try
                {
                    // Both files exist, so the new one wins and the old one is deleted. A failed
                    // delete is only logged, and the new path is still returned.
                    File.Delete(sqliteFilepath);
                }
                catch (Exception e)
                {
                    logger.LogEvent("DBTypeUsed", new Dictionary<string, string>{{"Attempted to delete but failed", e.Message}});
                }
            }
     
            // Reached when no old file exists or after the old file was handled, so the new
            // location is used.
            logger.LogEvent("DBTypeUsed", new Dictionary<string, string>{{"Type","Maui"}});
            return mauiFolder;

        }
    }
}
