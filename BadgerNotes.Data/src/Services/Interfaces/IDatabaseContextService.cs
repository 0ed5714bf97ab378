/*
 * Declares access to a local database: setting it up, opening and closing the connection, and
 * async and sync forms of insert, update, delete, scalar, execute and query calls.
 */
using SQLite;

namespace BadgerNotes.Data.Services.Interfaces
{
    public interface IDatabaseContextService
    {
        Task InitialiseDatabase();

        Task CloseConnection();

        Task<bool> OpenConnection();

        Task DeleteAllAsync<T>();

        Task InsertAsync<T>(T item) where T : new();

        void Insert<T>(T item) where T : new();

        Task UpdateAsync<T>(T item) where T : new();

        int Update<T>(T item) where T : new();

        Task DeleteAsync<T>(T item) where T : new();

        int Delete<T>(object item) where T : new();

        /// <summary>
        /// Deletes by key, given as a string here or as an int in the next overload.
        /// </summary>
        Task DeleteAsync<T>(string id) where T : new();

        Task DeleteAsync<T>(int id) where T : new();

        /// <summary>
        /// The query takes positional arguments through args, while ExecuteAsync and Execute take
        /// only the query text.
        /// </summary>
        Task<T> ExecuteScalarAsync<T>(string query, params object[] args) where T : new();

        Task<int> ExecuteAsync(string query);

        T ExecuteScalar<T>(string query, params object[] args) where T : new();

        int Execute(string query);

        Task<List<T>> QueryAsync<T>(string query, params object[] args)  where T : new();

        List<T> Query<T>(string query, params object[] args) where T : new();

        Task<List<T>> Table<T>() where T : new();
    }
}
