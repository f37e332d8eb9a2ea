using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>
    /// The cloud stand-in, in-process, fresh from its seed, at the address the app reads once from
    /// ELNOREX_CLOUD_API_URI: a free loopback port chosen as the test assembly loads, before any app type starts.
    /// </summary>
    public sealed class CloudFixture : IAsyncLifetime
    {
        public const string Email = "grower@example.com";
        public const string Password = "Grow-2024!";

        WebApplication server;

        /// <summary>What the stand-in keeps (lock its Gate to read or change it).</summary>
        public Elnorex.CloudServer.Store Store => server.Services.GetRequiredService<Elnorex.CloudServer.Store>();

        [ModuleInitializer]
        internal static void ChooseAddress() => Environment.SetEnvironmentVariable("ELNOREX_CLOUD_API_URI", $"http://127.0.0.1:{FreePort()}/");

        /// <summary>A loopback port no one listens on now.</summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public Task InitializeAsync()
        {
            var url = Environment.GetEnvironmentVariable("ELNOREX_CLOUD_API_URI").TrimEnd('/');
            server = Elnorex.CloudServer.Program.Build(new[] { "--urls", url });
            return server.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
        }
    }
}
