/*
 * Keyed string store: async read, single-key removal returning bool, full clear.
 */
using System.Threading.Tasks;

namespace BadgerNotes.Migrations.Helpers
{
    public interface ILegacySecureStorage
    {
        Task<string> GetAsync(string key);
        bool Remove(string key);
        void RemoveAll();
    }
}
