/*
 * Turns XML-defined command names into framed text commands of the form "#...\r" and parses device
 * reply lines. A reply is parsed only when it carries a "~NN@" prefix. parseData splits the reply
 * into a two-digit id, the command name after '@' and comma-separated parameters. Along the way it
 * updates the handshake, security and login state inherited from Protocol. It then resolves the
 * reply name through the XML parser and raises dataReceived. Both constructors set line-based
 * reading with zero byte length before initProtocol loads the named protocol.
 */
using System;
using System.Linq;
using System.Text;
using SydaLia;
using SydaLia.XmlDevice;
using System.Text.RegularExpressions;

namespace SydaLia.Protocols
{
    public class ProtocolMV5 : Protocol
    {
        
        /// <summary>
        /// Receives the trimmed parameters, the resolved command name (or "HANDSHAKE") and the id
        /// parsed from the "~NN@" prefix.
        /// </summary>
        public delegate void dataReceivedHandler(string[] data,string type, int kid);        
        public event dataReceivedHandler dataReceived;

        /// <summary>
        /// Backing field for IDforRecieveDataHandler; this class only reads and writes it through
        /// that property.
        /// </summary>
        string _IDforRecieveDataHandler = "";

        public ProtocolMV5(ProtocolName protocolName)
        {
            this.data_type = DATA_TYPE.READ_LINE;
            this.byteLenght = 0;
            initProtocol(protocolName);
        }
        public ProtocolMV5()
        {
            this.data_type = DATA_TYPE.READ_LINE;
            this.byteLenght = 0;
            initProtocol(ProtocolName.MV5);
        }

        //#QUERY\r
        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            // Requests are framed with '#' and '\r'; non-requests return the XML parser's text
            // unframed.
            if (isRequest)
            {
                string cmd = "#" + this.xmlParser.GetCommand(commandName, isGet, isRequest) + "\r";
                return cmd;
            }
            return xmlParser.GetCommand(commandName, isGet, isRequest);
        }

        //#QUERY | QUERY | ...\r
        public override string GetChainCommand(string[] commandName, bool isGet)
        {
            // Joins request texts with " | ", e.g. texts X and Y give "#X | Y\r"; an empty array
            // gives "#\r".
            string cmd = "#";

            for (int i = 0; i < commandName.Length; i++)
            {
                cmd += this.xmlParser.GetCommand(commandName[i], isGet, true);

                if (i < commandName.Length - 1)
                {
                    cmd += " | ";
                }
            }
            cmd += "\r";

            return cmd;
        }

        // #SET_COMMAND new_value\r
        public override string GetSetCommand(string commandName, string newvalue)
        {
            // Command text and value are separated by one space, e.g. text X with value 5 gives
            // "#X 5\r".
            string cmd = "#" + this.xmlParser.GetCommand(commandName, false, true) + " " +newvalue + "\r";
            return cmd;
        }

        //#QUERY param1,param2,... | QUERY param1,param2,...\r
        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            string cmd = "#";

            for (int i = 0; i < commandName.Length; i++)
            {

                string strParams = "";
                // Each parameterList[i] needs at least one element, since an empty list leaves ""
                // and the Substring below gets length -1 and throws.
                for (int j = 0; j < parameterList[i].Length; j++)
                {
                    strParams += parameterList[i][j] + ",";
                }
                // Drops the trailing comma, e.g. {"1","2"} becomes "1,2".
                strParams = strParams.Substring(0, strParams.Length - 1);

                cmd += this.xmlParser.GetCommand(commandName[i], isGet, true);
                cmd += " " + strParams;
                

                if (i < commandName.Length - 1)
                {
                    cmd += " | ";
                }
            }

            cmd += "\r";

