/*
 * Talks to a controller's soft-AP setup service over TCP. Each command opens a connection, sends
 * "<command>\n<body length>\n\n<body>" and reads the JSON answer. The Wi-Fi password goes RSA
 * encrypted with the device's public key, as hex. Host and port are settable and default to the
 * ELNOREX_SOFTAP_TCP_HOST / ELNOREX_SOFTAP_TCP_PORT environment variables, else loopback:5609.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Particle.Setup.Models;

namespace Particle.Setup
{
    public class SoftAPConfig
    {
        /// <summary>
        /// Host and Port are static, so a change affects every instance. sendCommand reads them on
        /// each connect.
        /// </summary>
        public static string Host { get; set; } = Environment.GetEnvironmentVariable("ELNOREX_SOFTAP_TCP_HOST") ?? "127.0.0.1";

        /// <summary>
        /// If the variable is unset or not a number, the port falls back to 5609.
        /// </summary>
        public static int Port { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("ELNOREX_SOFTAP_TCP_PORT"), out var port) ? port : 5609;

        /// <summary>
        /// The token made from this covers the write, flush and reads of one command, but not the
        /// connect.
        /// </summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

        private readonly ITcpClientWrapper _tcpClient;

        public SoftAPConfig(ITcpClientWrapper tcpClient)
        {
            // The client is required because every command goes through it.
            _tcpClient = tcpClient ?? throw new ArgumentNullException(nameof(tcpClient));
        }

        public async Task<SoftAPDeviceId> GetDeviceIdAsync()
        {
            return (await sendCommand("device-id", null)).ToObject<SoftAPDeviceId>();
        }

        public async Task<SoftAPPublicKey> GetPublicKeyAsync()
        {
            return (await sendCommand("public-key", null)).ToObject<SoftAPPublicKey>();
        }

        public async Task<IEnumerable<SoftAPScanAP>> GetScanAPsAsync()
        {
            var answer = await sendCommand("scan-ap", null);
            // A reply with no scans key gives an empty collection, not null.
            return answer["scans"]?.ToObject<SoftAPScanAPCollection>() ?? new SoftAPScanAPCollection();
        }

        public async Task<int> SetConfigureAPAsync(int index, SoftAPScanAP scanAp, string password, SoftAPPublicKey publicKey)
        {
            // A null or empty password is sent as an empty string with no encryption, and
            // publicKey is not read in that case. Otherwise the key's hex is decoded to bytes, the
            // password is encrypted with it, and the result is turned back into hex.
            var encryptedPassword = string.IsNullOrEmpty(password)
                ? ""
                : RsaEncrypter.ByteArrayToHexString(RsaEncrypter.EncryptString(password, RsaEncrypter.HexStringToByteArray(publicKey.Data)));

            // SSID, security and channel are copied from the scanned access point, and index goes
            // as given.
            var request = new SoftAPConfigureAP
            {
                Index = index,
                SSID = scanAp.SSID,
                Password = encryptedPassword,
                Security = scanAp.Security,
                Channel = scanAp.Channel
            };

            return getResponseCode(await sendCommand("configure-ap", request));
        }

        public async Task<int> SetConnectAPAsync(int index)
        {
            return getResponseCode(await sendCommand("connect-ap", new SoftAPConnectAP { Index = index }));
        }

        private static int getResponseCode(JObject answer)
        {
            // A reply without an r field gives -1.
            return answer["r"]?.Value<int>() ?? -1;
        }

        private async Task<JObject> sendCommand(string command, object body)
        {
            // A command without a body sends length 0 and nothing after the blank line, for
            // example "device-id\n0\n\n".
            var json = body == null ? "" : JsonConvert.SerializeObject(body);

            // Timeout is read once here, so each command gets its own fresh countdown.
            using (var timeout = new CancellationTokenSource(Timeout))
            {
                await _tcpClient.Connect(Host, Port);
                // The finally block closes the connection whether the command gets an answer,
                // throws or is cancelled, which is why each command reconnects.
                try
                {
                    await _tcpClient.Write($"{command}\n{json.Length}\n\n{json}", timeout.Token);
                    await _tcpClient.Flush(timeout.Token);

                    // the answer may come in several reads: read until it is one whole JSON object
                    var answer = "";
                    while (true)
                    {
                        var part = await _tcpClient.Read(timeout.Token);
                        // An empty read is taken as the peer closing, and the exception keeps what
                        // had arrived so far.
                        if (string.IsNullOrEmpty(part))
                        {
                            throw new InvalidOperationException($"The soft-AP closed the connection before answering {command}: \"{answer}\"");
                        }

                        answer += part;
                        try
                        {
                            // Parsing a partial object throws JsonReaderException, so the loop
                            // reads again. The loop ends only on a full parse, an empty read or a
                            // cancelled read.
                            return JObject.Parse(answer);
                        }
                        catch (JsonReaderException)
                        {
                        }
                    }
                }
                finally
                {
                    _tcpClient.Close();
                }
            }
        }
    }
}
