/*
 * Runs NetLicense's commands over TCP against the server that StandInFixture starts. One test
 * sends every command on a single initialised connection, and each must return false. The error
 * text and the received reply are both built from the command's name. A second test points the
 * client at a port with no listener and expects GrabLicense to report a connect error. The class
 * receives the collection's shared fixture, so it never starts a server of its own.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PriraTor.AuthorityServer.Client.Tcp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PriraTor.AuthorityServer.Client.Tests
{
    /// <summary>
    /// NetLicense's commands over TCP against the licence server's stand-in, which refuses all.
    /// </summary>
    [Collection("stand-in")]
    public class NetLicenseTests
    {
        private readonly StandInFixture _standIn;

        public NetLicenseTests(StandInFixture stand_in)
        {
            _standIn = stand_in;
        }

        [Fact]
        public void EveryCommand_GetsTheServersRefusal()
        {
            // Each key is the word the server puts in its reply, because the assertions below
            // build the expected texts from it. A key must therefore match the server's name for
            // that command.
            var commands = new Dictionary<string, Func<NetLicense, bool>>
            {
                ["grab"] = license => license.GrabLicense("some key"),
                ["heartbeat"] = license => license.HeartBeat(),
                ["release"] = license => license.ReleaseLicense(),
                ["serverinfo"] = license => license.GetServerInfo(),
                ["getfile"] = license => license.GetFile(),
                ["listclients"] = license => license.GetConnectedClients()
            };
            using (var license = new NetLicense(NullLogger.Instance))
            {
                Assert.True(license.Initialise("127.0.0.1", _standIn.Server.LicenseServerPort));
                // All commands run on the same connection. A refusal must leave the client able to
                // send the next command and get that command's own refusal back.
                foreach (var command in commands)
                {
                    Assert.False(command.Value(license));
                    Assert.Equal($"{command.Key} refused: this licence server stand-in grants no licence", license.ErrorDescription);
                    // ReceivedText is the raw reply. For "grab" it reads [grab_fail("grab refused:
                    // ...")], so ErrorDescription is the quoted argument of that reply.
                    Assert.Equal($"[{command.Key}_fail(\"{license.ErrorDescription}\")]", license.ReceivedText);
                }
            }
        }

        [Fact]
        public void NothingListening_GivesConnectError()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener right away leaves that
            // port with nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var free_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var license = new NetLicense(NullLogger.Instance))
            {
                // Initialise's result is not asserted here, because the failure is expected to
                // show only when GrabLicense tries to connect.
                license.Initialise("127.0.0.1", free_port);

                Assert.False(license.GrabLicense("some key"));
                Assert.StartsWith("Connect Error:", license.ErrorDescription);
            }
        }
    }
}
