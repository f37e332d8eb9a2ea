/*
 * Abstraction over a TCP connection that exchanges strings. It connects to a host and port, then
 * reads, writes and flushes with cancellation tokens, and closes when done.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface ITcpClientWrapper
    {
        bool Connected { get; }
        void Close();
        Task Connect(string hostname, int port);
        Task Flush(CancellationToken cancellationToken);
        Task<string> Read(CancellationToken cancellationToken);
        Task Write(string data, CancellationToken cancellationToken);
    }
}
