/*
 * Serial-port connection settings: the base connection settings plus port name, baud rate, stop
 * bits, parity and data bits.
 */
using System.IO.Ports;

namespace SydaLia.Parameters
{
    public class ConnectionParamSerial : ConnectionParams
    {
        public string Port = "COM1";
        public int baud = 115200;
        public StopBits stopBits = StopBits.One;
        public Parity parity = Parity.None;
        public int dataSize = 8;
    }
}
