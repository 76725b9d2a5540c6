// SydaLia's example: opens a connection with Protocol 3000, handshakes, and prints the values of the get commands named by their table ids.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SydaLia.Connections;
using SydaLia.Parameters;
using SydaLia.Protocols;

namespace SydaLiaExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            Connection connection = args.Length > 0 ? Open(args[0].Split(':')) : null;
            if (connection == null)
            {
                Console.Error.WriteLine("usage: SydaLiaExample.exe udp:HOST:PORT|tcp:HOST:PORT|serial:PORT:BAUD COMMAND_ID...");
                Console.Error.WriteLine("  e.g. SydaLiaExample.exe udp:127.0.0.2:50000 MODEL_NAME UNIT_NAME");
                // The exit code is 2 for bad usage, 1 when the handshake fails and 0 after all
                // commands were printed.
                return 2;
            }
            // Protocol 3000 is set on the connection, then the connection is opened, and ping must
            // succeed before any command is sent.
            connection.protocol = new Protocol3000();
            connection.Connect();
            if (!connection.ping())
            {
                Console.Error.WriteLine("no handshake from " + args[0]);
                return 1;
            }
            // Every argument after the first is sent as a command id with true as the second
            // argument. The answer is trimmed and printed as "ID = value", one line per id, in
            // argument order.
            foreach (string id in args.Skip(1))
                Console.WriteLine(id + " = " + connection.SendCommandWaitResponse(id, true).Trim());
            connection.Disconnect();
            return 0;
        }

        static Connection Open(string[] spec)
        {
            int number;
            // The spec needs exactly three parts with an integer third part. A serial port name
            // that itself contains ':' splits into more parts and is rejected.
            if (spec.Length != 3 || !int.TryParse(spec[2], out number))
                return null;
            IPAddress host = null;
            if (spec[0] == "udp" || spec[0] == "tcp")
            {
                // HOST is a name or a numeric address
                try
                {
                    // Only the first IPv4 address is kept. A name with only IPv6 addresses, or one
                    // that fails to resolve with a SocketException, leaves host null and ends in
                    // the usage text.
                    host = Dns.GetHostAddresses(spec[1]).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                catch (SocketException)
                {
                }
                if (host == null)
                    return null;
            }
            if (spec[0] == "udp")
            {
                ConnectionUDP udp = new ConnectionUDP { AutoAssignLocalPort = true };
                udp.addConnectionParams(new ConnectionParamsUDP { ipAddress = host, port = number, connection_type = CONNECTION_TYPE.UDP });
                return udp;
            }
            if (spec[0] == "tcp")
            {
                ConnectionTCP tcp = new ConnectionTCP();
                tcp.addConnectionParams(new ConnectionParamsTCP { ipAddress = host, port = number, connection_type = CONNECTION_TYPE.TCP });
                return tcp;
            }
            if (spec[0] == "serial")
            {
                ConnectionSerial serial = new ConnectionSerial();
                serial.addConnectionParams(new ConnectionParamSerial { Port = spec[1], baud = number, connection_type = CONNECTION_TYPE.SERIAL, hasReceiveThread = true });
                serial.activeListening = false; // answers are read as they are awaited: Mono raises no DataReceived
                return serial;
            }
            // A kind other than udp, tcp or serial gives no connection.
            return null;
        }
    }
}
