// Stands in for a controller's soft-AP setup service (the TCP end a controller serves on its own setup Wi-Fi network).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Elnorex.SoftAp
{
    /// <summary>
    /// A controller in setup mode, on loopback. Each connection carries one command ("name\nlength\n\nbody") and gets one
    /// JSON answer: device-id, public-key (its RSA key, DER SubjectPublicKeyInfo as hex), scan-ap (the networks it sees),
    /// configure-ap (a network and its password, RSA-encrypted as hex) and connect-ap (it joins the network configured,
    /// if it sees it and the password is right).
    /// </summary>
    public sealed class SoftApController : IDisposable
    {
        const int Wpa2AesPsk = 0x00400004;
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly RSA key = RSA.Create(1024);
        readonly IDictionary<string, string> networks;

        /// <param name="networks">SSID → password the network wants.</param>
        public SoftApController(string serialNumber, IDictionary<string, string> networks)
        {
            SerialNumber = serialNumber;
            this.networks = networks;
            listener.Start();
            _ = Serve();
        }

        public string SerialNumber { get; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string StaSsid { get; private set; }

        public string StaPassword { get; private set; }

        public bool IsWifiConnected { get; private set; }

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
                        IsWifiConnected = StaSsid != null && networks.TryGetValue(StaSsid, out var wanted) && wanted == StaPassword;
                        return new JsonObject { ["r"] = StaSsid == null ? -1 : 0 };
                    default:
                        return new JsonObject { ["r"] = -1 };
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            key.Dispose();
        }
    }
}
