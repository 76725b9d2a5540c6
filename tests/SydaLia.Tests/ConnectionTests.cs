/*
 * Exercises the SydaLia connection classes over UDP, TCP and serial against a Peer that records
 * each received chunk in Received and answers through its Respond function. Peer.Open returns the
 * Connection under test for a kind, and most theories run the same steps over all three kinds.
 * ConnectionTests covers commands, replies, timeouts and local-port handling. FileUploadTests
 * checks the packet framing of file and EDID uploads, how sending follows acknowledgements, and
 * where an upload stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SydaLia.Connections;
using SydaLia.Parameters;
using SydaLia.Protocols;
using Xunit;

namespace SydaLia.Tests
{
    // Protocol 3000 over ConnectionUDP and ConnectionTCP against a peer made here.
    public class ConnectionTests
    {
        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("serial")]
        public void CommandsGoOutAndAnswersComeBack(string kind)
        {
            using (Peer peer = new Peer(kind))
            {
                Connection connection = Peer.Open(kind, peer);
                Assert.True(connection.ping());
                Assert.True(connection.isConnected());
                // The ping's bytes are joined and must end with the bare #\r command. Taking the
                // current Count keeps the consuming enumeration from blocking once the queue is
                // empty.
                Assert.EndsWith("#\r", string.Concat(peer.Received.GetConsumingEnumerable().Take(peer.Received.Count).Select(Encoding.ASCII.GetString)));

                // UNIT_NAME maps to NAME, and true asks for the get form #NAME?, while
                // GetSetCommand builds #NAME Desk.
                connection.SendCommand("UNIT_NAME", true);
                Assert.Equal("#NAME?\r", peer.Next());
                connection.Send(connection.protocol.GetSetCommand("UNIT_NAME", "Desk"));
                Assert.Equal("#NAME Desk\r", peer.Next());
                Assert.Equal("Desk", connection.SendCommandWaitResponse("UNIT_NAME", true).Trim());
                // The raw reply keeps its ~01@ prefix and the MODEL key, whereas
                // SendCommandWaitResponse above returns only the value.
                Assert.Contains("~01@MODEL FC-10ETH", connection.SendWaitResponse("#MODEL?\r"));
                Assert.Contains("FC-10ETH", Encoding.ASCII.GetString(connection.SendWaitResponseBuffer("#MODEL?\r")));
                Assert.True(connection.isSecure());

                connection.Disconnect();
                Assert.False(connection.isConnected());
            }
        }

        [Fact]
        public void TcpReadBytesTakesWhatTheStreamReceives()
        {
            using (Peer peer = new Peer("tcp") { Respond = r => null })
            {
                Connection connection = Peer.Open("tcp", peer);
                connection.Send("#\r");
                peer.Next();
                // The read starts before any data arrives. Five bytes then come in one send, and
                // exactly the first four must be returned.
                System.Threading.Tasks.Task<byte[]> read = System.Threading.Tasks.Task.Run(() => connection.ReadBytesASCII(4));
                System.Threading.Thread.Sleep(300);
                peer.Send(new byte[] { 1, 2, 3, 4, 5 });
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, read.Result);
                connection.Disconnect();
            }
        }

        [Fact]
        public void UdpBoundToABusyForcedPortTakesAnotherAndStaysConnected()
        {
            using (Peer peer = new Peer("udp"))
            using (UdpClient busy = new UdpClient(AddressFamily.InterNetwork) { ExclusiveAddressUse = true })
            {
                // ExclusiveAddressUse stops the port from being shared, so a forced bind to it
                // fails.
                busy.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
                int busyPort = ((IPEndPoint)busy.Client.LocalEndPoint).Port;
                // The busy port is forced as the local port. With AutoAssignLocalPort set, the
                // connection must pick another port, store it in ForcedLocalPortValue and still
                // reach the peer.
                ConnectionUDP connection = new ConnectionUDP { AutoAssignLocalPort = true, IsForceLocalPort = true, ForcedLocalPortValue = busyPort };
                connection.addConnectionParams(new ConnectionParamsUDP { ipAddress = IPAddress.Loopback, port = peer.Port, ResponseWaitInSeconds = 2 });
                connection.protocol = new Protocol3000();
                connection.Connect();
                Assert.True(connection.isConnected());
                Assert.NotEqual(busyPort, connection.ForcedLocalPortValue);
                Assert.True(connection.ping());
                connection.Disconnect();
            }
        }

        [Fact]
        public void SerialReadBytesGivesWhatArrivedAndATimedOutReadLeavesReceivingOn()
        {
            // The peer answers every write with only the bytes 1 and 2, so a 4-byte read returns
            // the two that came.
            using (Peer peer = new Peer("serial") { Respond = r => "\u0001\u0002" })
            {
                Connection connection = Peer.Open("serial", peer);
                System.Threading.Tasks.Task<byte[]> read = System.Threading.Tasks.Task.Run(() => connection.ReadBytes(4));
                System.Threading.Thread.Sleep(300);
                connection.Send("#\r");
                Assert.Equal(new byte[] { 1, 2 }, read.Result);

                // With nothing more sent, a second read times out. The next command still gets its
                // answer, which shows receiving was left running.
                Assert.ThrowsAny<TimeoutException>(() => connection.ReadBytes(4));
                peer.Respond = r => Peer.Answer(Encoding.ASCII.GetString(r));
                Assert.Equal("FC-10ETH", connection.SendCommandWaitResponse("MODEL_NAME", true).Trim());
                connection.Disconnect();
            }
        }

        [Fact]
        public void SerialChangesBaudRateAndListsPorts()
        {
            using (Peer peer = new Peer("serial"))
            {
                ConnectionSerial connection = (ConnectionSerial)Peer.Open("serial", peer);
                // After the baud change, serialParams must show 9600 and the connection must still
                // get answers.
                connection.ChangeBaudRate(9600);
                Assert.Equal(9600, connection.serialParams.baud);
                Assert.Equal("FC-10ETH", connection.SendCommandWaitResponse("MODEL_NAME", true).Trim());
                Assert.NotNull(ConnectionSerial.getPorts());
                connection.Disconnect();
            }
        }

        [Fact]
        public void SilentPeerTimesOut()
        {
            using (Peer peer = new Peer("udp") { Respond = r => null })
            {
                Connection connection = Peer.Open("udp", peer);
                Assert.False(connection.ping());
                // A silent peer makes ping false and SendWaitResponse return the literal ERR after
                // its wait of 1.
                Assert.Equal("ERR", connection.SendWaitResponse("#MODEL?\r", 1));
                connection.Disconnect();
            }
        }
    }

    // Files go out in numbered packets: 2-byte number, 2-byte length, the data, 2 zero bytes; each packet waits for its answer.
    public class FileUploadTests
    {
        /// <summary>
        /// 100 bytes with values 0 to 99, so any loss or reordering shows in the rejoined data.
        /// </summary>
        private static readonly byte[] File = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Big-endian: a first two bytes of 0x00 and 0x02 give packet 2.
        /// </summary>
        private static int Number(byte[] packet) => packet[0] * 256 + packet[1];

        private static byte[] Data(byte[] packet)
        {
            // The length field counts the data plus the two trailing zeros. For example, a 56-byte
            // packet must declare 52 and yields 50 data bytes.
            Assert.Equal(packet.Length - 4, packet[2] * 256 + packet[3]);
            Assert.Equal(new byte[] { 0, 0 }, packet.Skip(packet.Length - 2));
            return packet.Skip(4).Take(packet.Length - 6).ToArray();
        }

        /// <summary>
        /// The acknowledgement echoes the packet number as four hex digits, for example 10 gives
        /// ~01@000A OK.
        /// </summary>
        private static string Ack(byte[] packet) => "~01@" + Number(packet).ToString("X4") + " OK\r\n";

        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("serial")]
        public void PacketsCarryTheFileAndFollowALaggingAcknowledgement(string kind)
        {
            bool lagged = false;
            using (Peer peer = new Peer(kind))
            {
                // The first time packet 2 arrives, the peer acknowledges 0001. The expected
                // traffic 1, 2, 2, 3 shows packet 2 is sent again, and progress reports 1 for the
                // lagging answer.
                peer.Respond = packet =>
                {
                    if (Number(packet) == 2 && !lagged)
                    {
                        lagged = true;
                        return "~01@0001 OK\r\n";
                    }
                    return Ack(packet);
                };
                Connection connection = Peer.Open(kind, peer);
                List<int> progress = new List<int>();
                connection.FilePacketWasSend += (current, total, error) => progress.Add(current);

                connection.SendFileWaitResponse(File);

                List<byte[]> packets = peer.Received.ToList();
                Assert.Equal(new[] { 1, 2, 2, 3 }, packets.Select(Number));
                // Leaving out the first copy of packet 2, the data must rejoin to the whole file.
                Assert.Equal(File, packets.Where((p, i) => i != 1).SelectMany(Data));
                Assert.Equal(new[] { 1, 1, 2, 3 }, progress);
                connection.Disconnect();
            }
        }

        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("serial")]
        public void UploadStopsOnErrTimeOutAndCancel(string kind)
        {
            // Packet 2 gets ERR 005. The upload must return that error, stop after two packets and
            // report it once through the event.
            using (Peer peer = new Peer(kind) { Respond = p => Number(p) == 2 ? "~01@ERR 005\r\n" : Ack(p) })
            {
                Connection connection = Peer.Open(kind, peer);
                List<string> errors = new List<string>();
                connection.FilePacketWasSend += (current, total, error) => { if (error != null) errors.Add(error); };
                Assert.Contains("ERR 005", connection.SendFileWaitResponse(File));
                Assert.Equal(2, peer.Received.Count);
                Assert.StartsWith("ERR 005", errors.Single());

                peer.Respond = p => null;
                // A silent peer makes the upload return the literal Time Out.
                Assert.Equal("Time Out", connection.SendFileWaitResponse(File));

                peer.Respond = Ack;
                // Setting cancelFileSend from the progress event must stop the upload after its
                // first packet.
                connection.FilePacketWasSend += (current, total, error) => connection.cancelFileSend = true;
                int before = peer.Received.Count;
                connection.SendFileWaitResponse(File);
                Assert.Equal(before + 1, peer.Received.Count);
                connection.Disconnect();
            }
        }

        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("serial")]
        public void EdidGoesOutInFramedPacketsEachAnswered(string kind)
        {
            // 128 bytes counting down from 255.
            byte[] edid = Enumerable.Range(0, 128).Select(i => (byte)(255 - i)).ToArray();
            using (Peer peer = new Peer(kind))
            {
                Connection connection = Peer.Open(kind, peer);
                Assert.True(connection.ping());
                // Drops what the ping left, so only EDID packets are counted.
                while (peer.Received.TryTake(out _))
                {
                }
                peer.Respond = Ack;
                string result = connection.SendEDIDFileWaitResponse(edid);
                Assert.DoesNotContain("ERR", result);
                Assert.NotEqual("Time Out", result);
                List<byte[]> packets = peer.Received.ToList();
                // Numbers must run from 1 without gaps over more than two packets, and the data
                // must rejoin to the EDID exactly.
                Assert.Equal(Enumerable.Range(1, packets.Count), packets.Select(Number));
                Assert.True(packets.Count > 2);
                Assert.Equal(edid, packets.SelectMany(Data));

                // An ERR answer to every packet must come back in the result.
                peer.Respond = p => "~01@ERR 004\r\n";
                Assert.Contains("ERR 004", connection.SendEDIDFileWaitResponse(edid));
                connection.Disconnect();
            }
        }
    }
}
