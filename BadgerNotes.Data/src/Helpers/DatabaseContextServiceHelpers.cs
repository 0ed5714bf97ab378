using System;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.Core.FileModel;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Newtonsoft.Json;
using SQLite;

namespace BadgerNotes.Data.Helpers;

/// <summary>
/// DatabaseContextService
/// </summary>
internal static class DatabaseContextServiceHelpers
{
    /// <summary>
    /// Loads the initial license key.
    /// </summary>
    public static async Task ValidateBadgerNotesSqlCipherLicense(SQLiteAsyncConnection connectionAsync, SQLiteConnection connection)
    {
        var licenseQuery = "PRAGMA cipher_license = 'YOUR_SQLCIPHER_LICENSE_KEY'";

        // Async Connection
        await connectionAsync
            .ExecuteScalarAsync<int>(licenseQuery)
            .ConfigureAwait(false);

        // Sync connection
        connection
            .ExecuteScalar<int>(licenseQuery);
    }
}
