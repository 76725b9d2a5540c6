/*
 * Translates between the byte codes of a board's settings and readable values: MAC text, baud
 * rates, serial framing names, port numbers and firmware versions. Each byteTo method has a
 * data…ToByte counterpart that reverses it for the listed values. Unrecognised input is not
 * rejected: decoders return -1 or null, encoders return 0, and the array and text parsers throw on
 * short or badly formed input.
 */
using System;

namespace FC10Eth_Control_Application.Controller
{
    public class FC10EthCommOldDataConverter
    {
        /// <summary>
        /// Needs at least six bytes and writes each one as two uppercase hex digits, so
        /// {0x00,0x1A,0x2B,0x3C,0x4D,0x5E} gives "00:1A:2B:3C:4D:5E". Any extra bytes are ignored.
        /// </summary>
        public String byteToMACAddrConverter(byte[] bytes) {
            return String.Format("{0}:{1}:{2}:{3}:{4}:{5}", bytes[0].ToString("X2"),
                bytes[1].ToString("X2"), bytes[2].ToString("X2"), bytes[3].ToString("X2"),
                bytes[4].ToString("X2"), bytes[5].ToString("X2"));
        }

        /// <summary>
        /// Maps the eight known speed codes to baud rates; any other code gives -1.
        /// </summary>
        public int byteToPortSpeedConverter(byte data) {
            if (data == 0xff) {
                return 115200;
            } else if (data == 0xfe) {
                return 57600;
            } else if (data == 0xfd) {
                return 38400;
            } else if (data == 0xfa) {
                return 19200;
            } else if (data == 0xf4) {
                return 9600;
            } else if (data == 0xe8) {
                return 4800;
            } else if (data == 0xd0) {
                return 2400;
            } else if (data == 0xa0) {
                return 1200;
            }


            return -1;
        }

        public int byteToDatabitsConverter(byte data)
        {
            if (data == 0x7)
            {
                return 7;
            }
            else if (data == 0x8)
            {
                return 8;
            }

            return -1;
        }

        /// <summary>
        /// Unknown codes return null rather than a name, as byteToFlowConverter also does.
        /// </summary>
        public String byteToParityConverter(byte data)
        {
            if (data == 0x0)
            {
                return "None";
            }
            else if (data == 0x1)
            {
                return "Odd";
            }
            else if (data == 0x2)
            {
                return "Even";
            }
            else if (data == 0x3)
            {
                return "Mark";
            }
            else if (data == 0x4)
            {
                return "Space";
            }

            return null;
        }

        public int byteToStopbitConverter(byte data)
        {
            if (data == 0x1)
            {
                return 1;
            }
            else if (data == 0x2)
            {
                return 2;
            }

            return -1;
        }

        public String byteToFlowConverter(byte data)
        {
            if (data == 0x0)
            {
                return "None";
            }
            else if (data == 0x1)
            {
                return "Xon/Xoff";
            }
            else if (data == 0x2)
            {
                return "CTS/RTS";
            }

            return null;
        }

        /// <summary>
        /// Reads the first two bytes high byte first, so {0x1F,0x90} gives 31*256+144 = 8080.
        /// </summary>
        public int byteToPortNumberConverter(byte[] data) {
            return data[0] * 256 + data[1];
        }

        public String byteToFirmwareVersionConverter(byte[] data)
        {
            // Each byte is written in decimal, so {2,14} gives "2.14".
            return data[0] + "." + data[1];
        }

        /// <summary>
        /// Parses each colon-separated part as hex into a six-byte buffer. Fewer than six parts
        /// leave the remaining bytes at 0, more than six throw IndexOutOfRangeException, and a part
        /// that is not hex throws FormatException.
        /// </summary>
        public byte[] dataMACAddrToByteConverter(String macAddr)
        {
            byte[] buffer = new byte[6];

            String[] temp = macAddr.Split(':');

            for (int i = 0; i < temp.Length; ++i)
            {
                buffer[i] = byte.Parse(temp[i], System.Globalization.NumberStyles.HexNumber);
            }

            return buffer;
        }

        /// <summary>
        /// An unsupported speed returns 0, which byteToPortSpeedConverter in turn maps to -1.
        /// </summary>
        public byte dataPortSpeedToByteConverter(int speed) {
            if (speed == 115200) {
                return 0xff;
            } else if (speed == 57600) {
                return 0xfe;
            } else if (speed == 38400) {
                return 0xfd;
            } else if (speed == 19200) {
                return 0xfa;
            } else if (speed == 9600) {
                return 0xf4;
            } else if (speed == 4800) {
                return 0xe8;
            } else if (speed == 2400) {
                return 0xd0;
            } else if (speed == 1200) {
                return 0xa0;
            }

            return 0;
        }

        public byte dataDatabitsToByteConverter(int databits)
        {
            if (databits == 7)
            {
                return 0x7;
            }
            else if (databits == 8)
            {
                return 0x8;
            }

            return 0;
        }

        /// <summary>
        /// Matching is case-sensitive. Unknown or null text returns 0, the same byte as "None";
        /// dataFlowToByteConverter behaves the same way.
        /// </summary>
        public byte dataParityToByteConverter(String parity)
        {
            if (parity == "None")
            {
                return 0x0;
            }
            else if (parity == "Odd")
            {
                return 0x1;
            }
            else if (parity == "Even")
            {
                return 0x2;
            }
            else if (parity == "Mark")
            {
                return 0x3;
            }
            else if (parity == "Space")
            {
                return 0x4;
            }
            return 0;
        }

        /// <summary>
        /// Values 1 and 2 pass through unchanged; anything else gives 0, which
        /// byteToStopbitConverter turns into -1.
        /// </summary>
        public byte dataStopbitToByteConverter(int data)
        {
            if (data == 0x1)
            {
                return 0x1;
            }
            else if (data == 0x2)
            {
                return 0x2;
            }

            return 0;
        }

        public byte dataFlowToByteConverter(String flow)
        {
            if (flow == "None")
            {
                return 0x0;
            }
            else if (flow == "Xon/Xoff")
            {
                return 0x1;
            }
            else if (flow == "CTS/RTS")
            {
                return 0x2;
            }

            return 0;
        }

        /// <summary>
        /// High byte first, keeping only the low 16 bits, so 8080 gives {0x1F,0x90}, the reverse of
        /// byteToPortNumberConverter.
        /// </summary>
        public byte[] dataPortNumberToByteConverter(int port) {
            return new byte[] { (byte)(port >> 8), (byte)(port & 0xFF), };
        }

        /// <summary>
        /// Parses the first two dot-separated parts as decimal bytes, so "2.14" gives {2,14}. Text
        /// with no dot throws IndexOutOfRangeException, and a part above 255 throws
        /// OverflowException.
        /// </summary>
        public byte[] dataFirmwareVersionToByteConverter(String firmwareVer)
        {
            return new byte[] { byte.Parse(firmwareVer.Split('.')[0]), byte.Parse(firmwareVer.Split('.')[1]) };

        }
    }
}
