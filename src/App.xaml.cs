using System;
using Akavache;
using Akavache.Sqlite3;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace DemoMobileApp
{
    // Forces the linker to include the Akavache.Sqlite3 assembly so that it loads correctly without doing anything wonky
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // The type reference keeps the SQLite cache type in the build; this constructor is not
            // meant to run, and running it always throws.
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }

    //Need to tell the linker not to yank this out
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {

        }
    }

    public partial class App : Application
    {
        public App()
        {
            // The login page is wrapped in a NavigationPage so it can push further pages onto a
            // stack.
            this.MainPage = new NavigationPage(new LoginPage());
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            try
            {
                // Flushing on sleep writes pending secure-cache entries before the app may be
                // suspended or killed.
                BlobCache.Secure.Flush();
            }
            catch (Exception)
            {
                // Failures are caught and dropped so a flush error never crashes the app while it
                // goes to sleep.
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
