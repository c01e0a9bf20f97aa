// Plain stand-in for the phone that hosts the app: it does the platform's part (one UI thread,
// timers, animation ticks, alerts answered with their cancel button) and takes typed input, one
// command a line, in place of touches. Nothing is drawn: `show` prints the current page's state.
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PushNotification.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DemoMobileApp.Phone
{
    class Program : SynchronizationContext, IPlatformServices, ISystemResourcesProvider, IIsolatedStorageFile
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        // Each timer is its due time, its interval and its callback; only the UI thread touches them.
        readonly List<Tuple<DateTime, TimeSpan, Func<bool>>> timers = new List<Tuple<DateTime, TimeSpan, Func<bool>>>();
        readonly Thread uiThread = Thread.CurrentThread;
        // The app's isolated store, where UriImageSource keeps its image cache folder.
        readonly string store = Path.Combine(Path.GetTempPath(), "DemoMobileApp.Phone");
        int operations;
        Page current;

        static void Main()
        {
            new Program().Run(Console.In);
        }

        void Run(TextReader input)
        {
            SetSynchronizationContext(this);
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"Alert: {alert.Title}: {alert.Message} [{alert.Cancel}]");
                // Every alert is answered as if its cancel button were pressed, so a DisplayAlert
                // with accept and cancel always returns false here, where a user on a phone could
                // choose either button.
                alert.SetResult(false);
            });

            CrossPushNotification.Initialize<CrossPushNotificationListener>();
            CrossPushNotification.Current.Register();

            var app = new App();
            app.SendStart();
            RunUntilIdle();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Command(line.Trim());
                RunUntilIdle();
            }
            app.SendSleep();
            RunUntilIdle();
        }

        // Runs due timers and queued work, one at a time and each followed by a look at the screen,
        // until nothing is queued, timed or still awaited by an async void method.
        void RunUntilIdle()
        {
            while (true)
            {
                ShowCurrentPage();
                var due = timers.FirstOrDefault(timer => timer.Item1 <= DateTime.UtcNow);
                if (due != null)
                {
                    timers.Remove(due);
                    if (due.Item3())
                    {
                        timers.Add(Tuple.Create(DateTime.UtcNow + due.Item2, due.Item2, due.Item3));
                    }
                }
                else if (queue.TryTake(out var action, 5))
                {
                    action();
                }
                else if (timers.Count == 0 && Volatile.Read(ref operations) == 0 && queue.Count == 0)
                {
                    return;
                }
            }
        }

        // The current page is the top of the modal stack, else the navigation page's current page.
        void ShowCurrentPage()
        {
            var main = Application.Current.MainPage;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? (main as NavigationPage)?.CurrentPage ?? main;
            if (page != current)
            {
                current = page;
                page.IsPlatformEnabled = true;
                Console.WriteLine("Page: " + page.GetType().Name);
            }
        }

        void Command(string line)
        {
            if (line == "show")
            {
                Console.WriteLine($"{current.GetType().Name} \"{current.Title}\"");
                foreach (var field in current.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(field => field.IsDefined(typeof(GeneratedCodeAttribute))))
                {
                    Console.WriteLine($"  {field.Name}: {Describe((VisualElement)field.GetValue(current))}");
                }
                return;
            }
            var split = line.IndexOf('=');
            var name = split < 0 ? line : line.Substring(0, split);
            var view = current.FindByName<Element>(name);
            if (split >= 0 && view is Entry entry)
            {
                entry.Text = line.Substring(split + 1);
            }
            else if (split < 0 && view is Button button)
            {
                button.SendClicked();
            }
            else if (split < 0 && view is Entry completed)
            {
                completed.SendCompleted();
            }
            else
            {
                Console.WriteLine($"No {name} on {current.GetType().Name}.");
            }
        }

        static string Describe(VisualElement view)
        {
            switch (view)
            {
                case Entry entry:
                    return $"entry \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\"";
                case Button button:
                    return $"button \"{button.Text}\" enabled={button.IsEnabled} visible={button.IsVisible}";
                case BoxView box:
                    return $"box {box.Color.ToHex()} visible={box.IsVisible}";
                case Image image when image.Source is StreamImageSource stream:
                    using (var bytes = stream.Stream(CancellationToken.None).Result)
                    {
                        return $"image stream of {bytes.Length} bytes";
                    }
                case Image image:
                    return "image " + ((image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString());
                default:
                    return $"{view.GetType().Name} opacity={view.Opacity} visible={view.IsVisible} translation={view.TranslationX},{view.TranslationY}";
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        public bool IsInvokeRequired => Thread.CurrentThread != uiThread;

        /// <summary>
        /// The theme is always Light here, where a phone reports the user's own setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// The platform is always Android here, so any code that branches on Device.RuntimePlatform
        /// takes its Android path.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            queue.Add(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            BeginInvokeOnMainThread(() => timers.Add(Tuple.Create(DateTime.UtcNow + interval, interval, callback)));
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        // Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle and Caption, in points.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return this;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Path.Combine(store, path)));
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Path.Combine(store, path));
            return Task.CompletedTask;
        }

        public IResourceDictionary GetSystemResources()
        {
            // An empty dictionary here, so none of the system styles a phone supplies can be
            // found.
            return new ResourceDictionary();
        }

        // What only a renderer or the phone's own services would call.
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        public Task<bool> GetFileExistsAsync(string path) => throw new NotSupportedException();
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => throw new NotSupportedException();
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => throw new NotSupportedException();
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => throw new NotSupportedException();
    }

    // Ticks about sixty times a second through the UI thread's timers while an animation runs.
    class PhoneTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                {
                    SendSignals();
                }
                return enabled;
            });
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }
}
