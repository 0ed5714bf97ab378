/*
 * Moves the database password from the Xamarin.Auth account store into Xamarin.Essentials
 * SecureStorage, for installs that still have the old database file. MigrationCheck looks for that
 * file in the personal folder and, only if it exists, runs the migration. The migration reads the
 * stored account and copies its password, then sends an analytics event saying whether a password
 * was found. The old file is not removed here, so each call repeats the copy while the file
 * exists.
 */
using Android.App;
using BadgerNotes.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Environment = System.Environment;

namespace BadgerNotes.Droid.Migrations
{
    public class AndroidMigratePasswordService : IMigratePasswordService
    {
        /// <summary>
        /// This is the service name under which the old account was stored.
        /// </summary>
        private const string ServiceId = "PatientPortal";
        private const string PasswordMigrationTitle = "Password migration: ";
        public async Task MigrationCheck()
        {
            // The presence of this file is the only test for whether a migration is needed.
            string oldDbLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "patientportal.db");

            if (File.Exists(oldDbLocation))
            {
                await MigrateOldPassword();
            }            
        }

        private async Task MigrateOldPassword()
        {
            // Only an account with the username systemUser is used. FirstOrDefault gives null when
            // none exists, which leads to the "not found" event.
            var account = AccountStore.Create(Platform.CurrentActivity as Activity).FindAccountsForService(ServiceId).FirstOrDefault(x => x.Username == "systemUser");

            //try to migrate old password
            var container = Prism.PrismApplicationBase.Current.Container as IContainerProvider;
            var eventTrackerService = container.Resolve<IEventTrackerService>();
            if (account != null)
            {
                // The password is stored under the key DatabasePassword in the account's db
                // property, overwriting any value already in SecureStorage.
                await SecureStorage.SetAsync("DatabasePassword", account.Properties["db"]);
                eventTrackerService.SendEvent(AnalyticsEventType.Custom, new Dictionary<string, string> { { PasswordMigrationTitle, "matnotes.db password migrated" } }); 
            }
            else
            {
                eventTrackerService.SendEvent(AnalyticsEventType.Custom, new Dictionary<string, string> { { PasswordMigrationTitle, "matnotes.db password not found" } });
            }
        }
    }
}
