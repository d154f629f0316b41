/*
 * Adds a blocking connect step on top of TextTcpSocket. Every constructor forces the socket into
 * blocking mode, and Connect reports failure through a boolean and the inherited error text
 * instead of throwing.
 */
using System.Net;
using System.Net.Sockets;

namespace PriraTor.AuthorityServer.Client.Tcp
{
    /// <summary>
    /// A wrapper class for the tcp_socket using blocking tcp sockets.
    /// </summary>
    class BlockingTextTcpSocketClient : TextTcpSocket
    {
        #region Contructors
        public BlockingTextTcpSocketClient(string ip_or_hostname, int server_port) : base(ip_or_hostname, server_port)
        {
            // Blocking mode makes Connect and Send wait until the operation completes or fails
            // instead of returning early.
            TcpSocket.Blocking = true;
        }

        public BlockingTextTcpSocketClient(string ip_or_hostname, AddressFamily address_family, int server_port) : base(ip_or_hostname, address_family, server_port)
        {
            TcpSocket.Blocking = true;
        }

        public BlockingTextTcpSocketClient(EndPoint server_end_point) : base(server_end_point)
        {
            TcpSocket.Blocking = true;
        }
        #endregion Contructors
        public bool Connect()
        {
            try
            {
                // Connects to the end point fixed at construction; this socket cannot be pointed
                // elsewhere afterwards.
                TcpSocket.Connect(_serverEndPoint);
                _errorDescription = "";
                return true;
            }
            catch (System.Exception error)
            {
                // Any exception becomes error text read through ErrorDescription, and the method
                // returns false instead of rethrowing.
                _errorDescription = "Connect Error: " + error.Message;
            }
            return false;
        }
    }
}
