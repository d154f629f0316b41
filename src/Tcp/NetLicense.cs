/*
 * Runs a bracketed text command protocol with a licence server over TCP and records what happened
 * in public properties. Initialise must run first to create the socket client. Every command then
 * connects, sends one line, waits up to 2.5 seconds for a reply, and closes. After each exchange
 * the socket client is replaced with a fresh one for the same end point. After each command,
 * ErrorDescription, ReceivedText and CommandParameters hold that command's outcome.
 */
using PriraTor.AuthorityServer.Client.Extensions;
using PriraTor.AuthorityServer.Contracts;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Sockets;

namespace PriraTor.AuthorityServer.Client.Tcp
{
    public class NetLicense : IDisposable
    {
        #region Private fields
        private readonly ILogger _logger;
        /// <summary>
        /// Replaced after every exchange in Communicate, so it always refers to an unconnected
        /// client for the same end point.
        /// </summary>
        BlockingTextTcpSocketClient _textTcpSocket;
        private string _serverIpOrHostname = "";
        #endregion Private fields

        #region Public properties
        public string ErrorDescription { get; private set; } = "";

        public string ReceivedText { get; private set; } = "";

        public string[] CommandParameters { get; private set; } = Array.Empty<string>();

        public bool Initialise(string server_ip_or_hostname, int server_port)
        {
            try
            {
                _serverIpOrHostname = server_ip_or_hostname;
                // Creating the client resolves the host through DNS, so a lookup failure surfaces
                // here as false with ErrorDescription set.
                _textTcpSocket = new BlockingTextTcpSocketClient(server_ip_or_hostname, server_port);
                return true;
            }
            catch (Exception error)
            {
                ErrorDescription = error.Message;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever a well-formed ok or fail reply arrives; command_succeeded is true
        /// only for an ok reply.
        /// </summary>
        private bool SendCommand(string command_keyword, string[] optional_parameters, ref string received_text, ref bool command_succeeded, ref string[] command_parameters)
        {
            received_text = "";
            command_succeeded = false;
            command_parameters = Array.Empty<string>();
            // Both timestamps are local time read by separate calls and written with quoted
            // slashes, so a culture's date separator cannot replace '/'.
            string value = "[" + command_keyword + "(" +
                "\"" + Environment.MachineName + "\"" +
                ",\"" + Environment.UserDomainName + "\"" +
                ",\"" + Environment.UserName + "\"" +
                ",\"" + DateTime.Now.ToString("yyyy'/'MM'/'dd HH:mm:ss") + "\"" +
                ",\"" + DateTime.Now.ToString("yyyy'/'MM'/'dd HH:mm:ss") + "\"";

            if (optional_parameters != null && optional_parameters.Length > 0)
            {
                for (int i = 0; i < optional_parameters.Length; i++)
                {
                    // Extra parameters follow the five fixed fields, each wrapped by
                    // SurroundWithQuotes before the comma join.
                    value = value + "," + optional_parameters[i].SurroundWithQuotes("\"");
                }
            }

            value = value + ")]";
            if (Communicate(value, ref received_text))
            {
                received_text = received_text.Trim();
                string text = "[" + command_keyword + "_ok(";
                string text2 = "[" + command_keyword + "_fail(";
                // A reply is handled only if it ends with ")]"; anything else, including an empty
                // reply, makes the method return false.
                if (received_text.EndsWith(")]"))
                {
                    if (received_text.StartsWith(text))
                    {
                        // For the reply [grab_ok("a","b")] the prefix is 9 characters and the
                        // length is 18, so the substring keeps 18 - 11 = 7 characters, "a","b". It
                        // is split on commas, dropping empty entries, with '"' passed as the quote
                        // character.
                        command_parameters = received_text.Substring(text.Length, received_text.Length - (text.Length + 2)).SplitExtended(",", removeEmptyEntries: true, -1, StringComparison.CurrentCulture, '"').ToArray();
                        command_succeeded = true;
                        return true;
                    }

                    if (received_text.StartsWith(text2))
                    {
                        command_parameters = received_text.Substring(text2.Length, received_text.Length - (text2.Length + 2)).SplitExtended(",", removeEmptyEntries: true, -1, StringComparison.CurrentCulture, '"').ToArray<string>();
                        if (command_parameters != null && command_parameters.Length > 0)
                        {
                            // On a fail reply the first parameter becomes ErrorDescription,
                            // overriding the empty value Communicate set after a successful
                            // exchange.
                            ErrorDescription = command_parameters[0];
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resets ErrorDescription, runs the command, and copies the parameters into the public
        /// properties. The return value is command_succeeded, so a fail reply returns false while
        /// its parameters stay readable.
        /// </summary>
        private bool SendBasicCommand(string command_keyword, string[] optional_parameters)
        {
            string received_text = "";
            bool command_succeeded = false;
            try
            {
                string[] command_parameters = Array.Empty<string>();
                ErrorDescription = "";
                if (SendCommand(command_keyword, optional_parameters, ref received_text, ref command_succeeded, ref command_parameters))
                {
                    CommandParameters = command_parameters;
                }
                else
                {
                    CommandParameters = Array.Empty<string>();
                }
            }
            catch (Exception error)
            {
                ErrorDescription = "Command Error: " + error.Message;
            }
            // ReceivedText is set even after an exception, holding whatever raw reply was captured
            // before it.
            ReceivedText = received_text;
            return command_succeeded;
        }

        public bool GrabLicense(string network_key)
        {
            // The network key is the only extra parameter, sent after the fixed machine, domain,
            // user and timestamp fields.
            return SendBasicCommand("grab", new string[1] { network_key });
        }

        public bool HeartBeat()
        {
            return SendBasicCommand("heartbeat", null);
        }

        public bool ReleaseLicense()
        {
            return SendBasicCommand("release", null);
        }

        public bool GetServerInfo()
        {
            return SendBasicCommand("serverinfo", null);
        }

        public bool GetFile()
        {
            return SendBasicCommand("getfile", null);
        }

        public bool GetConnectedClients()
        {
            return SendBasicCommand("listclients", null);
        }
        private bool Communicate(string send_text, ref string received_text)
        {
            bool success = false;
            try
            {
                if (_textTcpSocket.Connect())
                {
                    _textTcpSocket.Send(send_text);
                    // PollReceive reads only the bytes available when the poll fires, and returns
                    // false if nothing arrives within 2500 ms.
                    success = _textTcpSocket.PollReceive(ref received_text, 2500);
                    if (success)
                    {
                        ErrorDescription = "";
                    }
                    else
                    {
                        ErrorDescription = $"Timeout waiting to contact the server '{_serverIpOrHostname}'";
                    }
                }
                else
                {
                    ErrorDescription = _textTcpSocket.ErrorDescription;
                }

                // On failure the caller never sees partial text.
                if (!success)
                {
                    received_text = "";
                }
            }
            catch (Exception error)
            {
                ErrorDescription = "Communication Error: " + error.Message;
            }

            try
            {
                // Closing a socket that never connected can throw from Shutdown; that is logged as
                // a warning rather than failing the command.
                _textTcpSocket.CloseAndDestroy();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, ex.Message);
            }
            finally
            {
                // A closed Socket cannot be reconnected, so a new blocking client for the same end
                // point is made for the next command.
                _textTcpSocket = new BlockingTextTcpSocketClient(_textTcpSocket.ServerEndPoint);
            }

            return success;
        }

        #endregion Private methods

        #region IDisposable

        public NetLicense(ILogger logger)
        {
            _logger = logger;
        }
        private bool _isDisposed;

        /// <summary>
        /// Disposes the current socket client once and ignores errors from it; later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        _textTcpSocket?.Dispose();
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
