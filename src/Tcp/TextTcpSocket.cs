using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PriraTor.AuthorityServer.Client.Tcp
{
    /// <summary>
    /// A wrapper class for the Socket's tcp socket
    /// </summary>
    internal class TextTcpSocket : IDisposable
    {
        #region Private fields
        /// <summary>
        /// Null when the instance wraps an accepted socket.
        /// </summary>
        protected EndPoint _serverEndPoint;
        protected Socket TcpSocket;
        /// <summary>
        /// Bounds each read to 1024 bytes; Receive reads in chunks of at most this size.
        /// </summary>
        private readonly byte[] _receiveBuffer = new byte[1024];
        /// <summary>
        /// Keeps the bytes of a character cut at a chunk's end until the rest arrives.
        /// </summary>
        private Decoder _receiveDecoder;
        #endregion Private fields

        #region Contructors
        /// <summary>
        /// Defaults to IPv4, so a host that resolves only to IPv6 yields no address.
        /// </summary>
        public TextTcpSocket(string ip_or_hostname, int server_port) : this(ip_or_hostname, AddressFamily.InterNetwork, server_port)
        {
        }

        public TextTcpSocket(string ip_or_hostname, AddressFamily address_family, int server_port) : this(new IPEndPoint(IpOrHostToIPAddress(ip_or_hostname, address_family), server_port))
        {
        }

        public TextTcpSocket(EndPoint server_end_point)
        {
            // This constructor is to be used in client applications ...
            // where an EndPoint is created, from an IP address and a TCP port.
            _serverEndPoint = server_end_point;

            // Create a new Tcp Socket object
            TcpSocket = new Socket(_serverEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }

        public TextTcpSocket(Socket tcp_socket)
        {
            // This constructor is to be used in servers that resolve - 
            // incomming Tcp connection requests using the Socket's AcceptTcpSocket method.
            // That is, AcceptTcpSocket returns a Socket object.
            TcpSocket = tcp_socket;
        }
        #endregion Contructors

        #region Public methods
        /// <summary>
        /// UTF-16 by default, so each character takes at least two bytes and both sides must use
        /// the same encoding.
        /// </summary>
        public Encoding TextEncoding { get; set; } = Encoding.Unicode;

        public EndPoint ServerEndPoint
        {
            get
            {
                return _serverEndPoint;
            }
        }

        /// <summary>
        /// Reads only what has already arrived, without waiting, so a reply still on its way may
        /// come back in part.
        /// </summary>
        public string Receive()
        {
            int available_bytes = TcpSocket.Available;
            int bytes_to_receive;
            int bytes_received = 0;
            string accumulated_string = "";
            _receiveDecoder ??= TextEncoding.GetDecoder();
            while (available_bytes > 0)
            {
                // Need to ensure that we don't attempt to fill the _receiveBuffer.
                // That is, its length may not be long enough to accept the data from the remote side.
                bytes_to_receive = Math.Min(_receiveBuffer.Length, available_bytes);
                bytes_received = TcpSocket.Receive(_receiveBuffer, 0, bytes_to_receive, SocketFlags.None);
                if (bytes_received > 0)
                {
                    char[] received_chars = new char[_receiveDecoder.GetCharCount(_receiveBuffer, 0, bytes_received)];
                    _receiveDecoder.GetChars(_receiveBuffer, 0, bytes_received, received_chars, 0);
                    accumulated_string = accumulated_string + new string(received_chars);
                }
                available_bytes = available_bytes - bytes_received;
            }
            return accumulated_string;
        }

        /// <summary>
        /// Waits in milliseconds; Poll takes microseconds, hence the times 1000.
        /// </summary>
        public bool PollReceive(ref string received_text, int poll_timeout_milliseconds)
        {
            // Wait until there is something to receive on the socket
            if (TcpSocket.Poll(poll_timeout_milliseconds * 1000, SelectMode.SelectRead))
            {
                received_text = Receive();
                return true;
            }
            return false;
        }

        public int Send(string tcp_write)
        {
            return TcpSocket.Send(TextEncoding.GetBytes(tcp_write));
        }

        public void Disconnect()
        {
            try
            {
                TcpSocket.Disconnect(false);
            }
            catch (Exception)
            {
            }
        }

        public void CloseAndDestroy()
        {
            // Shutdown throws on a socket that never connected; callers must be ready for that.
            // Close runs all the same, so the handle is freed.
            try
            {
                TcpSocket.Shutdown(SocketShutdown.Both);
            }
            finally
            {
                TcpSocket.Close();
            }
        }

        public string ErrorDescription
        {
            get
            {
                return _errorDescription;
            }
        }
        protected string _errorDescription = "";

        #endregion Public methods

        /// <summary>
        /// An empty string gives IPAddress.Any. Otherwise the first resolved address of the wanted
        /// family is returned, or null if none fits.
        /// </summary>
        public static IPAddress IpOrHostToIPAddress(string ip_or_hostname, AddressFamily address_family)
        {
            if (ip_or_hostname == "")
            {
                return IPAddress.Any;
            }
            IPAddress result = null;
            IPAddress[] hostAddresses = Dns.GetHostAddresses(ip_or_hostname);
            if (hostAddresses != null && hostAddresses.Length > 0)
            {
                for (int i = 0; result == null && i < hostAddresses.Length; i++)
                {
                    if (hostAddresses[i].AddressFamily == address_family)
                    {
                        result = hostAddresses[i];
                    }
                }
            }
            return result;
        }

        #region IDisposable
        private bool _isDisposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        TcpSocket?.Dispose();
                    }
                    catch { }
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
        #endregion
    }
}
