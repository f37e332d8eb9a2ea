// Stands in for a controller's soft-AP setup service (a device): the setup Wi-Fi network a controller in setup mode serves,
// and the TCP and HTTP ends it answers on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Content;
using Android.Net.Wifi;

namespace Elnorex.SoftAp
{
    /// <summary>
    /// A controller in setup mode. Its setup network is in the phone's Wi-Fi range, and the phone reaches it where the
    /// app's settings say: TCP at ELNOREX_SOFTAP_TCP_HOST:ELNOREX_SOFTAP_TCP_PORT (127.0.0.1:5609) and HTTP at
    /// ELNOREX_SOFTAP_URI (http://127.0.0.1/). Over TCP each connection carries one command ("name\nlength\n\nbody") and
    /// gets one JSON answer; over HTTP the route names the command (GET /hello, /scan-ap, /public-key; POST /device-id,
    /// /configure-ap, /connect-ap with the JSON body). Both work on the same state: device-id, public-key (its RSA key, DER
    /// SubjectPublicKeyInfo as hex), scan-ap (the networks it sees), configure-ap (a network and its password,
    /// RSA-encrypted as hex) and connect-ap (it joins the network configured, if it sees it and the password is right, and
    /// tells the cloud service whether it is on Wi-Fi, as a controller connects to the cloud once on Wi-Fi).
    /// </summary>
    public sealed class SoftApController : IDisposable
    {
        const int Wpa2AesPsk = 0x00400004;
        static readonly HttpClient cloud = new HttpClient { BaseAddress = new Uri(Setting("ELNOREX_CLOUD_API_URI", "http://127.0.0.1:5080/")) };
        readonly TcpListener listener = new TcpListener(IPAddress.Parse(Setting("ELNOREX_SOFTAP_TCP_HOST", "127.0.0.1")), int.Parse(Setting("ELNOREX_SOFTAP_TCP_PORT", "5609")));
        readonly HttpListener web = new HttpListener();
        readonly RSA key = RSA.Create(1024);
        readonly IDictionary<string, string> networks;
        readonly IList<string> phoneWifi = ((WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService)).NetworksInRange;

        /// <param name="ssid">The controller's setup network.</param>
        /// <param name="networks">SSID → password the network wants (null: any).</param>
        public SoftApController(string serialNumber, string ssid, IDictionary<string, string> networks)
        {
            SerialNumber = serialNumber;
            Ssid = ssid;
            this.networks = networks;
            listener.Start();
            web.Prefixes.Add(new Uri(Setting("ELNOREX_SOFTAP_URI", "http://127.0.0.1/")).GetLeftPart(UriPartial.Authority) + "/");
            web.Start();
            _ = Serve();
            _ = ServeWeb();
            lock (phoneWifi)
                phoneWifi.Add(ssid);
        }

        public string SerialNumber { get; }

        public string Ssid { get; }

        public string StaSsid { get; private set; }

        public string StaPassword { get; private set; }

        public bool IsWifiConnected { get; private set; }

        /// <summary>
        /// Puts the controller of the settings in setup mode, if there is one: SOFTAP_CONTROLLER ("serial@setup SSID")
        /// seeing the networks of SOFTAP_NETWORKS ("Home=password;Shop;…", a network without "=" takes any password).
        /// </summary>
        public static SoftApController PlaceFromEnvironment()
        {
            var controller = Setting("SOFTAP_CONTROLLER", "").Split('@');
            if (controller.Length != 2)
                return null;
            var networks = Setting("SOFTAP_NETWORKS", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => n.Trim().Split(new[] { '=' }, 2)).ToDictionary(n => n[0], n => n.Length > 1 ? n[1] : null);
            return new SoftApController(controller[0].Trim(), controller[1].Trim(), networks);
        }

        static string Setting(string variable, string otherwise)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? otherwise : value;
        }

        async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
                {
                    return;
                }

                _ = Task.Run(() => Answer(client));
            }
        }

        async Task Answer(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var request = "";
                var buffer = new byte[2048];
                string[] parts;
                // the command, the body's length, an empty line, then the body
                while ((parts = request.Split('\n', 4)).Length < 4 || parts[3].Length < int.Parse(parts[1]))
                {
                    var read = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (read == 0)
                        return;
                    request += Encoding.ASCII.GetString(buffer, 0, read);
                }

                var body = parts[3].Length > 0 ? JsonNode.Parse(parts[3]).AsObject() : new JsonObject();
                var answer = Encoding.ASCII.GetBytes(Command(parts[0], body).ToJsonString());
                await stream.WriteAsync(answer, 0, answer.Length);
            }
        }

        async Task ServeWeb()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await web.GetContextAsync();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is InvalidOperationException)
                {
                    return;
                }

                _ = Task.Run(() => AnswerWeb(context));
            }
        }

        async Task AnswerWeb(HttpListenerContext context)
        {
            using (var response = context.Response)
            {
                var command = context.Request.Url.AbsolutePath.Trim('/');
                var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                var answer = command == "hello" ? "Soft AP Setup" : Command(command, body.Length > 0 ? JsonNode.Parse(body).AsObject() : new JsonObject()).ToJsonString();
                var bytes = Encoding.ASCII.GetBytes(answer);
                response.ContentType = command == "hello" ? "text/plain" : "application/json";
                await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        JsonObject Command(string command, JsonObject body)
        {
            lock (networks)
            {
                switch (command)
                {
                    case "device-id":
                        return new JsonObject { ["id"] = SerialNumber, ["c"] = "0" };
                    case "public-key":
                        return new JsonObject { ["b"] = Convert.ToHexString(key.ExportSubjectPublicKeyInfo()), ["r"] = 0 };
                    case "scan-ap":
                        return new JsonObject
                        {
                            ["scans"] = new JsonArray(networks.Keys.Select(ssid => (JsonNode)new JsonObject
                                { ["ssid"] = ssid, ["rssi"] = -50, ["sec"] = Wpa2AesPsk, ["ch"] = 6, ["mdr"] = 54000 }).ToArray())
                        };
                    case "configure-ap":
                        var password = (string)body["pwd"];
                        StaSsid = (string)body["ssid"];
                        StaPassword = string.IsNullOrEmpty(password) ? "" : Encoding.UTF8.GetString(key.Decrypt(Convert.FromHexString(password), RSAEncryptionPadding.Pkcs1));
                        return new JsonObject { ["r"] = 0 };
                    case "connect-ap":
                        IsWifiConnected = StaSsid != null && networks.TryGetValue(StaSsid, out var wanted) && (wanted == null || wanted == StaPassword);
                        TellCloud(IsWifiConnected);
                        return new JsonObject { ["r"] = StaSsid == null ? -1 : 0 };
                    default:
                        return new JsonObject { ["r"] = -1 };
                }
            }
        }

        // A cloud service out of reach hears nothing: the controller is not online there.
        async void TellCloud(bool online)
        {
            try
            {
                using (await cloud.PostAsync($"devices/{SerialNumber}/connection?online={(online ? "true" : "false")}", null))
                {
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
            }
        }

        /// <summary>The controller leaves setup mode: its setup network goes out of the phone's range.</summary>
        public void Dispose()
        {
            lock (phoneWifi)
                phoneWifi.Remove(Ssid);
            listener.Stop();
            web.Close();
            key.Dispose();
        }
    }
}
