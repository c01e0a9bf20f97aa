// Stand-in for the Akavache cache library (Akavache and Akavache.Sqlite3), with only what the app
// calls. Objects are kept as JSON in a SQLite file; unlike the real secure cache it does not encrypt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Akavache.Sqlite3;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace Akavache
{
    public static class BlobCache
    {
        static SQLitePersistentBlobCache secure;

        public static string ApplicationName { get; set; }

        // Opened on first use, in a folder named by ApplicationName under the local application data.
        public static SQLitePersistentBlobCache Secure
        {
            get
            {
                if (secure == null)
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ApplicationName);
                    Directory.CreateDirectory(folder);
                    secure = new SQLitePersistentBlobCache(Path.Combine(folder, "secret.db"));
                }
                return secure;
            }
        }
    }
}

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache
    {
        readonly string connectionString;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            connectionString = "Data Source=" + databaseFile;
            Execute("CREATE TABLE IF NOT EXISTS CacheElement (Key TEXT PRIMARY KEY, Value TEXT NOT NULL, Expiration INTEGER)", null);
        }

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Start(() =>
            {
                Execute("INSERT OR REPLACE INTO CacheElement (Key, Value, Expiration) VALUES ($key, $value, $expiration)", key, JsonConvert.SerializeObject(value), absoluteExpiration?.UtcTicks);
            });
        }

        // Fails with KeyNotFoundException for a key that is absent or expired.
        public IObservable<T> GetObject<T>(string key)
        {
            return Observable.Start(() =>
            {
                var json = Execute("SELECT Value FROM CacheElement WHERE Key = $key AND (Expiration IS NULL OR Expiration > $expiration)", key, expiration: DateTimeOffset.UtcNow.UtcTicks);
                if (json == null)
                {
                    throw new KeyNotFoundException("The given key was not present in the cache: " + key);
                }
                return JsonConvert.DeserializeObject<T>((string)json);
            });
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return Observable.Start(() =>
            {
                Execute("DELETE FROM CacheElement WHERE Key = $key", key);
            });
        }

        // Every write is committed when it is made, so there is nothing left to write.
        public IObservable<Unit> Flush()
        {
            return Observable.Return(Unit.Default);
        }

        object Execute(string sql, string key, object value = null, object expiration = null)
        {
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddWithValue("$key", (object)key ?? DBNull.Value);
                command.Parameters.AddWithValue("$value", value ?? DBNull.Value);
                command.Parameters.AddWithValue("$expiration", expiration ?? DBNull.Value);
                return command.ExecuteScalar();
            }
        }
    }
}