            return cmd;
        }

        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
        {
            // This overload with an id always throws NotImplementedException.
            throw new NotImplementedException();
        }

        //#QUERYparam1,param2,param3...\r
        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
        {
            // Unlike the chain form, no space separates command and parameters: text X with
            // {"1","2"} gives "#X1,2\r".
            string cmd = this.xmlParser.GetCommand(commandName, isGet, isRequest);

            if (parameterList == null || parameterList.Length == 0)
            {
                return "#" + cmd + "\r";
            }

            string strParams = "";
            for (int i = 0; i < parameterList.Length; i++)
            {
                strParams += parameterList[i] + ",";
            }

            strParams = strParams.Substring(0, strParams.Length - 1);
            return "#" + cmd + strParams + "\r";
        }

        //#KNETID@QUERYparam1,param2,param3...\r
        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
        {
            string cmd = this.xmlParser.GetCommand(commandName, isGet, isRequest);

            if (parameterList == null || parameterList.Length == 0)
            {
                // The id is written in plain decimal before '@', e.g. kid 3 gives "#3@X\r".
                return "#" + kid + "@" + cmd + "\r";
            }

            string strParams = "";
            for (int i = 0; i < parameterList.Length; i++)
            {
                strParams += parameterList[i] + ",";
            }
            strParams = strParams.Substring(0, strParams.Length - 1);
            return "#" + kid + "@" + cmd + strParams + "\r";
        }

        public override string GetCommandResponse(string commandName, bool isGet)
        {
            // Both branches return the same non-request text from the XML parser.
            if (isGet)
            {
                string command = this.xmlParser.GetCommand(commandName, isGet, false);
                return command;
            }
            return this.xmlParser.GetCommand(commandName, isGet, false);
        }
        public override string parseResponse(string response, string expectedResponse)
        {
            // A negative index from Utils.checkEquals counts as no match; lastIndex is the first
            // character after the expected text.
            int index = Utils.checkEquals(response, expectedResponse, 0);
            int lastIndex = index + expectedResponse.Length;

            // Returns the text after the match up to the first '\r' in the whole response. If
            // there is none, or that '\r' comes before lastIndex, it returns the rest of the line.
            // It needs at least one character after the match, otherwise it returns empty.
            if (index >= 0 && lastIndex < response.Length)
            {
                int lenght = response.IndexOf("\r") - lastIndex;
                if (lenght < 0)
                {
                    lenght = response.Length - lastIndex;
                }
                return response.Substring(lastIndex, lenght);
            }
            return string.Empty;
        }

        public override void parseData(string data)
        {
            // An empty line produces no event.
            if (data == "")
            {
                return;
            }

            // Several CRLF-separated lines are parsed one by one through recursion; an empty
            // trailing piece returns at the check above.
            string[] datas = System.Text.RegularExpressions.Regex.Split(data, "\r\n");
            if (datas.Length > 1)
            {
                foreach (string dt in datas)
                {
                    parseData(dt);
                }
                return;
            }

            System.Console.WriteLine("P3000:" + data);

            try
            {
                int kid = 1;
                try
                {
                    // Takes the four characters from the first '~'. For "~01@ OK" this gives
                    // "~01@" and kid 1. If there is no '~' or fewer than four characters follow
                    // it, Substring throws and the catch below ends parsing.
                    string idstr = data.Substring(data.IndexOf('~'), 4);
                    if (idstr[0] == '~' && idstr[3] == '@')
                    {
                        idstr = idstr.Substring(1, 2);
                        // Non-digit id characters make int.Parse throw, which reaches the same
                        // catch.
                        kid = int.Parse(idstr);
                    }
                    else
                    {
                        return;
                    }
                }
                catch
                {
                    System.Console.WriteLine("NO P3K COMMAND");
                    return;
                }
                string type = "UNKNOWN";
                // Collapses double spaces once before splitting on spaces; a run of four spaces
                // still leaves two.
                data = data.Replace("  ", " ");
                string[] commands = data.Split(' ');
                // Parameters are everything from the first space on, or the whole line if there is
                // none, split on commas and trimmed. For example "~01@X 1, 2" gives commands[0]
                // "~01@X" and strParams ["1","2"].
                string parameters = data.IndexOf(' ') > 0 ? data.Substring(data.IndexOf(' ')) : data;
                string[] strParams = parameters.Split(',');
                for (int i = 0; i < strParams.Length; i++)
                {
                    strParams[i] = strParams[i].Trim();
                }

                // A line that Utils.checkEquals matches against the OK pattern is reported as a
                // handshake and sets handShakeReceived.
                if (Utils.checkEquals(data, "~0[1-8]@ OK", 0) >= 0)
                {
                    try
                    {
                        // The parsed digit is discarded; a parse failure is ignored.
                        int noUse = int.Parse(data.Substring(2, 1));
                    }
                    catch
                    {
                    }

                    type = "HANDSHAKE";

                    this.handShakeReceived = true;
                }
                else
                {
                    try
                    {
                        // Strips a trailing OK token from the last parameter, e.g. "5 OK" becomes
                        // "5". If the parameter is just "OK", buffer[-1+...] is out of range and
                        // the catch leaves it unchanged.
                        string res = strParams[strParams.Length - 1];
                        string[] buffer = res.Split(' ');
                        if (buffer[buffer.Length - 1] == "OK\r\n" || buffer[buffer.Length - 1] == "OK\r" || buffer[buffer.Length - 1] == "OK")
                        {
                            strParams[strParams.Length - 1] = buffer[buffer.Length - 2];
                        }
                    }
                    catch
                    {
                    }
                }

                string commandResponse = "";
                // The reply name is the rest of the first token after '@', e.g. "~01@X" gives "X";
                // with no '@' it stays empty.
                int index = commands[0].IndexOf("@");
                if (index >= 0)
                {
                    commandResponse = commands[0].Substring(index + 1);
                }


                // The whole upper-cased line is searched, with ON tested before OFF.
                if (Utils.checkEquals(commandResponse, "SECUR", 0) >= 0)
                {
                    if (data.ToUpper().Contains("ON"))
                    {
                        this.securityReceived = SECURITY.ON;
                    }
                    else if (data.ToUpper().Contains("OFF"))
                    {
                        this.securityReceived = SECURITY.OFF;
                    }
                    else
                    {
                        this.securityReceived = SECURITY.NONE;
                    }
                }

                // ADMIN is tested before USER; neither sets LOGIN.NONE.
                if (Utils.checkEquals(commandResponse, "LOGIN", 0) >= 0)
                {
                    if (data.ToUpper().Contains("ADMIN"))
                    {
                        this.loginType = LOGIN.ADMIN;
                    }
                    else if (data.ToUpper().Contains("USER"))
                    {
                        this.loginType = LOGIN.USER;
                    }
                    else
                    {
                        this.loginType = LOGIN.NONE;
                    }
                }

                bool isRequest = false;
                // isRequest is filled by the lookup but not used afterwards here.
                string foundCommand = this.GetXmlParser().FindCommandByResponse(commandResponse, ref isRequest);
                if (string.IsNullOrEmpty(foundCommand))
                {
                    // check if response is ERR xx                    
                    if (strParams.Length > 1)
                        foundCommand = this.GetXmlParser().FindCommandByResponse(commandResponse + " " + strParams[0] + "," + strParams[1], ref isRequest);
                }

                // Without subscribers the parsed result is discarded. A non-handshake reply passes
                // foundCommand, which can be null or empty.
                if (this.dataReceived != null)
                {
                    if (type == "HANDSHAKE")
                    {
                        this.dataReceived(strParams, type, kid);
                    }
                    else
                    {
                        this.dataReceived(strParams, foundCommand, kid);
                    }
                    
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Byte-based input is ignored by this protocol.
        /// </summary>
        public override void parseData(ref byte[] data)
        {
            
        }

        public override byte[] handshake()
        {
            // The handshake text comes from the XML definition, framed like other requests and
            // encoded as ASCII.
            string handshakeCommand = this.xmlParser.GetCommand("HANDSHAKE", true, true);
            System.Text.ASCIIEncoding encoder = new System.Text.ASCIIEncoding();
            return encoder.GetBytes("#" + handshakeCommand + "\r");
        }

        public override byte[] security()
        {
            // A fixed security query; its characters are ASCII, so UTF-8 gives the same bytes.
            string cmd = "#SECUR?\r";
            UTF8Encoding encoder = new UTF8Encoding();

            return encoder.GetBytes(cmd);
        }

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
    }
}
