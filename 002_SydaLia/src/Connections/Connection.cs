/*
 * Defines the transport-independent base for device links. Subclasses supply connecting, raw
 * sends, waits and reads. This class turns protocol command names into wire strings through the
 * protocol field and sends them, optionally waiting for a reply and parsing it. Two nested timer
 * helpers run on thread-pool threads: one periodically sends a validation command while the link
 * is up, and the other cycles through a queue of commands. The protocol field must be assigned
 * before any command helper or protocol-based timer send uses it. Three events report connection
 * success, connection errors and file-packet progress to subscribers.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

using SydaLia.Protocols;
using SydaLia.Parameters;
using SydaLia.XmlDevice;

namespace SydaLia.Connections
{
    public abstract class Connection
    {
        /// <summary>
        /// Supplies the command text and reply parsing for every Send*Command helper and for the
        /// timer helpers' protocol sends, so it must be set by the owner before those run.
        /// </summary>
        public Protocol protocol;
        public byte[] _buffer_data;
        public bool isReadingBytes = false;
        
        private CommandComposer P3K1Command;

        public _CycleSender CycleSender;
        public _ConnectionValidator ConnectionValidator;

        public abstract void addConnectionParams(ConnectionParams param);

        public abstract ConnectionParams getConnectionParams();

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract bool isConnected();

        public abstract void cleanBuffer();

        public abstract string SendWaitResponse(byte[] data);

        public abstract string SendWaitResponse(string data);

        public abstract string SendWaitResponse(string data, string responseString);

        public abstract string SendWaitResponse(string data, long waitForResponseSeconds);

        public abstract string SendWaitResponse(byte[] data, string responseString, long waitForResponseSeconds);
        
        public abstract string SendWaitResponse(string data, string responseString, long waitForResponseSeconds);
    
        public abstract string SendFileWaitResponse(byte[] data);

        public abstract string SendEDIDFileWaitResponse(byte[] data);

        public abstract byte[] SendWaitResponseBuffer(string data);

        public abstract byte[] SendWaitResponseBuffer(byte[] data, int waitforseconds = 10);

        public abstract byte[] SendWaitResponseBuffer(byte[] data, string checkContain, int waitforseconds = 10);

        public abstract void Send(string data);

        public abstract void Send(byte[] data);

        public abstract string Read();

        public abstract byte[] ReadBytes(int len);

        public abstract byte[] ReadBytesASCII(int len);

        public abstract void ReceiveData();

        public abstract void ParseData(string data);

        public abstract void ParseData(ref byte[] data);

        public bool IsCheckOnlyDataReceivedWithId { get; set; }

        public abstract bool ping();

        public abstract bool isSecure();

        public bool activeListening = true;

        /// <summary>
        /// Windows-1252 maps each character to a single byte, so subclasses converting between
        /// strings and bytes with it get one byte per character.
        /// </summary>
        protected Encoding DataEncoding = Encoding.GetEncoding("Windows-1252");

        /// <summary>
        /// Builds "TYPE on endpoint" from the current params. UDP and TCP append ipAddress:port.
        /// Any other connection type is treated as serial and shows only its port, so its params
        /// must be a ConnectionParamSerial or the cast throws InvalidCastException.
        /// </summary>
        public override string ToString()
        {
            String ret = string.Empty;

            // get connection type
            ret += Enum.GetName(typeof(CONNECTION_TYPE), getConnectionParams().connection_type);
            ret += " on ";

            // get connection description
            if (getConnectionParams().connection_type == CONNECTION_TYPE.UDP)
            {
                ConnectionParamsUDP udpConnectionParams = (ConnectionParamsUDP)getConnectionParams();
                ret += udpConnectionParams.ipAddress.ToString() + ":" + udpConnectionParams.port.ToString();
            }
            else if (getConnectionParams().connection_type == CONNECTION_TYPE.TCP)
            {
                ConnectionParamsTCP tcpConnectionParams = (ConnectionParamsTCP)getConnectionParams();
                ret += tcpConnectionParams.ipAddress.ToString() + ":" + tcpConnectionParams.port.ToString();
            }
            else
            {
                ConnectionParamSerial serialConnectionParams = (ConnectionParamSerial)getConnectionParams();
                ret += serialConnectionParams.Port.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Field initializers have already run before this body. Both helpers receive this
        /// connection, and their timers start disabled, doing nothing until setEnable(true).
        /// </summary>
        public Connection()
        {
            CycleSender = new _CycleSender(this);
            ConnectionValidator = new _ConnectionValidator(this, "HANDSHAKE");
            if (protocol is Protocol3001)
            {
                this.P3K1Command = ((Protocol3001)protocol).CmdComposer;
            }
        }

        /// <summary>
        /// Casts protocol to Protocol3001, so this throws InvalidCastException for any other
        /// protocol. It sends whatever command the composer currently holds.
        /// </summary>
        public void SendP3K1Command()
        {
            this.Send(((Protocol3001)this.protocol).CmdComposer.getCommand());
        }

        /// <summary>
        /// Fire-and-forget: builds the command with the final flag true and sends it without
        /// waiting for a reply.
        /// </summary>
        public void SendCommand(string commandName, bool isGet)
        {
            this.Send(this.protocol.GetCommand(commandName, isGet, true));
        }

        public void SendCommand(string commandName, string[] parameterList, bool isGet)
        {
            this.Send(this.protocol.GetCommand(commandName, parameterList, isGet, true));
        }

        public void SendChainCommand(string[] commandName, bool isGet)
        {
            this.Send(this.protocol.GetChainCommand(commandName, isGet));
        }

        public void SendChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            this.Send(this.protocol.GetChainCommand(commandName, parameterList, isGet));
        }

        /// <summary>
        /// Same as the parameter overload, but forwards kid to GetCommand as its last argument.
        /// </summary>
        public void SendCommand(int kid, string commandName, string[] parameterList, bool isGet)
        {
            this.Send(this.protocol.GetCommand(commandName, parameterList, isGet, true, kid));
        }

        /// <summary>
        /// Waits for the reply text that protocol.GetCommandResponse gives for this command. It
        /// then hands the raw reply to parseResponse together with the same command built with the
        /// flag false.
        /// </summary>
        public string SendCommandWaitResponse(string commandName, bool isGet)
        {
            string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, isGet, true), this.protocol.GetCommandResponse(commandName, isGet));
            return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));
        }

        /// <summary>
        /// When expectedResponse is false, the single-argument SendWaitResponse is used, so no
        /// reply text is awaited. When true, the awaited text comes from the XML parser's
        /// GetCommand rather than from protocol.GetCommandResponse as in the overload above.
        /// </summary>
        public string SendCommandWaitResponse(string commandName, bool isGet, bool expectedResponse)
        {
            if (!expectedResponse)
            {
                string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, isGet, true));
                return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));
            }
            else
            {
                string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, isGet, true), this.protocol.GetXmlParser().GetCommand(commandName, isGet, false));
                return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));
            }            
        }

        /// <summary>
        /// Same choice as above. parameterList is used only to build the outgoing command, while
        /// the text passed to parseResponse is built without it.
        /// </summary>
        public string SendCommandWaitResponse(string commandName, string[] parameterList, bool isGet, bool expectedResponse = false)
        {
            if (!expectedResponse)
            {
                string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, parameterList, isGet, true));
                return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));
            }
            else
            {
                string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, parameterList, isGet, true), this.protocol.GetXmlParser().GetCommand(commandName, isGet, false));
                return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));
            }
        }

        public string SendCommandWaitResponse(int kid, string commandName, string[] parameterList, bool isGet)
        {
            string rc = this.SendWaitResponse(this.protocol.GetCommand(commandName, parameterList, isGet, true, kid), this.protocol.GetCommandResponse(commandName, isGet));
            return this.protocol.parseResponse(rc, this.protocol.GetCommand(commandName, isGet, false));          
        }

        /// <summary>
        /// Returns the raw reply bytes from the string overload of SendWaitResponseBuffer, with no
        /// parsing.
        /// </summary>
        public byte[] SendCommandWaitResponseBuffer(string commandName, bool isGet)
        {
            return this.SendWaitResponseBuffer(this.protocol.GetCommand(commandName, isGet, true));
        }

        public byte[] SendCommandWaitResponseBuffer(string commandName, string[] parameterList, bool isGet)
        {
            return this.SendWaitResponseBuffer(this.protocol.GetCommand(commandName, parameterList, isGet, true));
        }

        /// <summary>
        /// details is passed by ref so a null list can be replaced and the caller sees the new
        /// list. Existing entries are kept, and one entry per command id in the group is appended
        /// in the order FindCommandsByGroupId returns them. Each entry costs one blocking get round
        /// trip, so ten ids mean ten sequential waits.
        /// </summary>
        public void retrieveDeviceDetailsByGroupID(ref List<DeviceDetail> details, string groupId)
        {
            if (details == null)
            {
                details = new List<DeviceDetail>();
            }

            List<string> listOfIds = this.protocol.GetXmlParser().FindCommandsByGroupId(groupId);

            foreach (string id in listOfIds)
            {
                DeviceDetail detail = new DeviceDetail(id);
                this.retrieveDeviceDetail(ref detail);
                details.Add(detail);
            }
        }

        /// <summary>
        /// Fills the detail's metadata from the XML command with the matching id, then sets Value
        /// to the parsed reply of a get request for that id.
        /// </summary>
        public void retrieveDeviceDetail(ref DeviceDetail detail)
        {
            ProtocolXmlFile.Command command = this.protocol.GetXmlParser().GetCommandByID(detail.Id);
            detail.DeviceDetailFromXmlCommand(command);
            detail.Value = this.SendCommandWaitResponse(detail.Id, true);
        }

        /// <summary>
        /// Builds the set command from the detail's id and current Value and waits with no expected
        /// reply text. The reply is parsed against detail.SetResponse rather than against a
        /// composed command.
        /// </summary>
        public string setDeviceDetail(DeviceDetail detail)
        {
            string command = this.protocol.GetSetCommand(detail.Id, detail.Value);
            string rc = this.SendWaitResponse(command);
            return this.protocol.parseResponse(rc, detail.SetResponse);
        }

        public delegate void ConnectedHandler();
        public event ConnectedHandler Connected;
        /// <summary>
        /// Raises Connected only when a handler is attached; with none it does nothing.
        /// callErrorConnected follows the same pattern for ConnectionError.
        /// </summary>
        public void callConnected()
        {
            if (Connected != null)
            {
                Connected();
            }

        }

        public delegate void ConnectionErrorHandler();
        public event ConnectionErrorHandler ConnectionError;
        public void callErrorConnected()
        {
            if (ConnectionError != null)
            {
                ConnectionError();
            }

        }
        /// <summary>
        /// Keep-alive sender. Once enabled, its timer fires every Interval milliseconds (1000 by
        /// default). On each tick, if the connection reports isConnected, it sends
        /// validationCommand without waiting for a reply.
        /// </summary>
        public class _ConnectionValidator
        {
            private Connection myConnect;
            private System.Timers.Timer timer;
            private string validationCommand;
            /// <summary>
            /// False by default, so validationCommand is treated as a protocol command name and
            /// sent as a get. When true, the text is sent verbatim.
            /// </summary>
            private bool _SendAsString;

            public bool SendAsString
            {
                set { _SendAsString = value; }
            }

            public _ConnectionValidator(Connection conn, string validationCommand)
            {
                this.myConnect = conn;

                this.timer = new System.Timers.Timer();
                this.timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                this.timer.Interval = 1000;
                this.validationCommand = validationCommand;
            }
            public void setValidationCommand(string validationCommand)
            {
                this.validationCommand = validationCommand;
            }

            public void setEnable(Boolean isEnabled)
            {
                this.timer.Enabled = isEnabled;
            }

            /// <summary>
            /// Interval is in milliseconds, and System.Timers.Timer rejects values of zero or less
            /// with ArgumentException.
            /// </summary>
            public void setSendInterval(int interval)
            {
                this.timer.Interval = interval;
            }

            private void OnTimedEvent(Object source, ElapsedEventArgs e)
            {
                // Ticks are skipped silently while the link is down or no command is set. Passing
                // null to setValidationCommand therefore pauses validation without stopping the
                // timer.
                if (this.validationCommand != null && this.myConnect != null && this.myConnect.isConnected())
                {
                    if (!_SendAsString)
                    {
                        myConnect.SendCommand(this.validationCommand, true);
                    }
                    else
                    {
                        myConnect.Send(this.validationCommand);
                    }
                }
            }

        }

        /// <summary>
        /// Round-robin sender: each tick takes the head of the queue, puts it back at the tail
        /// unless singleCycle is set, and sends it. For a queue A, B, C at 500 ms, A goes out at
        /// 0.5 s, B at 1 s, C at 1.5 s, then A again at 2 s. With singleCycle set, each goes once,
        /// and the fourth tick finds the queue empty and stops the timer.
        /// </summary>
        public class _CycleSender
        {
            private Connection myConnect;
            private System.Timers.Timer timer;
            /// <summary>
            /// False by default, so commands are recycled. The value is read on every tick, so
            /// changing it affects the next dequeue.
            /// </summary>
            private bool singleCycle;

            public _CycleSender(Connection conn)
            {
                this.myConnect = conn;

                this.timer = new System.Timers.Timer();
                this.timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                this.timer.Interval = 500;
            }

            private Queue<Command> cmdCycleQ = new Queue<Command>();
            private readonly object cmdCycleQLock = new object(); // the timer's event runs on a pool thread

            public void setEnable(Boolean isEnabled)
            {
                this.timer.Enabled = isEnabled;
            }

            /// <summary>
            /// Milliseconds between ticks, 500 by default; the same positive-value rule as the
            /// validator's interval applies.
            /// </summary>
            public void setSendInterval(int interval)
            {
                this.timer.Interval = interval;
            }

            public void setSingleCycle(bool issingle)
            {
                this.singleCycle = issingle;
            }

            /// <summary>
            /// A null parameter list is stored as null and later passed unchanged to SendCommand.
            /// </summary>
            public void addCommandToSendQueue(string command, bool isGet)
            {
                this.addCommandToSendQueue(command, null, isGet);
            }

            public void addCommandToSendQueue(string command, string[] parameterList, bool isGet)
            {
                Command newCmd = new Command(command, parameterList, isGet);
                lock (cmdCycleQLock)
                {
                    cmdCycleQ.Enqueue(newCmd);
                }
            }

            /// <summary>
            /// Drops every queued entry whose name matches, whatever its parameters, and keeps the
            /// rest in their original order. An empty queue returns at once. The timer is turned
            /// off around the swap and then restored to its previous state, so a stopped timer
            /// stays stopped.
            /// </summary>
            public void removeCommandFromSendQueue(string command)
            {
                lock (cmdCycleQLock)
                {
                    if (this.cmdCycleQ.Count == 0)
                    {
                        return;
                    }
                    bool timerCurrentState = this.timer.Enabled;
                    Queue<Command> newCmdCycleQ = new Queue<Command>();
                    int len = this.cmdCycleQ.Count;
                    for (int i = 0 ; i < len ; i++ )
                    {
                        if (this.cmdCycleQ.ElementAt(i).NAME != command)
                        {
                            newCmdCycleQ.Enqueue(this.cmdCycleQ.ElementAt(i));
                        }
                    }
                    this.setEnable(false);
                    this.cmdCycleQ = newCmdCycleQ;
                    this.setEnable(timerCurrentState);
                }
            }

            public void clearSendQueue()
            {
                lock (cmdCycleQLock)
                {
                    cmdCycleQ.Clear();
                }
            }

            /// <summary>
            /// Ticks can overlap on pool threads, so the dequeue and re-enqueue happen under the
            /// lock while the send runs after it; queue edits can proceed during a slow send. An
            /// empty queue disables the timer, so after commands are added to a drained queue,
            /// setEnable(true) must be called again.
            /// </summary>
            private void OnTimedEvent(Object source, ElapsedEventArgs e)
            {
                Command cmd;
                lock (cmdCycleQLock)
                {
                    if(cmdCycleQ.Count == 0)
                    {
                        this.timer.Enabled = false;
                        return;
                    }
                    cmd = cmdCycleQ.Dequeue();
                    if (!this.singleCycle)
                    {
                        cmdCycleQ.Enqueue(cmd);
                    }
                }
                if (cmd != null)
                {
                    myConnect.SendCommand(cmd.NAME, cmd.ParameterList, cmd.IsGet);
                }

            }
            private class Command
            {
                public String name;
                private String[] parameterList;
                public bool isGet;
                
                /// <summary>
                /// The parameter array is copied, so later changes to the caller's array do not
                /// alter the queued command. A null list stays null.
                /// </summary>
                public Command(String name, String[] paramList, bool isGet)
                {
                    this.name = name;
                    this.isGet = isGet;
                    if (paramList != null)
                    {
                        this.parameterList = new string[paramList.Length];
                        paramList.CopyTo(this.parameterList, 0);
                    }
                }

                public String NAME
                {
                    get { return name; }
                    set { name = value; }
                }

                public bool IsGet 
                {
                    get { return isGet; }
                    set { isGet = value; }
                }
                public String[] ParameterList
                {
                    get{ return parameterList; }
                    set { parameterList = value; }
                }
            }
        }

        public delegate void FilePacketWasSendHandler(int currentPacket, int totalPackets, string error);
        public event FilePacketWasSendHandler FilePacketWasSend;
        /// <summary>
        /// Passes the packet counters and error string to subscribers unchanged; nothing happens
        /// when none are attached.
        /// </summary>
        public void callFilePacketWasSend(int currentPacket, int totalPackets, string error)
        {
            if (FilePacketWasSend != null)
            {
                FilePacketWasSend(currentPacket, totalPackets, error);
            }
        }
        public bool cancelFileSend;
    }

}
