using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Host;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Droid;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>Tests that start the app run one at a time: the main thread, Forms and the app's statics belong to the process.</summary>
    [CollectionDefinition(AppHost.Collection, DisableParallelization = true)]
    public sealed class AppHostCollection
    {
    }

    /// <summary>
    /// The app as the phone starts it: MainActivity through the Android stand-in's host runtime (create, start,
    /// resume), its storage (SecureStorage, Preferences) in a fresh folder. The test's thread is the main thread:
    /// the app runs only while a test waits on it.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public const string Collection = "App";
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        readonly string folder = Path.Combine(Path.GetTempPath(), "elnorex-app-" + Guid.NewGuid().ToString("N"));
        readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly SynchronizationContext context = SynchronizationContext.Current;
        readonly StringWriter screen = new StringWriter();

        AppHost()
        {
            // the stand-ins keep the app's files under the local app-data folder, which is $XDG_DATA_HOME here
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            AndroidHostRuntime.Out = screen;
            AndroidHostRuntime.Answers.Clear();
        }

        /// <summary>
        /// As on a phone, the app's Android assembly is in the process before anything initialises Forms: DependencyService
        /// looks for the app's services ([assembly: Dependency]) once, in the assemblies loaded at its first use.
        /// </summary>
        [ModuleInitializer]
        internal static void LoadTheApp() => _ = typeof(MainActivity).Assembly;

        /// <summary>A first run of the app.</summary>
        public static AppHost Start()
        {
            var host = new AppHost();
            // a new install in a new process has chosen no controller; this process's app service (a static) still holds one,
            // and its unit converter and SignalR client (statics) the last test's units: the new install's are the defaults
            var service = Elnorex.Mobile.App.ApplicationService;
            if (service != null)
            {
                service.SelectedController = null;
                service.TemperatureUnitOfMeasure = service.TemperatureUnitOfMeasure;
                service.TdsUnitOfMeasure = service.TdsUnitOfMeasure;
                service.VpdUnitOfMeasure = service.VpdUnitOfMeasure;
                service.LightLevelUnitOfMeasure = service.LightLevelUnitOfMeasure;
            }
            // nor has it the controllers the cloud client cached (a static) for the last test's cloud
            ((System.Collections.IDictionary)typeof(Elnorex.Services.CloudApi.CloudApiClient).GetField("_containerCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            AndroidHostRuntime.Start(typeof(MainActivity));
            return host;
        }

        /// <summary>A first run: the user accepts the terms and logs in with the seeded account's e-mail and the password given.</summary>
        public static AppHost LogIn(string password = CloudFixture.Password)
        {
            var app = Start();
            app.WaitFor<TermsOfServicePage>();
            app.Tap("Accept");
            var login = (LoginViewModel)app.WaitFor<LoginPage>().BindingContext;
            login.EmailAddress = CloudFixture.Email;
            login.Password = password;
            app.Tap("Log In");
            return app;
        }

        /// <summary>The app's process ends and a new one starts it again, on the same storage.</summary>
        public void Restart() => AndroidHostRuntime.Start(typeof(MainActivity));

        /// <summary>What the host printed: activities, pages ("[page] Type \"Title\""), dialogs and their answers.</summary>
        public IReadOnlyList<string> Screen => screen.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        public IEnumerable<string> Alerts => Screen.Where(line => line.StartsWith("[alert]"));

        /// <summary>The user's answer to the next dialog (an alert's button, an action sheet's choice, a prompt's text).</summary>
        public void Answer(string answer) => AndroidHostRuntime.Answers.Enqueue(answer);

        /// <summary>Runs the app until the condition holds; fails the test with what the screen showed if it does not.</summary>
        public void RunUntil(Func<bool> condition, string what, TimeSpan? timeout = null)
        {
            Assert.True(AndroidHostRuntime.RunUntil(condition, timeout ?? Wait), $"{what} did not happen. The screen:\n{screen}");
        }

        /// <summary>Runs the app until a page of the type is on screen.</summary>
        public T WaitFor<T>(TimeSpan? timeout = null) where T : Page
        {
            RunUntil(() => AndroidHostRuntime.CurrentPage is T, typeof(T).Name + " on screen", timeout);
            return (T)AndroidHostRuntime.CurrentPage;
        }

        /// <summary>Taps the visible button of the page on screen that shows the text, as a user would.</summary>
        public void Tap(string text)
        {
            var button = Visible(AndroidHostRuntime.CurrentPage).OfType<Button>().FirstOrDefault(b => b.Text == text);
            Assert.True(button != null && button.IsEnabled, $"No button \"{text}\" to tap. The screen:\n{screen}");
            ((IButtonController)button).SendClicked();
        }

        /// <summary>The element and every element inside it.</summary>
        public static IEnumerable<Element> Views(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Views));

        static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement view && !view.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var inner in Visible(child))
                    yield return inner;
        }

        public void Dispose()
        {
            // What the app still has in flight (a request awaiting its answer) ends on its main thread before the process
            // ends: the next start's app shares this process's statics (the cloud client and the lock of its container cache).
            var cacheLock = (SemaphoreSlim)typeof(Elnorex.Services.CloudApi.CloudApiClient).GetField("_semaphoreSlim", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(5) && (AndroidHostRuntime.RunOne(TimeSpan.FromMilliseconds(250)) || cacheLock.CurrentCount == 0))
            {
            }
            AndroidHostRuntime.Quit();
            // nor may its pages, still subscribed to the app's messages, answer the next app's (a new process has none)
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            AndroidHostRuntime.Out = Console.Out;
            AndroidHostRuntime.Answers.Clear();
            SynchronizationContext.SetSynchronizationContext(context);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // a file the app's work in the background still writes: the temp folder keeps it
            }
        }
    }
}
