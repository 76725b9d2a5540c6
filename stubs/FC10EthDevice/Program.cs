// Stand-in for FC-10ETH units (not the real device): emulates several v1 units (raw bytes, UDP 1460)
// and v2 units (Protocol 3000 text, UDP 50000), each on its own loopback address, and answers
// discovery on 127.0.0.1. Settings live in memory. Lines on standard input: "stop IP", "start IP", "quit".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FC10EthDevice
{
    static class Program
    {
        const string Usage =
            "usage: FC10EthDevice.exe [--client-timeout SECONDS] UNIT...\n" +
            "  UNIT: v1:ip=127.0.0.2[,KEY=VALUE...] or v2:ip=127.0.0.3[,KEY=VALUE...]\n" +
            "  KEY: name, mac, mask, gateway, dhcp (0|1), firmware (1.12), port1, port2,\n" +
            "       uart1, uart2 (baud/databits/parity/stopbits, e.g. 115200/8/N/1), peer1, peer2 (ip:port), active1, active2 (0|1),\n" +
            "       clients (v2: how many clients it serves at once; more get ERR 017)";

        static readonly List<Unit> units = new List<Unit>();

        static int Main(string[] args)
        {
            int clientTimeout = 30;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--client-timeout")
                        clientTimeout = int.Parse(args[++i]);
                    else if (args[i].StartsWith("v1:"))
                        units.Add(new UnitV1(Settings(args[i])));
                    else if (args[i].StartsWith("v2:"))
                        units.Add(new UnitV2(Settings(args[i]), clientTimeout));
                    else
                        throw new ArgumentException(args[i]);
                }
                if (units.Count == 0)
                    throw new ArgumentException("no unit");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Usage);
                return 2;
            }

            foreach (Unit unit in units)
                unit.Start();
            Listen(UnitV1.Port, units.OfType<UnitV1>());
            Listen(UnitV2.Port, units.OfType<UnitV2>());
            Console.WriteLine("FC10EthDevice ready: " + string.Join(", ", units.Select(u => u.ToString())));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ');
                if (words[0] == "quit")
                    return 0;
                Unit unit = units.FirstOrDefault(u => words.Length > 1 && u.Address.ToString() == words[1]);
                if (unit != null && (words[0] == "stop" || words[0] == "start"))
                {
                    unit.Silent = words[0] == "stop";
                    Console.WriteLine(unit + (unit.Silent ? " stopped answering" : " answers again"));
                }
                else
                    Console.WriteLine("commands: stop IP, start IP, quit");
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static Dictionary<string, string> Settings(string unit)
        {
            return unit.Substring(3).Split(',').Select(kv => kv.Split(new[] { '=' }, 2))
                .ToDictionary(kv => kv[0].Trim(), kv => kv[1].Trim());
        }

        // Discovery: a request to 127.0.0.1 reaches every unit of that generation, which answers from its own address.
        static void Listen(int port, IEnumerable<Unit> generation)
        {
            if (!generation.Any())
                return;
            UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = socket.Receive(ref from);
                    foreach (Unit unit in generation)
                    {
                        try { unit.Handle(request, from, false); }
                        catch (Exception ex) { Console.WriteLine(unit + ": " + ex.Message); }
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }

    abstract class Unit
    {
        public IPAddress Address;
        public volatile bool Silent;
        private UdpClient socket;
        private readonly int port;
        private readonly object sync = new object();

        protected Unit(Dictionary<string, string> settings, int port)
        {
            Address = IPAddress.Parse(settings["ip"]);
            this.port = port;
        }

        public void Start()
        {
            socket = new UdpClient(new IPEndPoint(Address, port));
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    UdpClient current = socket;
                    byte[] request;
                    try { request = current.Receive(ref from); }
                    catch (SocketException) { continue; }
                    catch (ObjectDisposedException) { continue; }
                    try { Handle(request, from, true); }
                    catch (Exception ex) { Console.WriteLine(this + ": " + ex.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Handle(byte[] request, IPEndPoint from, bool fromClient)
        {
            if (Silent)
                return;
            lock (sync)
            {
                IPAddress moveTo = null;
                foreach (byte[] answer in Answer(request, from, fromClient, ref moveTo))
                    socket.Send(answer, answer.Length, from);
                if (moveTo != null && !moveTo.Equals(Address))
                    MoveTo(moveTo);
            }
        }

        private void MoveTo(IPAddress newAddress)
        {
            try
            {
                UdpClient old = socket;
                socket = new UdpClient(new IPEndPoint(newAddress, port));
                Console.WriteLine(this + " moves to " + newAddress);
                Address = newAddress;
                old.Close();
            }
            catch (SocketException ex)
            {
                Console.WriteLine(this + " cannot move to " + newAddress + ": " + ex.Message);
            }
        }

        protected abstract IEnumerable<byte[]> Answer(byte[] request, IPEndPoint from, bool fromClient, ref IPAddress moveTo);

        protected static string Setting(Dictionary<string, string> settings, string key, string fallback)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : fallback;
        }

        protected static string[] Uart(Dictionary<string, string> settings, int n)
        {
            return Setting(settings, "uart" + n, "115200/8/N/1").Split('/');
        }
    }

    // v1: "rda \0\0" is answered "IMIN" + 53 bytes + CRLF; "wda " + 53 bytes are taken and answered "SETC" + 53 bytes + CRLF.
    class UnitV1 : Unit
    {
        public const int Port = 1460;
        private readonly byte[] board = new byte[53];

        public UnitV1(Dictionary<string, string> settings) : base(settings, Port)
        {
            byte[] mac = Setting(settings, "mac", "00-1D-56-00-00-01").Split('-', ':').Select(b => Convert.ToByte(b, 16)).ToArray();
            Array.Copy(mac, 0, board, 0, 6);
            board[6] = byte.Parse(Setting(settings, "dhcp", "0"));
            Array.Copy(Address.GetAddressBytes(), 0, board, 7, 4);
            Array.Copy(IPAddress.Parse(Setting(settings, "mask", "255.0.0.0")).GetAddressBytes(), 0, board, 11, 4);
            Array.Copy(IPAddress.Parse(Setting(settings, "gateway", "127.0.0.1")).GetAddressBytes(), 0, board, 15, 4);
            for (int n = 1; n <= 2; n++)
            {
                int at = 19 + (n - 1) * 16;
                Word(at, int.Parse(Setting(settings, "port" + n, (5000 + n - 1).ToString())));
                string[] peer = Setting(settings, "peer" + n, "0.0.0.0:0").Split(':');
                Array.Copy(IPAddress.Parse(peer[0]).GetAddressBytes(), 0, board, at + 2, 4);
                Word(at + 6, int.Parse(peer[1]));
                string[] uart = Uart(settings, n);
                int[] speeds = { 115200, 57600, 38400, 19200, 9600, 4800, 2400, 1200 };
                byte[] codes = { 0xff, 0xfe, 0xfd, 0xfa, 0xf4, 0xe8, 0xd0, 0xa0 };
                board[at + 8] = codes[Array.IndexOf(speeds, int.Parse(uart[0]))];
                board[at + 9] = byte.Parse(uart[1]);
                board[at + 10] = (byte)"NOEMS".IndexOf(uart[2].ToUpper()[0]);
                board[at + 11] = byte.Parse(uart[3]);
                board[at + 13] = byte.Parse(Setting(settings, "active" + n, "0"));
            }
            string[] firmware = Setting(settings, "firmware", "1.12").Split('.');
            board[51] = byte.Parse(firmware[0]);
            board[52] = byte.Parse(firmware[1]);
        }

        private void Word(int at, int value)
        {
            board[at] = (byte)(value >> 8);
            board[at + 1] = (byte)value;
        }

        protected override IEnumerable<byte[]> Answer(byte[] request, IPEndPoint from, bool fromClient, ref IPAddress moveTo)
        {
            string code = Encoding.ASCII.GetString(request, 0, Math.Min(4, request.Length));
            if (code == "wda " && request.Length >= 4 + 53)
            {
                Array.Copy(request, 4, board, 0, 53);
                moveTo = new IPAddress(board.Skip(7).Take(4).ToArray());
                Console.WriteLine(this + " takes new settings from " + from);
                return new[] { Reply("SETC") };
            }
            if (code == "rda ")
                return new[] { Reply("IMIN") };
            return new byte[0][];
        }

        private byte[] Reply(string code)
        {
            return Encoding.ASCII.GetBytes(code).Concat(board).Concat(new byte[] { 13, 10 }).ToArray();
        }

        public override string ToString()
        {
            return "v1 " + Address;
        }
    }

    // v2: Protocol 3000 requests "#CMD? params\r" or chains "#A?|B? p1,p2|\r", each answered "~01@CMD values\r\n".
    class UnitV2 : Unit
    {
        public const int Port = 50000;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly Dictionary<IPEndPoint, DateTime> clients = new Dictionary<IPEndPoint, DateTime>();
        private readonly int maxClients, clientTimeout;

        public UnitV2(Dictionary<string, string> settings, int clientTimeout) : base(settings, Port)
        {
            maxClients = int.Parse(Setting(settings, "clients", "0"));
            this.clientTimeout = clientTimeout;
            values["NET-IP"] = Address.ToString();
            values["MODEL"] = "FC-10ETH";
            values["VERSION"] = Setting(settings, "firmware", "1.12");
            values["NAME"] = Setting(settings, "name", "FC-10ETH-" + Address.GetAddressBytes()[3]);
            values["NET-MAC"] = Setting(settings, "mac", "00-1D-56-00-00-" + Address.GetAddressBytes()[3].ToString("X2"));
            values["NET-GATE"] = Setting(settings, "gateway", "127.0.0.1");
            values["NET-MASK"] = Setting(settings, "mask", "255.0.0.0");
            values["NET-DHCP"] = Setting(settings, "dhcp", "0");
            for (int n = 1; n <= 2; n++)
            {
                values["UART " + n] = n + "," + string.Join(",", Uart(settings, n));
                values["ETH-PORT TCP," + n] = "TCP," + n + "," + Setting(settings, "port" + n, (5000 + n - 1).ToString());
            }
        }

        protected override IEnumerable<byte[]> Answer(byte[] request, IPEndPoint from, bool fromClient, ref IPAddress moveTo)
        {
            List<string> lines = new List<string>();
            if (request.Length == 0 || request[0] != '#')
                return lines.Select(l => new byte[0]);
            if (fromClient && !TakeClient(from))
                lines.Add("ERR 017," + Address + ",FC-10-ETH");
            else
            {
                string text = Encoding.ASCII.GetString(request).TrimStart('#').TrimEnd('\r', '\n');
                foreach (string part in text.Split('|').Where(p => p.Length > 0 || text.Length == 0))
                    lines.Add(Command(part.Trim(), ref moveTo));
            }
            return lines.Select(l => Encoding.ASCII.GetBytes("~01@" + l + "\r\n"));
        }

        // A client keeps its slot while it sends within the time-out; beyond the limit new clients are refused.
        private bool TakeClient(IPEndPoint from)
        {
            foreach (IPEndPoint idle in clients.Where(c => (DateTime.Now - c.Value).TotalSeconds > clientTimeout).Select(c => c.Key).ToList())
                clients.Remove(idle);
            if (maxClients > 0 && !clients.ContainsKey(from) && clients.Count >= maxClients)
            {
                Console.WriteLine(this + " refuses client " + from);
                return false;
            }
            clients[from] = DateTime.Now;
            return true;
        }

        private string Command(string part, ref IPAddress moveTo)
        {
            if (part == "")
                return " OK";
            int space = part.IndexOf(' ');
            string name = space < 0 ? part : part.Substring(0, space);
            string parameters = space < 0 ? "" : part.Substring(space + 1).Trim();
            string key = name.TrimEnd('?');
            string[] p = parameters.Split(',');
            if (key == "UART" || key == "ETH-PORT")
                key += " " + (key == "UART" ? p[0] : "TCP," + (p.Length > 1 ? p[1] : ""));
            if (!values.ContainsKey(key))
                return "ERR 002";
            if (!name.EndsWith("?"))
            {
                if (key == "MODEL" || key == "VERSION" || key == "NET-MAC")
                    return "ERR 002";
                values[key] = parameters;
                if (key == "NET-IP")
                    moveTo = IPAddress.Parse(parameters);
            }
            return key.Split(' ')[0] + " " + values[key];
        }

        public override string ToString()
        {
            return "v2 " + Address;
        }
    }
}
