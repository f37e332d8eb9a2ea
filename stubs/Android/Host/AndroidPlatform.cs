// Stands in for Xamarin.Forms.Platform.Android: the platform half of Xamarin.Forms that Forms.Init installs (platform
// services on the main looper, device info, system styles) and what its renderers would do for the app's pages and
// dialogs (enable and show pages, draw their web views, answer alerts, action sheets and prompts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Host
{
    static class AndroidPlatform
    {
        static readonly object dialogs = new object();

        /// <summary>What Forms.Init does: platform services bound to the main looper, device info, system styles, renderers, dialogs.</summary>
        internal static void Install()
        {
            Device.PlatformServices = new AndroidPlatformServices(Looper.MainLooper);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Unsubscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(dialogs, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName, (page, args) => Later(() => Alert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName, (page, args) => Later(() => ActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(dialogs, Page.PromptSignalName, (page, args) => Later(() => Prompt(args)));
        }

        /// <summary>What LoadApplication does: shows the application's pages from now on.</summary>
        internal static void Show(Application application) => new PageTracker(application);

        // A dialog is answered after it was shown, on the main thread, as a tap on it would be.
        static void Later(Action action) => Looper.MainLooper.Post(action, 0);

        static string NextAnswer() => AndroidHostRuntime.Answers.TryDequeue(out var answer) ? answer : null;

        static bool Is(string answer, string button) => button != null && string.Equals(answer?.Trim(), button, StringComparison.OrdinalIgnoreCase);

        /// <summary>An answer naming the cancel button cancels; any other answer, or none, accepts (when there is an accept button).</summary>
        static void Alert(AlertArguments args)
        {
            AndroidHostRuntime.Print($"[alert] {args.Title}: {args.Message} [{string.Join(" | ", new[] { args.Accept, args.Cancel }.Where(b => b != null))}]");
            var accept = args.Accept != null && !Is(NextAnswer(), args.Cancel);
            AndroidHostRuntime.Print($"[answer] {(accept ? args.Accept : args.Cancel)}");
            args.SetResult(accept);
        }

        /// <summary>An answer picks the button it names (else the cancel button); no answer picks the first button.</summary>
        static void ActionSheet(ActionSheetArguments args)
        {
            var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToList();
            AndroidHostRuntime.Print($"[action sheet] {args.Title} [{string.Join(" | ", buttons)}]");
            var answer = NextAnswer();
            var choice = answer == null ? buttons.FirstOrDefault() : buttons.FirstOrDefault(b => Is(answer, b)) ?? args.Cancel;
            AndroidHostRuntime.Print($"[answer] {choice}");
            args.SetResult(choice);
        }

        /// <summary>An answer is the text entered (the cancel button's name cancels); no answer accepts the initial value.</summary>
        static void Prompt(PromptArguments args)
        {
            AndroidHostRuntime.Print($"[prompt] {args.Title}: {args.Message} [{args.Accept} | {args.Cancel}]");
            var answer = NextAnswer();
            var text = Is(answer, args.Cancel) ? null : answer ?? args.InitialValue ?? "";
            AndroidHostRuntime.Print($"[answer] {text ?? args.Cancel}");
            args.SetResult(text);
        }

        /// <summary>
        /// Shows the page on top (the last modal page, else the main page) and, inside it, the flyout's detail or the
        /// container's current page: it enables the pages for the platform and sends Appearing/Disappearing as the
        /// shown pages change (main page set, modal push/pop, navigation push/pop, tab or detail change).
        /// </summary>
        sealed class PageTracker
        {
            readonly Application application;
            readonly HashSet<Page> watched = new HashSet<Page>();
            List<Page> shown = new List<Page>();

            public PageTracker(Application application)
            {
                this.application = application;
                application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Update(); };
                application.ModalPushed += (s, e) => Update();
                application.ModalPopped += (s, e) => Update();
                Update();
            }

            // As on a device, the pages shown by a change are drawn (and appear) in a later turn of the main loop.
            void Update()
            {
                var chain = new List<Page>();
                for (var page = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage; page != null; page = Inner(page))
                    chain.Add(page);
                Later(() => Show(chain));
            }

            void Show(List<Page> chain)
            {
                foreach (var page in chain)
                {
                    Watch(page);
                    Enable(page);
                    ShowWebViews(page);
                }
                var before = shown;
                shown = chain;
                if (chain.LastOrDefault() == before.LastOrDefault())
                    return;
                foreach (var page in before.Except(chain).Reverse())
                    page.SendDisappearing();
                var leaf = chain.LastOrDefault();
                AndroidHostRuntime.CurrentPage = leaf;
                if (leaf != null)
                    AndroidHostRuntime.Print($"[page] {leaf.GetType().Name} \"{leaf.Title}\"");
                foreach (var page in chain.Except(before))
                    page.SendAppearing();
            }

            // The web views of the page itself (those of pages inside it are drawn with those pages).
            static void ShowWebViews(Element element)
            {
                foreach (var child in ((IElementController)element).LogicalChildren.Where(c => !(c is Page)))
                {
                    if (child is WebView webView)
                        WebViewRenderer.Show(webView);
                    ShowWebViews(child);
                }
            }

            static Page Inner(Page page) => page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;

            static void Enable(Page page)
            {
                page.IsPlatformEnabled = true;
                foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                    Enable(child);
            }

            void Watch(Page page)
            {
                if (!watched.Add(page))
                    return;
                // a web view put on a page that has been shown is drawn at once
                page.DescendantAdded += (s, e) => { if (e.Element is WebView webView && shown.Contains(page)) WebViewRenderer.Show(webView); };
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed += Changed;
                    navigation.Popped += Changed;
                    navigation.PoppedToRoot += Changed;
                }
                else if (page is MultiPage<Page> multi)
                    multi.CurrentPageChanged += Changed;
                else if (page is FlyoutPage)
                    page.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(FlyoutPage.Detail)) Update(); };
            }

            void Changed(object sender, EventArgs e) => Update();
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly Looper looper;

            public AndroidPlatformServices(Looper looper)
            {
                this.looper = looper;
            }

            public bool IsInvokeRequired => Thread.CurrentThread != looper.Thread;

            public OSAppTheme RequestedTheme => AppCompatDelegate.DefaultNightMode == AppCompatDelegate.ModeNightYes ? OSAppTheme.Dark : OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => looper.Post(action, 0);

            public Ticker CreateTicker() => new LooperTicker(looper);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>Android's text sizes (sp) for the named sizes.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 14;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return typeof(Button).IsAssignableFrom(targetElementType) || typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
                }
            }

            /// <summary>The phone's theme defines no named colours beyond Forms' own: none by that name.</summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AndroidHost", "files"));

            public void OpenUriAction(Uri uri) => AndroidHostRuntime.Print($"[open] {uri}");

            /// <summary>Runs the callback on the main thread after each interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var millis = (long)interval.TotalMilliseconds;
                void Tick()
                {
                    if (callback())
                        looper.Post(Tick, millis);
                }
                looper.Post(Tick, millis);
            }

            public void QuitApplication() => AndroidHostRuntime.Quit();

            /// <summary>No native views are drawn here: a view takes no room of its own.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>The frame clock of animations: a signal every 16 ms on the main looper while enabled.</summary>
        sealed class LooperTicker : Ticker
        {
            readonly Looper looper;
            bool enabled;

            public LooperTicker(Looper looper)
            {
                this.looper = looper;
            }

            protected override void EnableTimer()
            {
                if (enabled)
                    return;
                enabled = true;
                void Frame()
                {
                    if (!enabled)
                        return;
                    SendSignals(-1);
                    looper.Post(Frame, 16);
                }
                looper.Post(Frame, 16);
            }

            protected override void DisableTimer() => enabled = false;
        }

        /// <summary>A phone screen of 1080 × 2400 pixels at 420 dpi (scale 2.625).</summary>
        sealed class AndroidDeviceInfo : DeviceInfo
        {
            const double Scale = 2.625;

            public override Size PixelScreenSize => new Size(1080, 2400);

            public override Size ScaledScreenSize => new Size(1080 / Scale, 2400 / Scale);

            public override double ScalingFactor => Scale;
        }

        /// <summary>The theme's text styles under Device.Styles' keys.</summary>
        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var services = Device.PlatformServices;
                Style Text(NamedSize size) => new Style(typeof(Label))
                {
                    Setters = { new Setter { Property = Label.FontSizeProperty, Value = services.GetNamedSize(size, typeof(Label), false) } }
                };
                return new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = Text(NamedSize.Title),
                    [Device.Styles.SubtitleStyleKey] = Text(NamedSize.Subtitle),
                    [Device.Styles.BodyStyleKey] = Text(NamedSize.Body),
                    [Device.Styles.CaptionStyleKey] = Text(NamedSize.Caption),
                    [Device.Styles.ListItemTextStyleKey] = Text(NamedSize.Medium),
                    [Device.Styles.ListItemDetailTextStyleKey] = Text(NamedSize.Small),
                };
            }
        }

        /// <summary>The app's private files, in a folder.</summary>
        sealed class FolderStorage : IIsolatedStorageFile
        {
            readonly string root;

            public FolderStorage(string root)
            {
                this.root = root;
                Directory.CreateDirectory(root);
            }

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
