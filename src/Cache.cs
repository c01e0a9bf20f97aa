/*
 * Stores, reads and removes objects by key through Akavache's encrypted BlobCache.Secure store,
 * behind the ICache interface. Constructing a Cache sets the Akavache application name.
 */
using Akavache;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DemoMobileApp
{
    public class Cache : ICache
    {
        public Cache()
        {
            BlobCache.ApplicationName = "DemoMobile";
        }

        public async Task RemoveObject(string key)
        {
            // Any exception from invalidation is swallowed, so removing an absent key or a failed
            // removal does nothing visible.
            try
            {
                await BlobCache.Secure.Invalidate(key);
            }
            catch (Exception)
            {
            }
        }

        public async Task<T> GetObject<T>(string key)
        {
            try
            {
                return await BlobCache.Secure.GetObject<T>(key);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // A missing key yields default(T): null for reference types, 0 for an int.
                return default(T);
            }
        }

        /// <param name="key">The key of the object.</param>
        /// <param name="value">The actual object.</param>
        public async Task InsertObject<T>(string key, T value)
        {
            // A null expiration stores the entry with no expiry time.
            await BlobCache.Secure.InsertObject<T>(key, value, null);
        }
    }
}
