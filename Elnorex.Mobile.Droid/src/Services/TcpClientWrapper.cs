/*
 * Wraps a TcpClient for exchanging ASCII text. Connect replaces any previous client, and Read,
 * Write and Flush all go through its network stream, so Connect must come first.
 */
using Elnorex.Mobile.Services;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Droid.Services
{
    class TcpClientWrapper : ITcpClientWrapper
    {
        private TcpClient _tcpClient;

        public bool Connected => _tcpClient?.Connected ?? false;

        public void Close()
        {
            _tcpClient.Close();
        }

        public async Task Connect(string hostname, int port)
        {
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient.Dispose();
            }
            this._tcpClient = new TcpClient { NoDelay = true }; // Lag could cause problems with heartbeats
            await _tcpClient.ConnectAsync(hostname, port);
        }

        public async Task Flush(CancellationToken cancellationToken)
        {
            var nwStream = _tcpClient.GetStream();
            await nwStream.FlushAsync(cancellationToken);
        }

        public async Task<string> Read(CancellationToken cancellationToken)
        {
            var nwStream = _tcpClient.GetStream();
            var buffer = new byte[2048];
            // Returns whatever one read delivers, up to 2048 bytes, so a longer message can arrive
            // split across calls. A read of zero bytes gives an empty string.
            var bytesRead = await nwStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
            return Encoding.ASCII.GetString(buffer, 0, bytesRead);
        }

        public async Task Write(string data, CancellationToken cancellationToken)
        {
            var nwStream = _tcpClient.GetStream();
            // ASCII encoding replaces any character outside 0-127 with a question mark.
            var buffer = Encoding.ASCII.GetBytes(data);
            await nwStream.WriteAsync(buffer, 0, buffer.Length, cancellationToken);
        }
    }
}
