/*
 * Drives ConnectionUDP with Protocol3000 against a raw UdpClient on loopback. Commands are checked
 * on the wire by reading the datagrams the peer gets. Replies are checked through the protocol's
 * dataReceivedWithID event, collected in a blocking queue. xUnit builds a new instance for each
 * test, so every test gets its own socket pair, connected in the constructor and closed in
 * Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SydaLia.Connections;
using SydaLia.Parameters;
using SydaLia.Protocols;
using Xunit;

namespace SydaLia.Tests
{
    // Protocol 3000 over ConnectionUDP against a UDP peer made here on loopback
    public class Protocol3000UdpTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose the peer's port, which is then passed to the connection's
        /// params.
        /// </summary>
        private readonly UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly ConnectionUDP connection = new ConnectionUDP();
        private readonly Protocol3000 protocol = new Protocol3000();
        /// <summary>
        /// Replies are parsed on the connection's receive thread, so events cross to the test
        /// through a blocking queue.
        /// </summary>
        private readonly BlockingCollection<Protocol3000.DataRecievedWithIDEventArgs> received = new BlockingCollection<Protocol3000.DataRecievedWithIDEventArgs>();

        public Protocol3000UdpTests()
        {
            // A 3 s receive timeout makes a missing datagram throw instead of hanging the test.
            peer.Client.ReceiveTimeout = 3000;
            connection.protocol = protocol;
            connection.AutoAssignLocalPort = true;
            connection.IsForceLocalPort = true;
            connection.LocalIPAddress = IPAddress.Loopback;
            connection.addConnectionParams(new ConnectionParamsUDP { ipAddress = IPAddress.Loopback, port = ((IPEndPoint)peer.Client.LocalEndPoint).Port });
            connection.Connect();
            // The ID set here comes back on every event as args.id, tying each reply to this
            // connection.
            protocol.IDforRecieveDataHandler = "conn-1";
            protocol.dataReceivedWithID += (s, e) => received.Add(e);
        }

        public void Dispose()
        {
            connection.Disconnect();
            peer.Close();
        }

        private string PeerReceive(out IPEndPoint from)
        {
            from = new IPEndPoint(IPAddress.Any, 0);
            return Encoding.ASCII.GetString(peer.Receive(ref from));
        }

        /// <summary>
        /// Sends a NET_IP query first so the peer learns the connection's local endpoint, then
        /// answers to that endpoint. It fails if no parsed event arrives within 3 s.
        /// </summary>
        private Protocol3000.DataRecievedWithIDEventArgs Answer(string reply)
        {
            connection.SendCommand("NET_IP", true);
            PeerReceive(out IPEndPoint from);
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            peer.Send(bytes, bytes.Length, from);
            Assert.True(received.TryTake(out var args, 3000), "no answer parsed");
            return args;
        }

        [Fact]
        public void CommandsLeaveAsTheTableSays()
        {
            // true selects the query form, adding '?' after the device name of the key.
            connection.SendCommand("NET_IP", true);
            Assert.Equal("#NET-IP?\r", PeerReceive(out _));
            connection.SendChainCommand(new[] { "UART_INFO", "NET_PORT" }, new[] { new[] { "1" }, new[] { "TCP", "1" } }, true);
            // Each chained command is ended by '|', parameters are joined by commas, and one '\r'
            // closes the line; UART_INFO maps to UART? and NET_PORT maps to ETH-PORT?.
            Assert.Equal("#UART? 1|ETH-PORT? TCP,1|\r", PeerReceive(out _));
            connection.Send(protocol.GetSetCommand("UNIT_NAME", "Room1"));
            // A set command puts its value after the device name: UNIT_NAME maps to "#NAME
            // Room1\r".
            Assert.Equal("#NAME Room1\r", PeerReceive(out _));
            connection.Send(protocol.handshake());
            Assert.Equal("#\r", PeerReceive(out _));
        }

        [Fact]
        public void AnswerArrivesWithItsTypeAndConnectionId()
        {
            var args = Answer("~01@NET-IP 127.0.0.2\r\n");
            // The reply's device name NET-IP is mapped back to the table key NET_IP, and its
            // parameters come as an array.
            Assert.Equal("NET_IP", args.type);
            Assert.Equal(new[] { "127.0.0.2" }, args.data);
            Assert.Equal("conn-1", args.id);
        }

        [Fact]
        public void ErrorAnswerArrivesAsError()
        {
            // An ERR reply is typed "ERROR", whatever parameters follow it.
            Assert.Equal("ERROR", Answer("~01@ERR 017,127.0.0.2,FC-10-ETH\r\n").type);
        }
    }
}
