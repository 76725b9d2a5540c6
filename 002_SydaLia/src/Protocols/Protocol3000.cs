/*
 * Implements a text protocol that builds '#'-prefixed, '\r'-terminated command strings and parses
 * device replies that begin with '~'. Outgoing commands come from the base parser's command names,
 * optionally joined with comma-separated parameters, a "kid@" device prefix, or '|' separators for
 * chained commands. Incoming text enters parseData, which splits it into pieces and rebuilds
 * complete replies on stackMsg, a stack kept across calls. Each complete reply goes to
 * ParseOneCommand, which extracts the two-digit id, the keyword and the parameters. It updates the
 * handshake, security and login state and raises dataReceived and dataReceivedWithID.
 * GetSentPacketAcknowledgedId separately reads a hexadecimal id out of a raw " OK" reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using SydaLia.Parameters;
using System.Windows.Forms;

namespace SydaLia.Protocols
{
    public class Protocol3000 : Protocol
    {
        /// <summary>
        /// Payload for MsgReceived; Data is the raw text chunk passed to parseData, before any
        /// splitting or reassembly.
        /// </summary>
        public class MessageRecievedEventArgs : EventArgs
        {
            public string Data
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Subscribers get the trimmed parameter items, then the command name found for the reply
        /// keyword (or "HANDSHAKE"), then the two-digit device id taken from the reply.
        /// </summary>
        public delegate void dataReceivedHandler(string[] data, string type, int kid);

        public event dataReceivedHandler dataReceived;
        public event EventHandler<MessageRecievedEventArgs> MsgReceived;
        public event EventHandler<DataRecievedWithIDEventArgs> dataReceivedWithID;

        /// <summary>
        /// Incoming data is read line by line, with no fixed byte length; the updated flag selects
        /// which command set the base parser loads.
        /// </summary>
        public Protocol3000(bool updated = false)
            : base()
        {
            data_type = DATA_TYPE.READ_LINE;
            byteLenght = 0;
            if (updated)
                initProtocol(SydaLia.Protocols.ProtocolName.P3K);
            else
                initProtocol(SydaLia.Protocols.ProtocolName.P3000);
        }

        /// <summary>
        /// Holds replies that have started with '~' but have not yet ended with '\r'; only the top
        /// entry receives appended text, and it persists between parseData calls, so a reply split
        /// over two reads is rebuilt.
        /// </summary>
        private Stack<StringBuilder> stackMsg = new Stack<StringBuilder>();

        /// <summary>
        /// Only requests get the '#' prefix and '\r' terminator; otherwise the parser's text is
        /// returned bare.
        /// </summary>
        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            if (isRequest)
            {
                string msg = "#" + base.xmlParser.GetCommand(commandName, isGet, isRequest) + "\r";
                return msg;
            }
            else
            {
                return base.xmlParser.GetCommand(commandName, isGet, isRequest);
            }
        }

        /// <summary>
        /// Get Chain Command
        /// </summary>
        public override string GetChainCommand(string[] commandName, bool isGet)
        {
            // Example: names whose parser forms are "A" and "B" give "#A|B|\r", with a '|' after
            // every command, including the last.
            string msg = "#";
            for (int i = 0; i < commandName.Length; i++)
            {
                msg += base.xmlParser.GetCommand(commandName[i], isGet, true);
                msg += "|";
            }
            msg += "\r";
            return msg;
        }

        /// <summary>
        /// Get Chain Command
        /// For Get Command set paramaters as null
        /// </summary>
        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            string msg = "#";
            for (int i = 0; i < commandName.Length; i++)
            {
                string param = "";
                // A null or empty entry adds no parameter text, so get commands in a chain need no
                // parameters. For example ["1","2"] joins to "1,2" once the trailing comma is cut.
                if (parameterList[i] != null && parameterList[i].Length > 0)
                {
                    for (int j = 0; j < parameterList[i].Length; j++)
                        param += parameterList[i][j] + ",";
                    param = param.Substring(0, param.Length - 1);
                }
                msg += base.xmlParser.GetCommand(commandName[i], isGet, true);
                if (param != "")
                    msg += " " + param;
                msg += "|";
            }
            msg += "\r";
            return msg;
        }

        /// <summary>
        /// Get Chain Command, every command with its id
        /// For Get Command set paramaters as null
        /// </summary>
        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
        {
            string msg = "#";
            for (int i = 0; i < commandName.Length; i++)
            {
                string param = "";
                if (parameterList[i] != null && parameterList[i].Length > 0)
                {
                    for (int j = 0; j < parameterList[i].Length; j++)
                        param += parameterList[i][j] + ",";
                    param = param.Substring(0, param.Length - 1);
                }
                // Each command carries the same id, so two commands with kid 3 give "#3@A
                // 1,2|3@B|\r".
                msg += kid + "@" + base.xmlParser.GetCommand(commandName[i], isGet, true);
                if (param != "")
                    msg += " " + param;
                msg += "|";
            }
            msg += "\r";
            return msg;
        }

        public override string GetSetCommand(string commandName, string newvalue)
        {
            // The set form always sends a request with the single value after a space, e.g. "#A
            // 5\r".
            string msg = "#" + base.xmlParser.GetCommand(commandName, false, true) + " " + newvalue + "\r";
            return msg;
        }
        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
        {
            string msg = base.xmlParser.GetCommand(commandName, isGet, isRequest);
            // A null or empty list gives a bare command, "#A\r", and skips the Substring below,
            // which would fail on an empty string.
            if (parameterList == null || parameterList.Length == 0)
            {
                return "#" + msg + "\r";
            }

            string str = "";

            for (int i = 0; i < parameterList.Length; i++)
            {
                str += parameterList[i] + ",";
            }
            // Drops the trailing comma, so ["1","2"] becomes "#A 1,2\r".
            str = str.Substring(0, str.Length - 1);
            return "#" + msg + " " + str + "\r";
        }

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
        {
            string msg = base.xmlParser.GetCommand(commandName, isGet, isRequest);
            if (parameterList == null || parameterList.Length == 0)
            {
                // Same layout as the overload above, with the device id and '@' in front: kid 2
                // gives "#2@A 1,2\r" or "#2@A\r".
                return "#" + kid + "@" + msg + "\r";
            }

            string str = "";

            for (int i = 0; i < parameterList.Length; i++)
            {
                str += parameterList[i] + ",";
            }
            str = str.Substring(0, str.Length - 1);
            return "#" + kid + "@" + msg + " " + str + "\r";
        }
        /// <summary>
        /// Both branches ask the parser for the reply form (isRequest false) of the command.
        /// </summary>
        public override string GetCommandResponse(string commandName, bool isGet)
        {
            if (isGet)
            {
                string msg = base.xmlParser.GetCommand(commandName, isGet, false);
                return msg;
            }
            return base.xmlParser.GetCommand(commandName, isGet, false);
        }

        public override string parseResponse(string response, string expectedResponse)
        {
            // The result of checkEquals is used as the match start, and a negative value means no
            // match. Example: response "~01@VOL 5\r" with an 8-character expected text found at 0
            // gives start 8; '\r' sits at 9, so the value is "5". With no '\r', the value runs to
            // the end of the string. With no match, or nothing after the match, the result is
            // empty.
            int res = Utils.checkEquals(response, expectedResponse, 0);
            int resLenght = res + expectedResponse.Length;
            if (!((res >= 0) && (resLenght < response.Length)))
                return string.Empty;
            int val = response.IndexOf("\r") - resLenght;
            if (val < 0)
            {
                val = response.Length - resLenght;
            }
            return response.Substring(resLenght, val);
        }

        public override void parseData(string data)
        {
            // When MsgReceived has subscribers, the raw chunk is raised first. After that, parsing
            // continues only while no handshake has been received and the chunk matches the "~NN@
            // OK" pattern; otherwise MsgReceived is the only delivery.
            if (MsgReceived != null)
            {
                MsgReceived(this, new MessageRecievedEventArgs() { Data = data });
                if (handShakeReceived || Utils.checkEquals(data, "~[0-9][0-9]@ OK", 0) < 0)
                    return;
            }
            if (data == "")
                return;

            // Each piece is expected to keep its leading '~' or trailing '\r', because the loop
            // below uses those characters to start and finish a reply.
            string[] arr = StringExt.Split(data, '~', true, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in arr)
            {
                string[] items = StringExt.Split(item, '\r', false, StringSplitOptions.RemoveEmptyEntries);
                foreach (var subitem in items)
                {
                    if (subitem.Length == 0)
                        continue;
                    // A lone '\n', as left after a "\r\n" ending, carries no data and is skipped.
                    if (subitem.Length == 1)
                    {
                        if (subitem[0] == '\n')
                            continue;
                    }
                    // A piece starting with '~' opens a new reply on the stack.
                    if (subitem[0] == '~')
                    {
                        stackMsg.Push(new StringBuilder(subitem));
                    }
                    else
                    {
                        // Text that arrives while no reply is open is dropped.
                        if (stackMsg.Count == 0)
                            continue;
                        StringBuilder sb = stackMsg.Peek();
                        sb.Append(subitem);
                    }
                    // A trailing '\r' completes the top reply; it is popped, logged and parsed
                    // without the '\r'.
                    if (subitem[subitem.Length - 1] == '\r')
                    {
                        StringBuilder sb = stackMsg.Pop();
                        Utils.writeToLogFile("Received:" + sb.ToString());
                        ParseOneCommand(sb.ToString().Trim('\r'));
                    }
                }
            }
        }

        /// <summary>
        /// Any exception after the id check, including one thrown by a subscriber, is swallowed.
        /// </summary>
        private void ParseOneCommand(string data)
        {
            if (data == "")
                return;
            Console.WriteLine("P3K[" + data.TrimEnd('\r') + "]");
            Utils.writeToLogFile("Recived:" + data);
            try
            {
                int kid = 1;
                string[] items;
                string[] dataItems;
                try
                {
                    int start = data.IndexOf('~');
                    if (start < 0)
                        return;
                    // Requires the form "~NN@" at the first '~', e.g. "~05@VOL 1,20" gives kid 5.
                    // A string too short or with non-digits throws, which the catch reports and
                    // returns on; any other layout returns silently.
                    string id = data.Substring(start, 4);
                    if (id[0] == '~' && id[3] == '@')
                    {
                        id = id.Substring(1, 2);
                        kid = int.Parse(id);
                    }
                    else
                    {
                        return;
                    }
                }
                catch
                {
                    Console.WriteLine("NO P3K COMMAND");
                    return;
                }

                string type = "UNKNOWN";
                // Collapses double spaces and drops '\r' so the splits below see single-space
                // separators.
                data = data.Replace("  ", " ");
                data = data.Replace("\r", "");
                items = data.Split(' ');
                int pos = data.IndexOf(' ');
                string parametersPart = data;
                if (pos > 0)
                {
                    // Parameters are everything after the first space. For "~05@VOL 1,20" that is
                    // " 1,20", which gives ["1","20"] after trimming. Without a space, the whole
                    // reply becomes the single item.
                    parametersPart = data.Substring(pos);
                }
                dataItems = parametersPart.Split(',');
                for (int i = 0; i < dataItems.Length; i++)
                {
                    dataItems[i] = dataItems[i].Trim();
                }
                // An OK reply marks the handshake as done; parseData uses this flag to stop
                // parsing when MsgReceived has subscribers.
                if (Utils.checkEquals(data, "~[0-9][0-9]@ OK", 0) >= 0)
                {
                    try
                    {
                        int k = int.Parse(data.Substring(2, 1));
                    }
                    catch
                    {
                    }
                    type = "HANDSHAKE";
                    handShakeReceived = true;
                }
                else if (Utils.checkEquals(data, "~[0-9][0-9]@ERR [0-9]+", 0) >= 0)
                {
                    try
                    {
                        int k = int.Parse(data.Substring(2, 1));
                    }
                    catch
                    {
                    }
                    type = "ERROR";
                }
                else
                {
                    // Strips a trailing " OK" marker from the last parameter so subscribers see
                    // only the value.
                    try
                    {
                        string lastItem = dataItems[dataItems.Length - 1];
                        lastItem = lastItem.Replace(" OK\r\n", "");
                        lastItem = lastItem.Replace(" OK\r", "");
                        lastItem = lastItem.Replace(" OK", "");
                        dataItems[dataItems.Length - 1] = lastItem;
                    }
                    catch { }
                }
                string ktype = "";
                // The keyword is the first word after '@', e.g. "VOL" in "~05@VOL 1,20".
                int idpos = items[0].IndexOf("@");
                if (idpos >= 0)
                    ktype = items[0].Substring(idpos + 1);

                if (Utils.checkEquals(ktype, "SECUR", 0) >= 0)
                {
                    // The ON test comes first, so a reply containing both "ON" and "OFF" anywhere
                    // in the text sets ON.
                    if (data.ToUpper().Contains("ON"))
                        securityReceived = SECURITY.ON;
                    else if (data.ToUpper().Contains("OFF"))
                        securityReceived = SECURITY.OFF;
                    else
                        securityReceived = SECURITY.NONE;
                }

                if (Utils.checkEquals(ktype, "LOGIN", 0) >= 0)
                {
                    if (data.ToUpper().Contains("ADMIN"))
                        loginType = LOGIN.ADMIN;
                    else if (data.ToUpper().Contains("USER"))
                        loginType = LOGIN.USER;
                    else
                        loginType = LOGIN.NONE;
                }

                bool found = false;
                // Maps the reply keyword back to a command name, which is reported as the type for
                // replies that are neither a handshake nor an error.
                string strc = GetXmlParser().FindCommandByResponse(ktype, ref found);
                if (dataReceived != null)
                {
                    if (type == "HANDSHAKE")
                        dataReceived(dataItems, type, kid);
                    else
                        dataReceived(dataItems, strc, kid);
                }
                // Unlike dataReceived, this event also reports "ERROR" as the type and carries the
                // handler id and the full normalized reply.
                if (dataReceivedWithID != null)
                {
                    DataRecievedWithIDEventArgs args = new DataRecievedWithIDEventArgs();
                    args.data = dataItems;
                    if (type == "HANDSHAKE")
                        args.type = type;
                    else if (type == "ERROR")
                        args.type = type;
                    else
                        args.type = strc;
                    args.kid = kid;
                    args.id = _IDforRecieveDataHandler;
                    args.completeCommand = data;
                    dataReceivedWithID(this, args);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Payload of dataReceivedWithID: parameters, type, device id, the handler id set on this
        /// protocol, and the reply text after normalization.
        /// </summary>
        public class DataRecievedWithIDEventArgs : EventArgs
        {
            public string[] data
            {
                get;
                set;
            }
            public string type
            {
                get;
                set;
            }
            public int kid
            {
                get;
                set;
            }
            public string id
            {
                get;
                set;
            }

            public string completeCommand
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Returns immediately; text replies are handled by parseData(string).
        /// </summary>
        public override void parseData(ref byte[] data)
        {
            return;
        }

        /// <summary>
        /// Sends the parser's HANDSHAKE request as an ASCII request line.
        /// </summary>
        public override byte[] handshake()
        {
            string msg = base.xmlParser.GetCommand("HANDSHAKE", true, true);
            var encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes("#" + msg + "\r");
        }

        /// <summary>
        /// Fixed security query, sent without a lookup in the parser.
        /// </summary>
        public override byte[] security()
        {
            string msg = "#SECUR?\r";
            var enc = new UTF8Encoding();
            return enc.GetBytes(msg);
        }

        /// <summary>
        /// Copied into the id of every dataReceivedWithID event.
        /// </summary>
        string _IDforRecieveDataHandler = "";
        public override string IDforRecieveDataHandler
        {
            get
            {
                return _IDforRecieveDataHandler;
            }
            set
            {
                _IDforRecieveDataHandler = value;
            }
        }

        /// <summary>
        /// Example: bytes of "~01@1A OK\r\n" trim to "~01@1A OK". The last '~' segment is "01@1A
        /// OK", and the part after '@' is "1A OK". The leading letters and digits "1A" read as hex
        /// give 26. Empty input, a non-OK reply, or text that is not valid hex gives null.
        /// </summary>
        public int? GetSentPacketAcknowledgedId(byte[] deviceReply)
        {
            int? soughtId = null;
            if (deviceReply.Length > 0)
            {
                try
                {
                    string strReply = Encoding.ASCII.GetString(deviceReply).Trim();
                    if (strReply.StartsWith("~") && strReply.Contains(" OK")) //quick check for performance sake, no strict Acknowledgement checks..
                    {
                        strReply = strReply.Split('~').LastOrDefault();
                        if(strReply.Contains("@") )
                        {
                            // When the segment begins with '@', Split puts an empty string first,
                            // so the id is in element 0 only if nothing else precedes it.
                            int secondPart = strReply.StartsWith("@") ? 0 : 1;
                            strReply = strReply.Split('@')[secondPart].Trim();
                        }
                        string hex = new string(strReply.TakeWhile(c => !Char.IsWhiteSpace(c) && Char.IsLetterOrDigit(c)).ToArray());
                        soughtId = Convert.ToInt32(hex, 16);
                        // An id of zero is reported as null, the same as no acknowledgement.
                        if (soughtId == 0 && soughtId != null)
                            soughtId = null;
                    }
                }
                catch{}
            }
            return soughtId;
        }

    }
}
