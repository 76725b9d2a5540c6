/*
 * Checks each protocol on its own. Command text comes from its table, or for Protocol 3001 from
 * test.xml. Replies are fed to parseData and the events it raises are checked. Protocol 3001 and
 * the device-detail calls also run over a UDP connection to a Peer. Timing matters only there,
 * because parsing happens on the connection's receive thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SydaLia.Connections;
using SydaLia.Protocols;
using SydaLia.XmlDevice;
using Xunit;

namespace SydaLia.Tests
{
    // Each protocol fed what a device sends; Protocol 3001 reads the device file test.xml.
    public class ProtocolTests
    {
        [Fact]
        public void Protocol3001ComposesFromItsDeviceFileAndParsesOverAConnection()
        {
            // This peer answers every request with the same VOLUME reply, so the parse check does
            // not depend on the request.
            using (Peer peer = new Peer("udp") { Respond = r => "~01@VOLUME 40\r\n" })
            {
                Connection connection = Peer.Open("udp", peer);
                Protocol3001 protocol = new Protocol3001();
                connection.protocol = protocol;
                List<XmlDeviceInfoFile.P3001.Command> received = new List<XmlDeviceInfoFile.P3001.Command>();
                protocol.dataReceived += received.Add;

                // A command is built in steps: start it by name, set named parameters, then
                // SendP3K1Command sends what the composer holds.
                protocol.CmdComposer.beginNewCommand("VOLUME");
                protocol.CmdComposer.setParamValue("level", "40");
                connection.SendP3K1Command();
                Assert.Equal("#VOLUME 40\r", peer.Next());
                // The reply is parsed on the receive thread, so the test waits before reading the
                // list.
                System.Threading.Thread.Sleep(300);
                Assert.Equal("VOLUME", received.Single().Name);
                Assert.Equal("40", received.Single().ReplyParameters[0].Content);
                connection.Disconnect();

                protocol.CmdComposer.beginNewCommand("NAME");
                // With no parameter set, the command still keeps the space before '\r'.
                Assert.Equal("#NAME \r", protocol.CmdComposer.getCommand());
                // A kid of 3 prefixes the command as "#3@".
                Assert.Equal("#3@NAME Hall\r", protocol.CmdComposer.composeSingleParamCommand("NAME", "Hall", 3));
                Assert.Equal(new[] { "#1@INPUT?\r", "#1@ROUTE?\r" }, protocol.CmdComposer.composeGroupOfQueries("VIDEO"));
                // A group name unknown to the device file gives null, not an empty array.
                Assert.Null(protocol.CmdComposer.composeGroupOfQueries("NONE"));
                Assert.True(protocol.checkIfSetCommandExist("VOLUME"));
                Assert.False(protocol.checkIfSetCommandExist("NAME"));
            }
        }

        [Fact]
        public void Protocol3001ReadsItsDeviceFileWhileAnotherProgramHasItOpenForReading()
        {
            // Another handle holding the file with FileShare.Read only lets later opens succeed if
            // they ask for read access alone. So Protocol3001 must open test.xml read-only.
            using (new FileStream("test.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Protocol3001 protocol = new Protocol3001();
                protocol.CmdComposer.beginNewCommand("VOLUME");
                protocol.CmdComposer.setParamValue("level", "7");
                Assert.Equal("#VOLUME 7\r", protocol.CmdComposer.getCommand());
            }
        }

        [Theory]
        [InlineData("~01@NAME Hall 1", "NAME")]
        [InlineData("~01@NAME Hall_1", null)]
        [InlineData("~01@VOLUME 101", null)]
        [InlineData("~01@INPUT 2", "INPUT")]
        [InlineData("~01@INPUT 3", null)]
        [InlineData("~01@ROUTE VIDEO,4", "ROUTE")]
        [InlineData("~01@ROUTE AUDIO,4", null)]
        [InlineData("~01@ERR 003", "ERROR")]
        [InlineData("~01@ OK", "HANDSHAKE")]
        [InlineData("garbage", null)]
        public void Protocol3001MatchesRepliesByNameAndParameterFormat(string reply, string command)
        {
            Protocol3001 protocol = new Protocol3001();
            XmlDeviceInfoFile.P3001.Command parsed = null;
            protocol.dataReceived += c => parsed = c;
            // parseData gets the line with the CRLF a device sends.
            protocol.parseData(reply + "\r\n");
            Assert.Equal(command, parsed?.Name);
            // Only the handshake reply sets handShakeReceived.
            Assert.Equal(command == "HANDSHAKE", protocol.handShakeReceived);
        }

        [Fact]
        public void Protocol2000ComposesFromTheTableAndTakesTheKidFromByte3()
        {
            Protocol2000 protocol = new Protocol2000();
            Assert.Equal("#NET-IP?\r", protocol.GetCommand("NET_IP", true, true));
            Assert.Equal("#NAME Hall\r", protocol.GetSetCommand("UNIT_NAME", "Hall"));
            int kid = -1;
            protocol.dataReceived += (data, type, k) => kid = k;
            // The kid comes from byte 3: 0x85 gives 5, which is the byte without its top bit.
            byte[] reply = { 0x41, 0x82, 0x80, 0x85 };
            protocol.parseData(ref reply);
            Assert.Equal(5, kid);
        }

        [Fact]
        public void LumensComposesAndParsesAnswersHandshakeSecurityAndLogin()
        {
            ProtocolLuments protocol = new ProtocolLuments();
            Assert.Equal("#POWER?\r", protocol.GetCommand("POWER", true, true));
            Assert.Equal("#POWER ON\r", protocol.GetSetCommand("POWER", "ON"));
            // Chained queries are joined by " | " with one '\r' at the end.
            Assert.Equal("#POWER? | POWER?\r", protocol.GetChainCommand(new[] { "POWER", "POWER" }, true));
            Assert.Equal("#POWER 1,2\r", protocol.GetChainCommand(new[] { "POWER" }, new[] { new[] { "1", "2" } }, false));
            Assert.Equal("#POWER 1,2\r", protocol.GetCommand("POWER", new[] { "1", "2" }, false, true));
            // The optional last argument is the kid, written as "3@" after '#'.
            Assert.Equal("#3@POWER 1,2\r", protocol.GetCommand("POWER", new[] { "1", "2" }, false, true, 3));
            List<string> types = new List<string>();
            protocol.dataReceived += (data, type, kid) => types.Add(type + ":" + string.Join(",", data));

            protocol.parseData("~01@POWER ON\r\n");
            protocol.parseData("~01@ OK\r\n");
            Assert.Equal(new[] { "POWER:ON", "HANDSHAKE:OK" }, types);
            // After the OK reply the handshake flag is set. SECUR and LOGIN replies update
            // securityReceived and loginType, and each later reply overwrites the value.
            Assert.True(protocol.handShakeReceived);
            protocol.parseData("~01@SECUR ON\r\n");
            Assert.Equal(Protocol.SECURITY.ON, protocol.securityReceived);
            protocol.parseData("~01@SECUR OFF\r\n");
            Assert.Equal(Protocol.SECURITY.OFF, protocol.securityReceived);
            protocol.parseData("~01@LOGIN ADMIN\r\n");
            Assert.Equal(Protocol.LOGIN.ADMIN, protocol.loginType);
            protocol.parseData("~01@LOGIN USER\r\n");
            Assert.Equal(Protocol.LOGIN.USER, protocol.loginType);
        }

        [Fact]
        public void LumensNativeComposesAndFindsAnswersEndedByThePrompt()
        {
            PLumensNative protocol = new PLumensNative();
            Assert.Equal("Y 1 0\r", protocol.GetCommand("POWER", true, true));
            Assert.Equal("X 1 1\r", protocol.GetSetCommand("POWER", "1"));
            Assert.Equal("X 1 1\r", protocol.GetCommand("POWER", new[] { "1" }, false, true));
            List<string> types = new List<string>();
            protocol.dataReceived += (data, type, kid) => types.Add(type);

            // Native answers end with the "\r\n>" prompt. A "Y" answer is typed POWER and leaves
            // the handshake flag unset, while the "Z 0 0" answer sets it.
            byte[] answer = Encoding.ASCII.GetBytes("Y 1 0 1\r\n>");
            protocol.parseData(ref answer);
            Assert.False(protocol.handShakeReceived);
            answer = Encoding.ASCII.GetBytes("Z 0 0\r\n>");
            protocol.parseData(ref answer);
            Assert.True(protocol.handShakeReceived);
            Assert.Equal(new[] { "POWER", "HANDSHAKE" }, types);
        }

        [Fact]
        public void RfcQueuesPacketsAndHandsThemOutInOrder()
        {
            // The queue holds 5 packets; each parseData call queues its buffer as one packet.
            ProtocolRFC protocol = new ProtocolRFC { PacketsQueue = new PacketQueue(5) };
            byte[] first = { 1, 2, 3 }, second = { 4, 5 };
            protocol.parseData(ref first);
            protocol.parseData(ref second);
            Assert.True(protocol.handShakeReceived);
            byte[] packet = new byte[protocol.PacketsQueue.getPacketSize()];
            protocol.PacketsQueue.GetNextPacket(ref packet);
            // GetNextPacket copies the next packet into the caller's buffer and zeroes the rest,
            // so bytes left from the first packet do not show after the second.
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, packet.Take(4));
            protocol.PacketsQueue.GetNextPacket(ref packet);
            Assert.Equal(new byte[] { 4, 5, 0 }, packet.Take(3));
            packet[0] = 9;
            // With the queue empty, the buffer is left untouched and packet[0] stays 9.
            protocol.PacketsQueue.GetNextPacket(ref packet);
            Assert.Equal(9, packet[0]);
        }

        [Fact]
        public void Mv5ComposesFromItsTableAndParsesAnswers()
        {
            ProtocolMV5 protocol = new ProtocolMV5();
            Assert.Equal("#MEM?\r", protocol.GetCommand("QUERY", true, true));
            // With parameters, MV5 writes them right after '?' with no space: "#MEM?1,2\r".
            Assert.Equal("#MEM?1,2\r", protocol.GetCommand("QUERY", new[] { "1", "2" }, true, true));
            Assert.Equal("#MEM? | MEM?\r", protocol.GetChainCommand(new[] { "QUERY", "QUERY" }, true));
            // The chain overload with parameters and a kid is not implemented and throws.
            Assert.Throws<NotImplementedException>(() => protocol.GetChainCommand(new[] { "QUERY" }, new[] { new[] { "1" } }, true, 2));
            List<string> types = new List<string>();
            protocol.dataReceived += (data, type, kid) => types.Add(type + ":" + string.Join(",", data));

            // One chunk holding two lines raises two events in order.
            protocol.parseData("~01@MEM 5,6\r\n~01@ OK\r\n");
            Assert.Equal(new[] { "QUERY:5,6", "HANDSHAKE:OK" }, types);
            Assert.True(protocol.handShakeReceived);
            protocol.parseData("~01@LOGIN ADMIN\r\n");
            Assert.Equal(Protocol.LOGIN.ADMIN, protocol.loginType);
        }

        [Fact]
        public void RawDataRaisesBothEventsWithItsId()
        {
            ProtocolRawData protocol = new ProtocolRawData { IDforRecieveDataHandler = "127.0.0.2" };
            byte[] plain = null;
            ProtocolRawData.DataRecievedWithIDEventArgs withId = null;
            protocol.dataReceived += d => plain = d;
            protocol.dataReceivedWithID += (s, e) => withId = e;
            byte[] data = { 7, 8, 9 };
            protocol.parseData(ref data);
            // Both events carry the same bytes, and the ID event also carries
            // IDforRecieveDataHandler.
            Assert.Equal(data, plain);
            Assert.Equal(data, withId.data);
            Assert.Equal("127.0.0.2", withId.id);
        }

        [Fact]
        public void DeviceDetailsOfAGroupAreReadAndSetOverAConnection()
        {
            // No Respond is given, so Peer.Answer supplies MODEL, NAME and VERSION values.
            using (Peer peer = new Peer("udp"))
            {
                Connection connection = Peer.Open("udp", peer);
                List<DeviceDetail> details = null;
                connection.retrieveDeviceDetailsByGroupID(ref details, "UNIT");
                // The UNIT group gives these three details in this order. Values are trimmed
                // because they may carry surrounding whitespace from the reply.
                Assert.Equal(new[] { "MODEL_NAME:FC-10ETH", "UNIT_VERSION:1.12", "UNIT_NAME:Desk" }, details.Select(d => d.Id + ":" + d.Value.Trim()));
                DeviceDetail name = details.Single(d => d.Id == "UNIT_NAME");
                Assert.True(name.Editable);
                Assert.False(details.Single(d => d.Id == "MODEL_NAME").Editable);

                // Drains the queries sent during retrieval, so Next below sees only the set
                // command.
                while (peer.Received.TryTake(out _))
                {
                }
                // The peer answers a NAME set with its fixed "Desk", so setting the same value
                // lets the returned reply match.
                name.Value = "Desk";
                Assert.Equal("Desk", connection.setDeviceDetail(name).Trim());
                Assert.Equal("#NAME Desk\r", peer.Next());
                connection.Disconnect();
            }
        }
    }
}
