using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SydaLia.Properties;
using System.Text.RegularExpressions;

namespace SydaLia.Protocols
{
    /// <summary>
    /// PLumens implementation
    /// </summary>
    public class ProtocolLuments : Protocol
    {
        //Delegate used to raise the event
        public delegate void dataReceivedHandler(string[] data, string type, int kid);
        /// <summary>
        /// Event called every time the protocol generate a valid response from the projector.
        /// </summary>
        public event dataReceivedHandler dataReceived;

        private string _IDforRecieveDataHandler = "";

        /// <summary>
        /// Constructor to use the Protocol class
        /// </summary>
        public ProtocolLuments(ProtocolName protocolName)
        {
            // Replies are read as lines. parseData(string) does the parsing and the byte overload
            // does nothing.
            data_type = DATA_TYPE.READ_LINE;
            byteLenght = 0;
            
            initProtocol(protocolName);
        }

        /// <summary>
        /// Constructor to use the Protocol class
        /// </summary>
        public ProtocolLuments()
        {
            data_type = DATA_TYPE.READ_LINE;
            byteLenght = 0;            
            initProtocol(ProtocolName.PLumens);
        }


        //protocol implemantation

        /// <summary>
        /// Generate the command using the XML for the right response.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            if (isRequest)
            {
                // Requests are framed as '#' + request text + CR. Response texts stay bare so they
                // can be matched.
                string command = "#" + xmlParser.GetCommand(commandName, isGet, isRequest) + "\r";
                return command;
            }
            else
            {
                return xmlParser.GetCommand(commandName, isGet, isRequest);
            }
        }

        /// <summary>
        /// Chains request texts behind one '#', separated by " | ". Two commands give
        /// "#&lt;req1&gt; | &lt;req2&gt;\r", and an empty array gives "#\r".
        /// </summary>
        public override string GetChainCommand(string[] commandName, bool isGet)
        {
            string command = "#";
            for (int i = 0; i < commandName.Length; i++)
            {
                command += xmlParser.GetCommand(commandName[i], isGet, true);
                if (i < (commandName.Length - 1))
                    command += " | ";
            }
            command += "\r";
            return command;
        }

        public override string GetSetCommand(string commandName, string newvalue)
        {
            // Always uses the Set request text. Value 5 gives "#<set request> 5\r".
            string command = "#" + xmlParser.GetCommand(commandName, false, true) + " " + newvalue + "\r";
            return command;
        }

