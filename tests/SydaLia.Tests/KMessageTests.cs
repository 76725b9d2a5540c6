/*
 * Tests the K-message helpers against a loopback Peer, checking the bytes that reach it and the
 * values parsed from its replies. A GEDID request goes out through the SynchSendWaitForXLine
 * singleton, which blocks until a reply ends or times out. That reply is then fed to a response
 * class. StackData is checked on its own, and the connection's validator and cycle sender are
 * timed against what the peer logs in Received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SydaLia.Connections;
using SydaLia.KMessage;
using Xunit;

// The K-message helper is one static receiver for every connection: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydaLia.Tests
{
    // GEDID requests sent synchronously, their replies parsed; StackData; the connection's validator and cycle sender.
    public class KMessageTests
    {
        /// <summary>
        /// A 128-byte EDID: the standard eight-byte header 00 FF FF FF FF FF FF 00, then the byte
        /// values 8 through 127, so every later byte equals its index.
        /// </summary>
        private static readonly byte[] Edid = new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 }.Concat(Enumerable.Range(8, 120).Select(i => (byte)i)).ToArray();

        /// <summary>
        /// Builds a full GEDID reply: a header line, one line of all 128 bytes as two hex digits
        /// each followed by a space, then the OK line. Any other request gets null, so the peer
        /// stays silent.
        /// </summary>
        private static string EdidReply(string request) =>
            request.StartsWith("#GEDID") ? "~01@GEDID 1,128\r\n" + string.Concat(Edid.Select(b => b.ToString("X2") + " ")) + "\r\n~01@GEDID 1 OK\r\n" : null;

        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("serial")]
        public void GedidRequestIsAnsweredWithTheEdid(string kind)
        {
            // The peer hands Respond raw bytes, so they are decoded as ASCII before the GEDID
            // prefix check.
            using (Peer peer = new Peer(kind) { Respond = r => EdidReply(Encoding.ASCII.GetString(r)) })
            {
                Connection connection = Peer.Open(kind, peer);
                // Each of the three request classes must put on the wire exactly what its
                // GetCompleteMsg returns, and all three get the same reply.
                foreach (IKMsgRequest request in new IKMsgRequest[] { new GedidKMsg(), new GedidKMsgVer2(), new GedidExtKMsg() })
                {
                    // Blocks until the reply arrives and returns the whole reply as one string,
                    // ready for ParseResponseMsg.
                    string reply = SynchSendWaitForXLine.GetInstance().SendMsg(connection, request);
                    Assert.Equal(request.GetCompleteMsg(), peer.Next());
                    GedidResponseKMsg response = new GedidResponseKMsg();
                    response.ParseResponseMsg(reply);
                    Assert.Equal(Edid, response.Edid);
                    Assert.True(GedidResponseKMsg.IsEdidValid(response.Edid));
                }
                connection.Disconnect();
            }
        }

        [Fact]
        public void GedidWithoutAnAnswerOrWithAnIncompleteOneTimesOut()
        {
            using (Peer peer = new Peer("udp") { Respond = r => null })
            {
                Connection connection = Peer.Open("udp", peer);
                // With no answer, SendMsg returns the literal string "Timeout" rather than null or
                // an exception.
                Assert.Equal("Timeout", SynchSendWaitForXLine.GetInstance().SendMsg(connection, new GedidKMsg()));
                // A reply that stops after the header line, with no data or OK line, still ends in
                // "Timeout": the header alone does not complete the wait.
                peer.Respond = r => "~01@GEDID 1,128\r\n";
                Assert.Equal("Timeout", SynchSendWaitForXLine.GetInstance().SendMsg(connection, new GedidKMsg()));
                connection.Disconnect();
            }
        }

        [Fact]
        public void GedidRepliesParseIntoBytesOrAnErrorCode()
        {
            string edidLine = string.Concat(Edid.Select(b => b.ToString("X2") + " "));
            GedidResponseKMsg hex = new GedidResponseKMsg();
            // The "~05" prefix is where Kid comes from, so Kid is 5. A successful reply leaves
            // ErrorCode null.
            hex.ParseResponseMsg("~05@GEDID 1,128\r\n" + edidLine + "\r\n~05@GEDID 1 OK\r\n");
            Assert.Equal(Edid, hex.Edid);
            Assert.Equal(5, hex.Kid);
            Assert.Null(hex.ErrorCode);

            GedidResponseKMsg2 raw = new GedidResponseKMsg2();
            raw.ParseResponseMsg("~01@GEDID 0,1\r\n\u0000\u00FF\u00FFAB\r\n~01@GEDID OK\r\n");
            Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0x41, 0x42 }, raw.Edid);

            GedidResponseKMsg error = new GedidResponseKMsg();
            // An ERR reply sets ErrorCode to "ERR 005" and leaves Edid null. The next call shows
            // the trailing CRLF is not needed to find it.
            error.ParseResponseMsg("~01@GEDID ERR 005\r\n");
            Assert.Equal("ERR 005", error.ErrorCode);
            Assert.Null(error.Edid);
            error.ParseResponseMsg("~01@GEDID ERR 005");
            Assert.Equal("ERR 005", error.ErrorCode);

            foreach (AbstractKMsgResponse timedOut in new AbstractKMsgResponse[] { new GedidResponseKMsg(), new GedidResponseKMsg2() })
            {
                // Either response class fed "Timeout" reports "Timeout" from ToString.
                timedOut.ParseResponseMsg("Timeout");
                Assert.Equal("Timeout", timedOut.ToString());
            }
            // A six-byte array with a broken header is rejected.
            Assert.False(GedidResponseKMsg.IsEdidValid(new byte[] { 0x00, 0xFF, 0x00, 0xFF, 0xFF, 0xFF }));
        }

        [Fact]
        public void StackDataKeepsTheLastLinesAndFindsTheEdidBetweenTheLastTwoGedidLines()
        {
            StackData stack = new StackData(20);
            for (int i = 0; i < 25; i++)
                stack.add("line " + i);
            Assert.Equal("line 24", stack.getLasts(1));
            Assert.Equal("line 20", stack.getLasts(5));
            // With no GEDID lines in the stack, getEdid returns an empty string.
            Assert.Equal("", stack.getEdid());

            foreach (string line in new[] { "~01@GEDID 1,128", "00 FF FF ", "FF FF 00 ", "~01@GEDID 1 OK" })
                stack.add(line);
            // The data lines between the last two GEDID lines are joined as they stand; each
            // already ends in a space, so the result keeps that trailing space.
            Assert.Equal("00 FF FF FF FF 00 ", stack.getEdid());
        }

        [Fact]
        public void ValidatorSendsItsCommandEveryIntervalWhileEnabled()
        {
            using (Peer peer = new Peer("udp") { Respond = r => null })
            {
                Connection connection = Peer.Open("udp", peer);
                // The command is a table key; the protocol turns "NET_IP" into "#NET-IP?\r" on the
                // wire.
                connection.ConnectionValidator.setValidationCommand("NET_IP");
                connection.ConnectionValidator.setSendInterval(100);
                connection.ConnectionValidator.setEnable(true);
                // At 100 ms intervals, 450 ms of sending allows about four sends. The 2 to 6 range
                // below leaves room for timer jitter.
                Thread.Sleep(450);
                connection.ConnectionValidator.setEnable(false);
                // This pause lets a send already under way land before counting, so a late
                // datagram cannot spill into the next part.
                Thread.Sleep(200);
                List<string> sent = peer.Received.Select(Encoding.ASCII.GetString).ToList();
                Assert.InRange(sent.Count, 2, 6);
                Assert.All(sent, s => Assert.Equal("#NET-IP?\r", s));
                // Drains the log so the string-mode part starts from nothing.
                while (peer.Received.TryTake(out _))
                {
                }

                // With SendAsString, the validation command goes out verbatim instead of being
                // looked up, so "#\r" arrives unchanged.
                connection.ConnectionValidator.SendAsString = true;
                connection.ConnectionValidator.setValidationCommand("#\r");
                connection.ConnectionValidator.setEnable(true);
                Assert.Equal("#\r", peer.Next());
                connection.ConnectionValidator.setEnable(false);
                Thread.Sleep(200);
                // After disabling, at most one more send may still arrive.
                Assert.True(peer.Received.Count <= 1);
                connection.Disconnect();
            }
        }

        [Fact]
        public void CycleSenderSendsItsQueueInTurnCyclicallyOrOnce()
        {
            using (Peer peer = new Peer("udp") { Respond = r => null })
            {
                Connection connection = Peer.Open("udp", peer);
                // The cycle sender belongs to the connection and sends its queued commands one per
                // interval.
                Connection._CycleSender sender = connection.CycleSender;
                sender.setSendInterval(50);
                sender.addCommandToSendQueue("NET_IP", true);
                sender.addCommandToSendQueue("UART_INFO", new[] { "1" }, true);
                sender.setEnable(true);
                // Queue order is kept and the sender wraps around, so the two commands alternate:
                // NET_IP, UART_INFO, NET_IP, UART_INFO.
                Assert.Equal(new[] { "#NET-IP?\r", "#UART? 1\r", "#NET-IP?\r", "#UART? 1\r" }, Enumerable.Range(0, 4).Select(i => peer.Next()));

                sender.removeCommandFromSendQueue("NET_IP");
                // Waits and then drains, so NET_IP sends already in flight before the removal are
                // discarded before checking.
                Thread.Sleep(150);
                while (peer.Received.TryTake(out _))
                {
                }
                Assert.Equal(new[] { "#UART? 1\r", "#UART? 1\r" }, Enumerable.Range(0, 2).Select(i => peer.Next()));

                sender.clearSendQueue();
                Thread.Sleep(150);
                while (peer.Received.TryTake(out _))
                {
                }
                // In single-cycle mode each queued command goes out once. The 400 ms wait would
                // allow several cycles, yet exactly two sends must be logged.
                sender.setSingleCycle(true);
                sender.addCommandToSendQueue("NET_MAC", true);
                sender.addCommandToSendQueue("NET_MASK", true);
                sender.setEnable(true);
                Thread.Sleep(400);
                Assert.Equal(new[] { "#NET-MAC?\r", "#NET-MASK?\r" }, peer.Received.Select(Encoding.ASCII.GetString));
                connection.Disconnect();
            }
        }
    }
}
