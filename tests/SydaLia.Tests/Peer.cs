/*
 * Plays the device at the far end of a connection under test. It is either a UDP socket, a TCP
 * listener that accepts one client, or the far end of a socat pseudo-terminal pair. A background
 * thread in Serve reads each request, logs it in Received, and writes back whatever Respond
 * returns, with null meaning no reply. Open builds the matching Connection with Protocol3000 and
 * connects it; tests then read requests in arrival order through Next. Dispose closes the socket
 * or kills socat, which ends Serve through a swallowed exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SydaLia.Connections;
using SydaLia.Parameters;
using SydaLia.Protocols;

using Xunit;

namespace SydaLia.Tests
{
    // A device made in the test: a UDP or TCP peer on loopback, or the far end of a socat pseudo-terminal pair,
    // that answers each request with Respond.
    public class Peer : IDisposable
    {
        /// <summary>
        /// Holds one entry per read or datagram. Over TCP or serial a read may hold part of a
        /// message or several messages.
        /// </summary>
        public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();
        public Func<byte[], string> Respond = request => Answer(Encoding.ASCII.GetString(request));
        /// <summary>
        /// Port is set only for UDP and TCP, and Device only for serial.
        /// </summary>
        public readonly int Port;
        public readonly string Device;
        private readonly UdpClient udp;
        private readonly TcpListener tcp;
        private readonly Process socat;
        /// <summary>
        /// For serial this is the far pty, opened in the constructor. For TCP it is the accepted
        /// client's stream, set by Serve.
        /// </summary>
        private Stream stream;

        public Peer(string kind)
        {
            if (kind == "udp")
            {
                // Binding to port 0 lets the system pick a free port, which is read back into
                // Port.
                udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            }
            else if (kind == "serial")
            {
                // A fresh temp directory per peer keeps the two pty links of parallel or leftover
                // peers apart.
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Device = Path.Combine(dir, "near");
                string far = Path.Combine(dir, "far");
                // socat joins two raw pseudo-terminals without echo. The connection opens the near
                // link and the peer reads and writes the far one.
                socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Device + " pty,raw,echo=0,link=" + far) { UseShellExecute = false });
                // Waits up to 50 × 100 ms = 5 s for socat to create both links; if they never
                // appear, the FileStream below throws.
                for (int i = 0; i < 50 && !(File.Exists(Device) && File.Exists(far)); i++)
                    Thread.Sleep(100);
                // A buffer size of 1 turns off FileStream buffering, so each reply write reaches
                // the pty at once.
                stream = new FileStream(far, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }
            else
            {
                tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            }
            // A background thread, so a Serve blocked in Receive or Read never keeps the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // Answers as a Protocol 3000 device: handshake, MODEL, NAME, VERSION and SECUR.
        public static string Answer(string request)
        {
            // Strips these leading characters and surrounding whitespace before matching, so
            // "#MODEL?\r" becomes "#MODEL?".
            request = request.TrimStart('8', '\u0080', '\u0083', '\u0081').Trim();
            if (request == "#")
                return "~01@ OK\r\n";
            Dictionary<string, string> values = new Dictionary<string, string> { { "MODEL", "FC-10ETH" }, { "NAME", "Desk" }, { "VERSION", "1.12" }, { "SECUR", "ON" } };
            // Takes the first word before a space or '|' and drops '#' and '?'. So "#MODEL?"
            // answers "~01@MODEL FC-10ETH\r\n", and a chain is answered only for its first
            // command.
            string name = request.TrimStart('#').Split(' ', '|')[0].TrimEnd('?');
            // Unknown names return null, so the peer sends nothing.
            return values.ContainsKey(name) ? "~01@" + name + " " + values[name] + "\r\n" : null;
        }

        public static Connection Open(string kind, Peer peer)
        {
            Connection connection;
            if (kind == "udp")
            {
                connection = new ConnectionUDP { AutoAssignLocalPort = true };
                // ResponseWaitInSeconds = 2 keeps waits for absent replies short in every kind.
                connection.addConnectionParams(new ConnectionParamsUDP { ipAddress = IPAddress.Loopback, port = peer.Port, ResponseWaitInSeconds = 2 });
            }
            else if (kind == "serial")
            {
                connection = new ConnectionSerial();
                connection.addConnectionParams(new ConnectionParamSerial { Port = peer.Device, connection_type = CONNECTION_TYPE.SERIAL, hasReceiveThread = true, ResponseWaitInSeconds = 2 });
            }
            else
            {
                connection = new ConnectionTCP();
                connection.addConnectionParams(new ConnectionParamsTCP { ipAddress = IPAddress.Loopback, port = peer.Port, ResponseWaitInSeconds = 2, connection_type = CONNECTION_TYPE.TCP });
            }
            connection.protocol = new Protocol3000();
            connection.Connect();
            if (kind == "serial")
                RaiseDataReceived((SerialPort)typeof(ConnectionSerial).GetField("serialPort", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connection));
            return connection;
        }

        // Mono never raises SerialPort.DataReceived; as .NET does, raise it while bytes wait to be read.
        private static void RaiseDataReceived(SerialPort port)
        {
            MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            // Does nothing off Mono, since the Mono.Runtime type exists only there, or when the
            // protected raise method is not found.
            if (raise == null || Type.GetType("Mono.Runtime") == null)
                return;
            new Thread(() =>
            {
                try
                {
                    // Polls every 10 ms and runs until a call throws. Skipping the check while the
                    // port is closed keeps a closed port from raising events.
                    while (true)
                    {
                        if (port.IsOpen && port.BytesToRead > 0)
                            raise.Invoke(port, new object[] { null });
                        Thread.Sleep(10);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Writes unrequested bytes straight to the far end; it needs a stream, so it works for
        /// serial and for TCP once a client is accepted.
        /// </summary>
        public void Send(byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        public string Next()
        {
            // Waits up to 3 s for the next logged request and fails the test with this message if
            // none comes.
            Assert.True(Received.TryTake(out byte[] request, 3000), "nothing reached the peer");
            return Encoding.ASCII.GetString(request);
        }

        private void Serve()
        {
            try
            {
                if (tcp != null)
                    stream = tcp.AcceptTcpClient().GetStream();
                byte[] buffer = new byte[4096];
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    // UDP keeps the sender's endpoint for the reply. A stream read returns only
                    // the bytes actually read, and 0 means the far end closed.
                    byte[] request = udp != null ? udp.Receive(ref from) : buffer.Take(stream.Read(buffer, 0, buffer.Length)).ToArray();
                    if (request.Length == 0)
                        return;
                    // Logged before answering, so tests can check requests even when Respond
                    // returns null.
                    Received.Add(request);
                    string answer = Respond(request);
                    if (answer == null)
                        continue;
                    byte[] bytes = Encoding.ASCII.GetBytes(answer);
                    if (udp != null)
                        udp.Send(bytes, bytes.Length, from);
                    else
                        stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Closing the socket or stopping the listener makes a blocked Receive or Accept throw,
            // which ends Serve.
            if (udp != null)
                udp.Close();
            else if (tcp != null)
                tcp.Stop();
            else
            {
                // Kills socat before disposing the far stream, so the pty pair goes away with the
                // peer.
                socat.Kill();
                stream.Dispose();
            }
        }
    }
}