        /// <summary>
        /// Each command gets its own comma-joined parameters, so [["1","2"],["3"]] gives
        /// "#&lt;A&gt; 1,2 | &lt;B&gt; 3\r". parameterList needs a non-empty entry for every
        /// command; otherwise the index or Substring(0, -1) throws.
        /// </summary>
        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            string command = "#";
            for (int i = 0; i < commandName.Length; i++)
            {
                string parameters = "";
                for (int j = 0; j < parameterList[i].Length; j++)
                {
                    parameters += parameterList[i][j] + ",";
                }
                parameters = parameters.Substring(0, parameters.Length - 1);
                command += xmlParser.GetCommand(commandName[i], isGet, true);
                command += " " + parameters;
                if (i < (commandName.Length - 1))
                    command += " | ";
            }
            command += "\r";
            return command;
        }

        /// <summary>
        /// Generate the command using the XML for the right response, but with the parameters specified.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
        {
            // Parameters follow one space, separated by commas, so ["1","2"] gives "#<command>
            // 1,2\r". A null or empty list gives "#<command>\r".
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);
            if (parameterList != null && parameterList.Length > 0)
            {
                string parameters = "";
                for (int i = 0; i < parameterList.Length; i++)
                {
                    parameters += parameterList[i] + ",";
                }
                parameters = parameters.Substring(0, parameters.Length - 1);
                return "#" + command + " " + parameters + "\r";

            }
            else
            {
                return "#" + command + "\r";
            }
        }     

        /// <summary>
        /// Generate the command using the XML for the right response, but with the parameters specified.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <param name="kid">Command ID if the protocol allows it.</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
        {
            // kid goes between '#' and '@' as a plain decimal. kid 3 with ["1","2"] gives
            // "#3@<command> 1,2\r".
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);
            if (parameterList != null && parameterList.Length > 0)
            {
                string parameters = "";
                for (int i = 0; i < parameterList.Length; i++)
                {
                    parameters += parameterList[i] + ",";
                }
                parameters = parameters.Substring(0, parameters.Length - 1);
                return "#" + kid + "@" + command + " " + parameters + "\r";

            }
            else
            {
                return "#" + kid + "@" + command + "\r";
            }
        }

        /// <summary>
        /// Get the response to check if it was OK
        /// </summary>
        /// <param name="commandName">Command ID to check it's response</param>
        /// <param name="isGet">If it's a get command</param>
        /// <returns>The response</returns>
        public override string GetCommandResponse(string commandName, bool isGet)
        {
            if (isGet)
            {
                return xmlParser.GetCommand(commandName, isGet, false); //GET the response id from the Get command.
            }
            else
            {
                return xmlParser.GetCommand(commandName, isGet, false); //Get the response id from de Set command.
            }
        }

        /// <summary>
        /// Parse the data received from the projector and get the value that it's required.
        /// </summary>
        /// <param name="response">The string of data to analyze based on the byte delimiter on the selected device</param>
        /// <param name="expectedResponse">The string you want to check if ok</param>
        /// <returns>The Value to check if it was ok.</returns>
        public override string parseResponse(string response, string expectedResponse)
        {
            //this works like this, the response from the Projector it's
            //+ - Command + CR (carriage return)
            //you will need to check the response if it's on the data passed 
            int index = Utils.checkEquals(response, expectedResponse, 0);
            int startIndex = index + expectedResponse.Length;
            // A match at position 0 counts. Returns the text after expectedResponse up to the
            // first CR, or to the end; otherwise returns an empty string.
            if (index >= 0 && startIndex < response.Length)
            {
                int length = response.IndexOf("\r") - startIndex;
                if (length < 0)
                {
                    length = (response.Length - startIndex);
                }
                string resp = response.Substring(startIndex, length);

                return resp;
            }
            return string.Empty;
        }

        /// <summary>
        /// Parse the data received from the projector and get the value that it's required.
        /// </summary>
        /// <param name="data">The string of data to analyze based on the byte delimiter on the selected device</param>
        public override void parseData(string data)
        {
            if (data == "") return;
            //if data has multiple results, let's split on the right cr ending            
            string[] datre = Regex.Split(data, "\r\n");
            if (datre.Length > 1)
            {
                //we can't continue with an array of commands
                foreach (string s in datre)            
                    parseData(s);

                return;
            }

            Console.WriteLine("P3000:" + data);
            
            {
                try
                {

                    int kid = 1; //default value

                    try
                    {
                        // A reply must carry '~', two digits and '@'; for example, "~01@" gives
                        // kid 1. With no '~', IndexOf returns -1 and Substring throws. Too few
                        // characters or non-digits also throw. All of these cases end in the catch
                        // and drop the line.
                        string kidStr = data.Substring(data.IndexOf('~'), 4);
                        if (kidStr[0] == '~' && kidStr[3] == '@')
                        {
                            kidStr = kidStr.Substring(1, 2); //get the kid
                            kid = int.Parse(kidStr); //parse to only get 2 bytes as Int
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

                    string response = "UNKNOWN";
                    
                    //line condition only read using \r
                    data = data.Replace("  ", " ");

                    string[] splited = data.Split(' ');

                    // Parameters are everything from the first space on, split on commas and
                    // trimmed. With no space, the whole line becomes one parameter.
                    string parNumbers = data.IndexOf(' ') > 0 ? data.Substring(data.IndexOf(' ')) : data;
                    string[] par = parNumbers.Split(',');

                    for (int i = 0; i < par.Length; i++)
                    {
                        par[i] = par[i].Trim();
                    }

                    //Es un texto es un comando de power on
                    if (Utils.checkEquals(data, "~0[1-8]@ OK", 0) >= 0)
                    {
                        try
                        {
                            int powerOn = int.Parse(data.Substring(2, 1));
                        }
                        catch { }

                        response = "HANDSHAKE";
                        handShakeReceived = true;
                    }
                    else
                    {
                        try
                        {
                            // Strips a trailing OK from the last parameter, so "~01@X 1,2 OK"
                            // gives ["1","2"]. When OK is the only word, index -2 throws and the
                            // parameter stays "OK".
                            string val = par[par.Length - 1];
                            string[] splitVal = val.Split(' ');
                            if ((splitVal[splitVal.Length - 1] == "OK\r\n") || (splitVal[splitVal.Length - 1] == "OK\r") || (splitVal[splitVal.Length - 1] == "OK"))
                            {
                                par[par.Length - 1] = splitVal[splitVal.Length - 2];
                            }
                            
                        }
                        catch { }
                    }
                    //identify if the response is from get or a set command

                    string r = "";
                    // r is the text after '@' in the first token, so "~01@X" gives "X". With no
                    // '@', r stays empty.
                    int pos = splited[0].IndexOf("@");
                    if (pos >= 0)
                    {
                        r = splited[0].Substring(pos + 1);
                    }

                    // The security state is read from the whole line in upper case. ON is tested
                    // before OFF, and any other text gives NONE.
                    if (Utils.checkEquals(r, "SECUR", 0) >= 0)
                    {
                        //we have a security response.
                        if (data.ToUpper().Contains("ON"))
                            securityReceived = SECURITY.ON;
                        else if(data.ToUpper().Contains("OFF"))
                            securityReceived = SECURITY.OFF;
                        else
                            securityReceived = SECURITY.NONE;
                    }

                    // The login type is read the same way, with ADMIN tested before USER.
                    if (Utils.checkEquals(r, "LOGIN", 0) >= 0)
                    {
                        //we have a login response.
                        if (data.ToUpper().Contains("ADMIN"))
                            loginType = LOGIN.ADMIN;
                        else if(data.ToUpper().Contains("USER"))
                            loginType = LOGIN.USER;
                        else
                            loginType = LOGIN.NONE;
                    }

                    bool isGet = false;
                    string commandID = xmlParser.FindCommandByResponse(r, ref isGet);
                    // A miss is retried as "r p0,p1" (for example "X 1,2") for responses listed in
                    // the XML together with their first two parameters.
                    if (string.IsNullOrEmpty(commandID) )
                    {
                        if (par.Length > 1)
                            commandID = xmlParser.FindCommandByResponse(r + " " + par[0] + "," + par[1], ref isGet);
                    }

                    //dispatch the event
                    if (dataReceived != null)
                    {
                        if (response == "HANDSHAKE")
                        {
                            dataReceived(par, response, kid);
                        }
                        else
                        {
                            dataReceived(par, commandID, kid);
                        }


                    }

                }
                catch
                {
                    //ignore this errors as the client doesn't recognized the data format.
                }
            }
        }

        /// <summary>
        /// In line mode the byte buffer is left untouched.
        /// </summary>
        public override void parseData(ref byte[] data)
        {
            return;
        }

        public override byte[] handshake()
        {
            string command = xmlParser.GetCommand("HANDSHAKE", true, true);
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // Returns '#' + the HANDSHAKE Get request + CR, encoded as ASCII.
            return encoding.GetBytes("#" + command + "\r");
        }

        public override byte[] security()
        {
            // This is a fixed query, not taken from the XML.
            string command = "#SECUR?" + "\r";
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(command);
        }


        /// <summary>
        /// Chain of commands with parameters to send more than one at once if the protocol allows it and also set an id to every command.
        /// </summary>
        /// <param name="commandName">Array of the commands to send</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="kid">Command ID</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
        {
            throw new NotImplementedException();            
        }

        public override string IDforRecieveDataHandler
        {
            get { return _IDforRecieveDataHandler; }
            set { _IDforRecieveDataHandler = value; }
        }
    }
}
