/*
 * Lists serial ports through WMI and implements two device protocols on top of the Protocol base
 * class. SerialDevice reads every Plug and Play entity and returns the "COMn" names found in their
 * display names, optionally filtered by manufacturer. Protocol2000 sets the base to byte reads
 * with byteLenght 4, wraps command text from the base class's xmlParser, and reports received
 * bytes through dataReceived with a Kid taken from the fourth byte. Protocol3001 reads lines and
 * loads its command definitions from test.xml in its constructor. It passes each line to a
 * CommandParser and raises its event for every recognized command, flagging handshakes.
 */
using System.Windows.Forms;
using System.Management;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using SydaLia.XmlDevice;


namespace SydaLia
{
    //<DeviceInfo>
    namespace Devices
    {
        /// <summary>
        /// Holds five WMI properties of one device as strings; each stays empty when WMI reports
        /// null, so the string calls below never get a null.
        /// </summary>
        public class SerialDevice
        {
            private string Name = string.Empty;
            private string DeviceID = string.Empty;
            private string Manufacturer = string.Empty;
            private string Status = string.Empty;
            private string Service = string.Empty;
            public static List<SerialDevice> GetSerialDevices()
            {
                // Queries every Win32_PnPEntity, not only serial ports; the port methods below
                // filter on the Name text.
                string query = "Select * From Win32_PnPEntity";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                List<SerialDevice> devList = new List<SerialDevice>();
                foreach (ManagementObject obj in searcher.Get())
                {
                    SerialDevice serialDevice = new SerialDevice();
                    if (obj.GetPropertyValue("Name") != null)
                        serialDevice.Name = (obj.GetPropertyValue("Name")).ToString();
                    if (obj.GetPropertyValue("DeviceID") != null)
                        serialDevice.DeviceID = obj.GetPropertyValue("DeviceID").ToString();
                    if (obj.GetPropertyValue("Manufacturer") != null)
                        serialDevice.Manufacturer = obj.GetPropertyValue("Manufacturer").ToString();
                    if (obj.GetPropertyValue("Service") != null)
                        serialDevice.Service = obj.GetPropertyValue("Service").ToString();
                    if (obj.GetPropertyValue("Status") != null)
                        serialDevice.Status = obj.GetPropertyValue("Status").ToString();

                    devList.Add(serialDevice);
                }
                return devList;
            }
            /// <summary>
            /// Keeps devices whose Manufacturer contains a fixed vendor string, compared in upper
            /// case, and cuts the port out of the name. For "USB Serial Port (COM3)", i is 16 and
            /// Substring(17, 4) gives "COM3". The cut assumes the name ends with ')', and results
            /// come back in upper case.
            /// </summary>
            public static List<string> GetTelvilorSerialDevices()
            {
                List<string> portList = new List<string>();
                List<SerialDevice> devList = GetSerialDevices();
                foreach (SerialDevice dev in devList)
                {
                    if (dev.Manufacturer.ToUpper().Contains("TELVILOR ELECTRONICS"))
                    {
                        int i = dev.Name.ToUpper().IndexOf("(COM");
                        if (i >= 0 && i < dev.Name.Length)
                        {
                            portList.Add(dev.Name.ToUpper().Substring(i + 1, dev.Name.Length - i - 2));
                        }
                    }
                }
                return portList;
            }
            /// <summary>
            /// Uses the same port extraction without the manufacturer filter, so any device whose
            /// name contains "(COM" is listed.
            /// </summary>
            public static List<string> GetGeneralSerialDevices()
            {
                List<string> portList = new List<string>();
                List<SerialDevice> devList = GetSerialDevices();
                foreach (SerialDevice dev in devList)
                {
                    int i = dev.Name.ToUpper().IndexOf("(COM");
                    if (i >= 0 && i < dev.Name.Length)
                    {
                        portList.Add(dev.Name.ToUpper().Substring(i + 1, dev.Name.Length - i - 2));
                    }
                }
                return portList;
            }

        }
    }
    //</DeviceInfo>

    //<Protocols>
    namespace Protocols
    {
        /// <summary>
        /// XmlSerializer model of a protocol: a name plus a list of commands. Each command has
        /// separate Get and Set parameter sets, and their wait flag, request and response are
        /// stored as XML attributes.
        /// </summary>
        public class ProtocolXmlFile
        {
            public string ProtocolName = string.Empty;
            public List<Command> Commands = new List<Command>();

