// Stand-in for the network licence server, which cannot be had here: it answers every command
// with a refusal, so no key or setting makes it grant a licence.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.StandIn
{
    /// <summary>
    /// Listens on IPv4 loopback; per connection it reads one UTF-16 command "[keyword(...)]" up to
    /// its closing ")]", answers "[keyword_fail("reason")]" and closes.
    /// </summary>
    internal sealed class LicenseServer : IDisposable
    {
        private readonly TcpListener _listener;

        public int Port { get; }

        public LicenseServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await _listener.AcceptSocketAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                _ = AnswerAsync(socket);
            }
        }

        private static async Task AnswerAsync(Socket socket)
        {
            try
            {
                using (var stream = new NetworkStream(socket, true))
                using (var reader = new StreamReader(stream, Encoding.Unicode, false))
                {
                    var command = new StringBuilder();
                    var buffer = new char[256];
                    int read;
                    while (!command.ToString().Contains(")]") && (read = await reader.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        command.Append(buffer, 0, read);
                    }
                    var text = command.ToString();
                    var keyword = text.Substring(text.IndexOf('[') + 1, text.IndexOf('(') - text.IndexOf('[') - 1);
                    var reply = Encoding.Unicode.GetBytes($"[{keyword}_fail(\"{keyword} refused: this licence server stand-in grants no licence\")]");
                    await stream.WriteAsync(reply, 0, reply.Length).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // A connection that closes early or sends no command gets no answer.
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
