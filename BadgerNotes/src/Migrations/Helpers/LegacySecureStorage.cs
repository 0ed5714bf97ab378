using System;
using System.Threading.Tasks;
#if ANDROID
using BadgerNotes.Platforms.Android;
#endif
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Migrations.Helpers
{
    /// <summary>
    /// Reads values written under the old preferences name and decrypts them with the Android key
    /// store.
    /// </summary>
    public class LegacySecureStorage : ILegacySecureStorage
    {
        /// <summary>
        /// All legacy values live in this one preferences file, so clearing it removes them
        /// together.
        /// </summary>
        internal readonly string Alias = $"{AppInfo.PackageName}.{"xamarinessentials"}";

        public Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            var decryptedValue = string.Empty;
            // The lock object is new on every call, so it never makes two calls wait for each
            // other.
            var locker = new object();
            var encryptedValue = Preferences.Get(key, null, Alias);

            // An empty or missing stored value returns an empty string, not null.
            if (!string.IsNullOrEmpty(encryptedValue))
            {
#if ANDROID
                var encryptedBytes = Convert.FromBase64String(encryptedValue);
                lock (locker)
                {
                    var keyStore = new AndroidKeyStore(Platform.AppContext, Alias, false, this);
                    decryptedValue = keyStore.Decrypt(encryptedBytes);
                }
#endif
            }

            return Task.FromResult(decryptedValue);
        }

        public bool Remove(string key)
        {
            Preferences.Remove(key, Alias);
            return true;
        }

        public void RemoveAll()
        {
            Preferences.Clear(Alias);
        }
    }
}