            public class Command
            {
                public string Id = string.Empty;
                public string GroupId = string.Empty;
                public string AnswerType = string.Empty;
                public string Name = string.Empty;
                public CommandParameters Get = new CommandParameters();
                public CommandParameters Set = new CommandParameters();
                public class CommandParameters
                {
                    [System.Xml.Serialization.XmlAttribute]
                    public bool WaitForRes = false;
                    [System.Xml.Serialization.XmlAttribute]
                    public string Request = string.Empty;
                    [System.Xml.Serialization.XmlAttribute]
                    public string Response = string.Empty;
                }
            }
        }

        //<2000>
        public class Protocol2000 : Protocol
        {
            //handler
            public delegate void dataReceivedHandler(string[] data, string type, int kid);
            //handler event
            public event dataReceivedHandler dataReceived;
            private string _IDforRecieveDataHandler = "";
            //constructor
            public Protocol2000()
            {
                // Sets the base read mode and byte length before calling initProtocol with the
                // P2000 protocol name.
                this.data_type = Protocol.DATA_TYPE.READ_BYTES;
                byteLenght = 4;

                initProtocol(ProtocolName.P2000);
            }

            //overrides
            public override string GetCommand(string commandName, bool isGet, bool isRequest)
            {
                // Wraps the text xmlParser returns for this command in a leading '#' and a
                // trailing '\r'.
                string ret = "#";
                ret += xmlParser.GetCommand(commandName, isGet, isRequest);
                ret += "\r";
                return ret;
            }
            public override string GetSetCommand(string commandName, string newvalue)
            {
                string ret = "#";
                // Always asks xmlParser for the request form of the set variant, then appends one
                // space and the new value, giving "#" + text + " " + newvalue + "\r".
                ret += xmlParser.GetCommand(commandName, false, true) + " " + newvalue;
                ret += "\r";
                return ret;
            }
            public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
            {
                return string.Empty;
            }
            public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
            {
                return string.Empty;
            }
            public override string GetChainCommand(string[] commandName, bool isGet)
            {
                return string.Empty;
            }
            public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
            {
                return string.Empty;
            }
            public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
            {
                return string.Empty;
            }
            /// <summary>
            /// Asks xmlParser for the response form by passing isRequest as false; both branches
            /// make the same call.
            /// </summary>
            public override string GetCommandResponse(string commandName, bool isGet)
            {
                if (isGet)
                {
                    string ret = xmlParser.GetCommand(commandName, isGet, false);
                    return ret;
                }
                else
                {
                    return xmlParser.GetCommand(commandName, isGet, false);
                }
            }
            /// <summary>
            /// Accepts only replies whose text before the first space equals expectedResponse, and
            /// returns the rest including that space: "VOL 5" with "VOL" gives " 5". No space, or a
            /// space at index 0, returns an empty string.
            /// </summary>
            public override string parseResponse(string response, string expectedResponse)
            {
                int index;
                index = response.IndexOf(" ");
                if (index < 1)
                {
                    return string.Empty;
                }
                if (response.Substring(0, index).Equals(expectedResponse))
                {
                    return response.Substring(index);
                }
                else
                {
                    return string.Empty;
                }

            }

            public override void parseData(string data)
            {
            }

            public override void parseData(ref byte[] data)
            {
                int kid = 0;
                string type = "UNKNOWN";

                // The Kid is the fourth byte minus 128, so 0x81 gives 1; data must hold at least
                // four bytes. The event always carries the fixed payload "P2k" and the type
                // "UNKNOWN".
                kid = (int)data[3] - 128;

                if (dataReceived != null)
                    dataReceived(new string[] { "P2k" }, type, kid);
            }

            /// <summary>
            /// Handshake and security both send "#\r" encoded as UTF-8.
            /// </summary>
            public override byte[] handshake()
            {
                string message = "#" + "\r";
                UTF8Encoding encoding = new System.Text.UTF8Encoding();
                return encoding.GetBytes(message);
            }
            public override byte[] security()
            {
                string message = "#" + "\r";
                UTF8Encoding encoding = new System.Text.UTF8Encoding();
                return encoding.GetBytes(message);
            }

            public override string IDforRecieveDataHandler
            {
                get { return _IDforRecieveDataHandler; }
                set { _IDforRecieveDataHandler = value; }
            }
        }
        //</2000>


