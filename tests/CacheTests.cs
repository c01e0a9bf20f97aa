/*
 * Tests the app's object cache in a data folder that is new for each run: an object inserted
 * through one Cache is read back through another Cache and then removed.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DemoMobileApp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestData
    {
        // The cache's folder, for this process and the phones it starts, is a new one for each run.
        [ModuleInitializer]
        public static void UseNewDataFolder()
        {
            // On Linux, .NET takes LocalApplicationData from XDG_DATA_HOME, so the cache's
            // database is created in this empty temporary folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }
    }

    public class CacheTests
    {
        [Fact]
        public async Task InsertedObjectComesBackUntilRemoved()
        {
            var cache = new Cache();
            await cache.InsertObject("LoginResp", new LoginResp { ErrCode = "000", Name = "Ann" });

            var stored = await new Cache().GetObject<LoginResp>("LoginResp");
            Assert.Equal("Ann", stored.Name);

            await cache.RemoveObject("LoginResp");
            // A missing key is expected to give default(T), which is null here and 0 for the int
            // below, rather than an error.
            Assert.Null(await cache.GetObject<LoginResp>("LoginResp"));
            Assert.Equal(0, await cache.GetObject<int>("never set"));
        }
    }
}
