using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Content;
using Android.Net.Wifi;
using Elnorex.Mobile.Areas.AccountSetup.Models;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Droid.Blufi;
using Elnorex.Mobile.Helpers;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Mobile.Views.Pages;
using Elnorex.SoftAp;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>
    /// The user sets up a controller from Settings → Add New Hardware, whose portal wizard hands over to the app
    /// (JavascriptApi): over Bluetooth (BluFi) the controller is found, given the home Wi-Fi and registered (with a wrong
    /// password it never comes online); an older controller is given it over its soft-AP setup network (HTTP) and
    /// registered to a new room; an Ethernet controller is registered by its serial number typed in on the QR scanner. From
    /// Settings → Update Controller WiFi a registered controller is moved to another network, over BluFi or over its soft-AP
    /// setup network (TCP).
    /// </summary>
    [Collection(AppHost.Collection)]
    public class SetupJobTests : IClassFixture<CloudFixture>
    {
        // the controllers of the cloud stand-in's inventory, not registered to anyone yet, and two of the user's own
        const string BlufiSerial = "e00fce68aa11bb22cc33dd44";
        const string EthernetSerial = "e00fce68ee55ff6677889900";
        const string OlderSerial = "e00fce6830c1d2e3f4a5b6c7";
        const string VegRoomSerial = "e00fce68f0e1d2c3b4a59687";
        const string FlowerRoomSerial = "e00fce6812a4b5c6d7e8f901";

        /// <summary>The phone reaches a controller's soft-AP where the app's settings say: free loopback ports, chosen before any app type starts.</summary>
        [ModuleInitializer]
        internal static void ChooseSoftApAddresses()
        {
            System.Environment.SetEnvironmentVariable("ELNOREX_SOFTAP_TCP_PORT", CloudFixture.FreePort().ToString());
            System.Environment.SetEnvironmentVariable("ELNOREX_SOFTAP_URI", $"http://127.0.0.1:{CloudFixture.FreePort()}/");
        }

        [Fact]
        public void ABluetoothControllerNearbyIsGivenTheHomeWifiAndRegisteredToTheAccount()
        {
            var controller = new BlufiController("24:0A:C4:12:34:56", BlufiSerial,
                new Dictionary<string, string> { ["Greenhouse"] = "leafy-2024", ["Neighbour"] = "x" }).PlaceInRange();
            try
            {
                using (var app = AppHost.LogIn())
                {
                    GiveWifiOverBluetooth(app, BlufiSerial, "Greenhouse", "leafy-2024");
                    Assert.Equal("Greenhouse", controller.StaSsid);
                    Assert.True(controller.IsWifiConnected);

                    // E6: once the controller is online, the user names it and registers it
                    Register(app, "Veg Room");
                }
            }
            finally
            {
                lock (BluetoothAdapter.DefaultAdapter.DevicesInRange)
                    BluetoothAdapter.DefaultAdapter.DevicesInRange.Remove(controller.Device);
            }
        }

        [Fact]
        public void AControllerGivenAWrongWifiPasswordNeverComesOnline()
        {
            var controller = new BlufiController("24:0A:C4:12:34:57", BlufiSerial, new Dictionary<string, string> { ["Greenhouse"] = "leafy-2024" }).PlaceInRange();
            try
            {
                using (var app = AppHost.LogIn())
                {
                    GiveWifiOverBluetooth(app, BlufiSerial, "Greenhouse", "leafy-2025");
                    Assert.False(controller.IsWifiConnected);
                    // the app asks the cloud a dozen times, five seconds apart
                    app.RunUntil(() => Visible<Label>(app).Any(l => l.Text.StartsWith("The device did not come online.")), "the device offline", System.TimeSpan.FromSeconds(90));
                    Assert.DoesNotContain(Visible<Button>(app), b => b.Text == "Register Device");
                }
            }
            finally
            {
                lock (BluetoothAdapter.DefaultAdapter.DevicesInRange)
                    BluetoothAdapter.DefaultAdapter.DevicesInRange.Remove(controller.Device);
            }
        }

        [Fact]
        public void TheUserMovesARegisteredControllerToAnotherWifiFromSettings()
        {
            // S17 through E2–E6: the phone sees a controller's setup network and an ordinary one, and the Veg Room's controller over Bluetooth
            var phoneWifi = ((WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService)).NetworksInRange;
            var controller = new BlufiController("24:0A:C4:65:43:21", VegRoomSerial, new Dictionary<string, string> { ["Shop"] = null }).PlaceInRange();
            phoneWifi.Add("Photon-1A2B");
            phoneWifi.Add("Home");
            try
            {
                using (var app = AppHost.LogIn())
                {
                    OpenSettings(app, "Update Controller WiFi");
                    app.WaitFor<AutoConfigureWifiPage>();
                    Assert.DoesNotContain(Visible<Button>(app), b => b.Text == "Set Up an Ethernet Device");
                    app.Tap("Get Started");

                    PickFound(app, VegRoomSerial.GetDisplayName());
                    var list = Visible<ListView>(app).Single();
                    Assert.Equal(new[] { VegRoomSerial.GetDisplayName(), "Photon-1A2B" }, ((IEnumerable<AccessPoint>)list.ItemsSource).Select(ap => ap.Ssid));

                    app.WaitFor<ControllerConnectedPage>();
                    TapWhenShown(app, "Next");
                    app.WaitFor<ConfigureControllerWifiPage>();
                    Pick<AccessPoint>(app, ap => ap.Ssid == "Shop");
                    app.Tap("Next");

                    app.WaitFor<RegisterControllerPage>();
                    Assert.Equal("Shop", controller.StaSsid);
                    app.RunUntil(() => Visible<Label>(app).Any(l => l.Text == "This device is already registered to your account."), "the registration check", System.TimeSpan.FromSeconds(40));
                    TapWhenShown(app, "Go to Dashboard");
                    app.WaitFor<HomeTabbedPage>();
                    Assert.Equal("Veg Room", Elnorex.Mobile.App.ApplicationService.SelectedController.Name);
                    Assert.Empty(app.Alerts);
                }
            }
            finally
            {
                phoneWifi.Remove("Photon-1A2B");
                phoneWifi.Remove("Home");
                lock (BluetoothAdapter.DefaultAdapter.DevicesInRange)
                    BluetoothAdapter.DefaultAdapter.DevicesInRange.Remove(controller.Device);
            }
        }

        [Fact]
        public void AControllerInSetupModeIsGivenANewWifiOverItsSetupNetwork()
        {
            // E2, E4, E5 over the soft-AP (TCP): the Flower Room's controller serves its setup network, which the phone sees
            using (var controller = new SoftApController(FlowerRoomSerial, "Photon-F901", new Dictionary<string, string> { ["Greenhouse"] = "leafy-2024" }))
            using (var app = AppHost.LogIn())
            {
                OpenSettings(app, "Update Controller WiFi");
                app.WaitFor<AutoConfigureWifiPage>();
                app.Tap("Get Started");
                PickFound(app, "Photon-F901");

                // the phone joins the setup network; the controller answers with its device id (firmware 305: TCP)
                app.WaitFor<ControllerConnectedPage>();
                TapWhenShown(app, "Next");
                GiveWifiOverSetupNetwork(app, "Greenhouse", "leafy-2024");
                Assert.Equal("Greenhouse", controller.StaSsid);
                Assert.True(controller.IsWifiConnected);
                TapWhenShown(app, "Go to Dashboard", 40);
                app.WaitFor<HomeTabbedPage>();
                Assert.Equal("Flower Room", Elnorex.Mobile.App.ApplicationService.SelectedController.Name);
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void AnOlderControllerIsGivenTheHomeWifiOverHttpAndRegisteredToANewRoom()
        {
            // E2–E6 with Legacy Communications (the soft-AP's HTTP service): the app does not know this controller's firmware
            using (var controller = new SoftApController(OlderSerial, "Photon-B6C7", new Dictionary<string, string> { ["Greenhouse"] = "leafy-2024" }))
            using (var app = AppHost.LogIn())
            {
                StartWizard(app, api => api.setup_device());
                app.WaitFor<AutoConfigureWifiPage>();
                app.Tap("Get Started");
                PickFound(app, "Photon-B6C7");

                var connected = app.WaitFor<ControllerConnectedPage>();
                app.RunUntil(() => Visible<Switch>(app).Any(s => AccountSteps.Labelled(s, "Legacy Communications")), "the Legacy Communications switch");
                Visible<Switch>(app).Single(s => AccountSteps.Labelled(s, "Legacy Communications")).IsToggled = true;
                Assert.Equal(ConfigureControllerWifiServiceType.Http, ((ControllerConnectedViewModel)connected.BindingContext).ControllerWifiServiceType);
                app.Tap("Next");
                GiveWifiOverSetupNetwork(app, "Greenhouse", "leafy-2024");
                Assert.Equal(("Greenhouse", "leafy-2024"), (controller.StaSsid, controller.StaPassword));

                // the controller requires a room: the user creates one
                Register(app, "Propagation", "Seedling Room");
            }
        }

        [Fact]
        public void TheUserJoinsTheControllersSetupNetworkByHandAndTheAppFindsTheController()
        {
            // E3: the phone is already on the controller's setup network; the app notices the controller answer
            using (new SoftApController(FlowerRoomSerial, "Photon-F901", new Dictionary<string, string> { ["Greenhouse"] = "leafy-2024", ["Barn"] = "hay" }))
            using (var app = AppHost.LogIn())
            {
                OpenSettings(app, "Update Controller WiFi");
                app.WaitFor<AutoConfigureWifiPage>();
                app.Tap("Get Started");
                TapWhenShown(app, "Set Up Manually");
                app.WaitFor<ManualConfigureWifiPage>();
                app.WaitFor<ControllerConnectedPage>();
                TapWhenShown(app, "Next");
                app.WaitFor<ConfigureControllerWifiPage>();
                app.RunUntil(() => Visible<ListView>(app).Any(l => (l.ItemsSource as IEnumerable<AccessPoint>)?.Select(ap => ap.Ssid).SequenceEqual(new[] { "Barn", "Greenhouse" }) == true), "the controller's networks");
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void AnEthernetControllerIsRegisteredByItsSerialNumberTypedInOnTheScanner()
        {
            using (var app = AppHost.LogIn())
            {
                StartWizard(app, api => api.launch_ethernet_setup());

                // E7: no QR code at hand: the user types the serial number in
                app.WaitFor<ScanRegisterControllerPage>();
                app.Tap("Enter code manually");
                var serial = Visible<Entry>(app).Single();
                serial.Text = EthernetSerial;
                ((IEntryController)serial).SendCompleted();

                app.WaitFor<RegisterControllerPage>();
                Register(app, "Clone Room");
            }
        }

        [Fact]
        public void AControllersQrCodeHeldBeforeTheCameraOpensOneRegistrationPage()
        {
            using (var app = AppHost.LogIn())
            {
                StartWizard(app, api => api.launch_ethernet_setup());
                var camera = AppHost.Views(app.WaitFor<ScanRegisterControllerPage>()).OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().Single();
                app.RunUntil(() => camera.IsScanning, "the camera");

                // the label's QR code stays in view for two frames
                var code = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300 } }.Write(EthernetSerial);
                var frame = new ZXing.RGBLuminanceSource(code.Pixels, code.Width, code.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32);
                camera.CaptureFrame(frame);
                camera.CaptureFrame(frame);

                var register = app.WaitFor<RegisterControllerPage>();
                Android.Host.AndroidHostRuntime.RunUntil(() => false, System.TimeSpan.FromSeconds(2));
                Assert.Single(register.Navigation.NavigationStack.OfType<RegisterControllerPage>());
            }
        }

        /// <summary>The dashboard's gear, then the item of the settings menu.</summary>
        static void OpenSettings(AppHost app, string item) => AccountSteps.Choose(AccountSteps.OpenSettings(app), item);

        /// <summary>Settings → Add New Hardware; the portal's wizard there calls the app's bridge.</summary>
        static void StartWizard(AppHost app, System.Func<JavascriptApi, Task<bool>> call)
        {
            OpenSettings(app, "Add New Hardware");
            app.WaitFor<AddHardwareView>();
            var done = call(new JavascriptApi());
            app.RunUntil(() => done.IsCompleted, "the wizard's call");
            Assert.True(done.Result);
        }

        /// <summary>E1–E5 from the wizard over Bluetooth: the controller listed under its serial number is given the network and password.</summary>
        static void GiveWifiOverBluetooth(AppHost app, string serial, string ssid, string password)
        {
            StartWizard(app, api => api.setup_device());

            // E1: the welcome screen, then (permissions granted, radios on) straight to the scan
            app.WaitFor<AutoConfigureWifiPage>();
            app.Tap("Get Started");

            // E2: the controller answers over BluFi with its serial number and is listed under it
            var found = PickFound(app, serial.GetDisplayName());
            Assert.True(found.IsBlufi);

            // E4: the phone is linked to the controller
            app.WaitFor<ControllerConnectedPage>();
            TapWhenShown(app, "Next");

            // E5: the networks the controller sees; the user picks the home one and types its password
            app.WaitFor<ConfigureControllerWifiPage>();
            Pick<AccessPoint>(app, ap => ap.Ssid == ssid);
            Visible<Entry>(app).Single().Text = password;
            app.Tap("Next");
            app.WaitFor<RegisterControllerPage>();
        }

        /// <summary>E5 over the soft-AP: the user picks the network, sees its security and types its password.</summary>
        static void GiveWifiOverSetupNetwork(AppHost app, string ssid, string password)
        {
            app.WaitFor<ConfigureControllerWifiPage>();
            Pick<AccessPoint>(app, ap => ap.Ssid == ssid);
            app.RunUntil(() => Visible<Label>(app).Any(l => l.Text == "Security: WPA2_AES_PSK"), "the network's security");
            // the user takes a moment to type the password (meanwhile the app fetches the controller's key)
            var typing = System.Diagnostics.Stopwatch.StartNew();
            app.RunUntil(() => typing.Elapsed.TotalSeconds > 1, "the typing");
            Visible<Entry>(app).Single().Text = password;
            app.Tap("Next");
            app.WaitFor<RegisterControllerPage>();
        }

        /// <summary>
        /// Names the device and registers it (to a new room, when the controller requires one); the account's controller
        /// list (the flyout, refreshed from the cloud) shows it, and the user goes on to its profile.
        /// </summary>
        static void Register(AppHost app, string name, string newRoom = null)
        {
            app.RunUntil(() => Visible<Button>(app).Any(b => b.Text == "Register Device"), "the registration form", System.TimeSpan.FromSeconds(40));
            Visible<Entry>(app).Single().Text = name;
            app.Tap("Register Device");
            if (newRoom != null)
            {
                app.Answer(newRoom);
                TapWhenShown(app, "Create New Room");
            }
            app.RunUntil(() => Visible<Label>(app).Any(l => l.Text == "The device is registered to your account."), "the registration");
            var controllers = AppHost.Views(((FlyoutPage)Application.Current.MainPage).Flyout).OfType<ListView>().Single();
            app.RunUntil(() => Rows(controllers).Contains(newRoom ?? name), "the new controller in the list");
            TapWhenShown(app, "Continue Setup");
            Assert.Equal(newRoom ?? name, ((ControllerProfileViewModel)app.WaitFor<ControllerProfilePage>().BindingContext).DeviceName);
            Assert.Empty(app.Alerts);
        }

        /// <summary>Taps the row of the page's visible list once it shows the item.</summary>
        static T Pick<T>(AppHost app, System.Func<T, bool> which) where T : class
        {
            T item = default;
            ListView list = null;
            app.RunUntil(() =>
            {
                list = Visible<ListView>(app).FirstOrDefault();
                item = (list?.ItemsSource as IEnumerable<object>)?.OfType<T>().FirstOrDefault(which);
                return item != null;
            }, $"a {typeof(T).Name} to pick");
            list.SelectedItem = item;
            return item;
        }

        /// <summary>Picks the device from the scan's list; until the scan has found it, the user taps Refresh.</summary>
        static AccessPoint PickFound(AppHost app, string name)
        {
            bool Found() => Visible<ListView>(app).Any(l => (l.ItemsSource as IEnumerable<AccessPoint>)?.Any(ap => ap.Ssid == name) == true);
            for (var i = 0; i < 3 && !Android.Host.AndroidHostRuntime.RunUntil(Found, System.TimeSpan.FromSeconds(5)); i++)
                TapWhenShown(app, "Refresh");
            return Pick<AccessPoint>(app, ap => ap.Ssid == name);
        }

        static void TapWhenShown(AppHost app, string button, int seconds = 20)
        {
            app.RunUntil(() => Visible<Button>(app).Any(b => b.Text == button), $"the button \"{button}\"", System.TimeSpan.FromSeconds(seconds));
            app.Tap(button);
        }

        /// <summary>The texts of the list's rows, as its template shows them.</summary>
        static IEnumerable<string> Rows(ListView list) => (list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).SelectMany(item =>
        {
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return AppHost.Views(cell).OfType<Label>().Select(l => l.Text);
        }).ToList();

        static IEnumerable<T> Visible<T>(AppHost app) where T : Element =>
            AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<T>().Where(v => Shown(v));

        static bool Shown(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }
    }
}