        //<3001>
        public class Protocol3001 : Protocol
        {
            //xml
            public XmlDeviceInfoFile XmlFile;
            public CommandParser CmdParser;
            public CommandComposer CmdComposer;

            //handler
            public delegate void dataReceivedHandler(XmlDeviceInfoFile.P3001.Command cmd);
            //handler event
            public event dataReceivedHandler dataReceived;

            private string _IDforRecieveDataHandler = "";
            //constructor
            public Protocol3001()
            {
                // Reads whole lines, so byteLenght is set to 0.
                this.data_type = Protocol.DATA_TYPE.READ_LINE;
                byteLenght = 0;



                initProtocol();
            }

            /// <summary>
            /// Loads test.xml from the current directory, then builds the composer and parser from
            /// the loaded object, so they must be created after the load. LoadXml's status string
            /// is ignored: if loading fails, XmlFile stays the empty instance created here, and
            /// both helpers get a file with no commands.
            /// </summary>
            public void initProtocol()
            {
                XmlFile = new XmlDeviceInfoFile();
                XmlDeviceInfoFile.LoadXml("test.xml", ref XmlFile);
                CmdComposer = new CommandComposer(XmlFile);
                CmdParser = new CommandParser(XmlFile);
            }

            //overrides
            public override string GetCommand(string commandName, bool isGet, bool isRequest)
            {
                // Handles only HANDSHAKE here, producing "#\r"; any other name throws.
                if (commandName == "HANDSHAKE")
                    return "#" + "\r";

                throw new Exception("Not implemented!");
            }

            public override string GetSetCommand(string commandName, string newvalue)
            {
                throw new Exception("Not implemented!");
            }

            public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
            {
                throw new Exception("Not implemented!");
            }

            public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
            {
                throw new Exception("Not implemented!");
            }
            public override string GetCommandResponse(string commandName, bool isGet)
            {
                throw new Exception("Not implemented!");
            }

            public override string GetChainCommand(string[] commandName, bool isGet)
            {
                throw new Exception("Not implemented!");
            }

            public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
            {
                throw new Exception("Not implemented!");
            }

            public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
            {
                throw new Exception("Not implemented!");
            }


            public override string parseResponse(string response, string expectedResponse)
            {
                int index = Utils.checkEquals(response, expectedResponse, 0);
                int indexlen = index + expectedResponse.Length;
                if ((index > 0) && (indexlen < response.Length))
                {
                    int indexend = response.IndexOf("\r") - indexlen;
                    if (indexend < 0)
                    {
                        indexend = response.Length - indexlen;
                    }
                    return response.Substring(indexlen, indexend);
                }
                return string.Empty;
            }


            /// <summary>
            /// Lines the parser cannot recognize come back null and are dropped. For a HANDSHAKE
            /// command, handShakeReceived is set before the event fires, so handlers already see it
            /// as true.
            /// </summary>
            public override void parseData(string data)
            {
                XmlDeviceInfoFile.P3001.Command cmd;

                cmd = CmdParser.parseData(data);
                if ((cmd != null) && (cmd.SpecialCommandType == XmlDeviceInfoFile.P3001.Command.SpecialCommands.HANDSHAKE))
                    handShakeReceived = true;

                if ((cmd != null) && (dataReceived != null))
                    dataReceived(cmd);
            }

            public override void parseData(ref byte[] data)
            {
                throw new Exception("Not implemented!");
            }

            /// <summary>
            /// Handshake is "#\r" and security is "#SECUR?\r"; both texts are plain ASCII, so the
            /// ASCII and UTF-8 encoders give the same bytes.
            /// </summary>
            public override byte[] handshake()
            {
                string message = "#" + "\r";
                ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                return encoding.GetBytes(message);
            }

            public override byte[] security()
            {
                string message = "#SECUR?" + "\r";
                UTF8Encoding encoding = new System.Text.UTF8Encoding();
                return encoding.GetBytes(message);
            }

            /// <summary>
            /// Looks for a command with Type "SET" and this name and ID in the loaded file; the ID
            /// defaults to 0 and must match exactly.
            /// </summary>
            public bool checkIfSetCommandExist(string commandName, int commandId = 0)
            {
                if (XmlFile.getCommand(commandName, "SET", commandId) != null)
                    return true;
                else
                    return false;
            }


            public override string IDforRecieveDataHandler
            {
                get { return _IDforRecieveDataHandler; }
                set { _IDforRecieveDataHandler = value; }
            }
        }
        //</3001>

    }
    //</Protocols>


}
