/*
 * Single async migration operation whose bool result reports the outcome.
 */
using System.Threading.Tasks;

namespace BadgerNotes.Migrations
{
    public interface IMigrateSecureStorageService
    {
        Task<bool> MigrateSecureStorageAsync();
    }
}
