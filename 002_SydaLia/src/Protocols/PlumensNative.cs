/*
 * PLumensNative turns command IDs into carriage-return-terminated text using the XML command table
 * that initProtocol loads, and turns device replies back into command IDs. Incoming bytes go
 * through parseData(ref byte[]), which decodes them as ASCII, cuts the buffer down to the unparsed
 * tail, splits the text into replies and passes each one to parseData(string). That method
 * tokenizes the reply, looks it up in xmlParser and raises dataReceived. Both constructors must
 * call initProtocol, because every builder and parser here reads xmlParser. Unlike the other
 * protocol classes, commands built here carry no "#" prefix.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SydaLia.Properties;

namespace SydaLia.Protocols
{
    /// <summary>
    /// PLumens native implementation
    /// </summary>
    public class PLumensNative : Protocol
    {
        //Delegate used to raise the event
        public delegate void dataReceivedHandler(string[] data, string type, int kid);
        /// <summary>
        /// Event called every time the protocol generate a valid response from the projector.
        /// </summary>
        public event dataReceivedHandler dataReceived;

        /// <summary>
        /// Backing field for IDforRecieveDataHandler; this class only stores and returns it.
        /// </summary>
        private string _IDforRecieveDataHandler = "";

        /// <summary>
        /// Constructor to use the Protocol class
        /// </summary>
        public PLumensNative()
        {
            // Marks the protocol as READ_BYTES before the XML table is loaded.
            data_type = DATA_TYPE.READ_BYTES;
            byteLenght = 0;
            //default projector
            initProtocol(ProtocolName.PLumens747);
        }

        /// <summary>
        /// Constructor to use the Protocol class
        /// </summary>
        /// <param name="protocolName">PLumens projector file name.</param>
        public PLumensNative(ProtocolName protocolName)
        {
            data_type = DATA_TYPE.READ_BYTES;
            byteLenght = 0;
            // Loads the command table for the chosen projector; without it, every GetCommand call
            // and parse would fail on a null xmlParser.
            initProtocol(protocolName);
        }

        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            // Only request text gets the "\r" terminator; response text is returned bare, in the
            // form that FindCommandByResponse compares against.
            if (isRequest)
            {
                string command = xmlParser.GetCommand(commandName, isGet, isRequest) + "\r";
                return command;
            }
            else
            {
                return xmlParser.GetCommand(commandName, isGet, isRequest);
            }
        }

        public override string GetSetCommand(string commandName, string newvalue)
        {
            // Always uses the Set request text, followed by one space and the value; for example,
            // request "ABC" and value "5" give "ABC 5\r".
            string command = xmlParser.GetCommand(commandName, false, true) + " " + newvalue + "\r";
            return command;
        }

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
        {
            // Parameters are joined with spaces here, not commas; for example, ["1","2"] gives
            // "ABC 1 2\r". "\r" is appended whatever isRequest is.
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);
            if (parameterList != null && parameterList.Length > 0)
            {
                string parameters = "";
                for (int i = 0; i < parameterList.Length; i++)
                {
                    parameters += parameterList[i] + " ";
                }
                // Removes the single trailing space left by the loop.
                parameters = parameters.Substring(0, parameters.Length - 1);
                return command + " " + parameters + "\r";
            }

            return command + "\r";

        }

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
        {
            // kid is accepted but not written into the command, so the output matches the
            // four-argument overload.
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);

            if (parameterList != null && parameterList.Length > 0)
            {
                string parameters = "";
                for (int i = 0; i < parameterList.Length; i++)
                {
                    parameters += parameterList[i] + " ";
                }
                parameters = parameters.Substring(0, parameters.Length - 1);
                return command + " " + parameters + "\r";
            }

            return command + "\r";
        }


        public override string GetCommandResponse(string commandName, bool isGet)
        {
            if (isGet)
            {
                // Both branches make the same call; isGet alone picks the Get or Set response
                // text.
                return xmlParser.GetCommand(commandName, isGet, false); //GET the response id from the Get command.
            }
            else
            {
                return xmlParser.GetCommand(commandName, isGet, false); //Get the response id from de Set command.
            }


        }
        

        public override string parseResponse(string response, string expectedResponse)
        {
            //this works like this, the response from the Projector it's
            //+ - Command + CR (carriage return)
            //you will need to check the response if it's on the data passed 
            int index = Utils.checkEquals(response, expectedResponse, 0);           
            // The value starts right after the matched text and runs to the first "\r" or to the
            // end of the string. For example, index 2 with an expected length of 3 gives
            // startIndex 5; a "\r" at 7 then gives Substring(5, 2). An index of 0 or less returns
            // string.Empty.
            int startIndex = index + expectedResponse.Length;
            if (index > 0 && startIndex < response.Length)
            {
                // IndexOf finds the first "\r" in the whole response; if it lies before
                // startIndex, length goes negative and the value runs to the end instead.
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
        
        
        public override void parseData(string data)
        {
            if (data == "") return;
            // Chunks with none of "Z", "Y" or "ERR" are ignored.
            if (data.IndexOf("Z") == -1 && data.IndexOf("Y") == -1 && data.IndexOf("ERR") == -1) return;

            if (data.IndexOf("Z") >= 0)
            {
                // Drops everything before the first "Z", so splited[0] is the marker.
                data = data.Substring(data.IndexOf("Z"));
            }
            Console.WriteLine("PLumensNative:" + data);
            try
            {
                int kid = 1; //we no longer use the kid
                // Collapses one level of double spaces and removes ">" prompts, so splitting on
                // single spaces gives clean tokens.
                data = data.Replace("  ", " ");
                data = data.Replace(">", "");
                string[] splited = data.Split(' ');
                for (int i = 0; i < splited.Length; i++)
                {
                    splited[i] = splited[i].Trim();
                }
                // The first three tokens form the lookup key. A chunk with fewer than three tokens
                // throws here and is dropped silently by the catch below.
                string response = splited[0] + " " + splited[1] + " " + splited[2];
                if (splited[0].Equals("Y"))
                {
                    // A "Y" reply is keyed as "Z"; for example, "Y ABC 5" is looked up as "Z ABC
                    // 5".
                    response = "Z" + " " + splited[1] + " " + splited[2];
                }

               
                

                //if it's a Get response, then we get the parameters from the splited array from position 1
                bool isGet = false;
                string commandID = xmlParser.FindCommandByResponse(response, ref isGet);


                // Only the handshake sets this flag. An unmatched reply still reaches
                // dataReceived, with an empty command ID.
                if (commandID == "HANDSHAKE")
                {
                    //We received the OK for handshake
                    handShakeReceived = true;
                }

                //dispatch the event
                if (dataReceived != null)
                {
                    if (commandID == "HANDSHAKE")
                    {
                        // Handlers receive every token, including the marker at position 0.
                        dataReceived(splited, commandID, kid);
                    }
                    else
                    {
                        dataReceived(splited, commandID, kid);
                    }


                }

            }
            catch
            {
                //ignore this errors as the client doesn't recognized the data format.
            }
        }

        public override void parseData(ref byte[] data)
        {
            try
            {
                if (data.Length == 0) return;
                string str = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
                //parse to get the new byte array
                int end = str.LastIndexOf(">");
                // With no ">" prompt, end falls on the last character.
                if (end == -1)
                {
                    end = str.Length - 1;
                }

               
                // A "Y" marker is preferred over "Z" when both appear.
                int s = str.IndexOf("Y");
                if (s == -1)
                {
                    s = str.IndexOf("Z");
                }
                if (end < 0 || s < 0) return;
                // The byte array is replaced by the bytes from end onward, so the ">" itself is
                // kept. For example, 10 bytes with ">" at 8 leave a 2-byte buffer for the caller.
                byte[] rest = new byte[data.Length - end];
                Array.Copy(data, end, rest, 0, data.Length - end);
                data = rest;
                //end parse

                str = str.Substring(s, end - s);                
                // Splits the text into separate replies wherever "\r\n>" appears.
                string[] strData = Regex.Split(str, "\r\n>");
                
                if (strData.Length > 0)
                {
                    foreach (string strD in strData)
                    {
                        parseData(strD);
                    }
                }
            }
            catch { }

        }

        public override byte[] handshake()
        {
            // The handshake is the Get request of the HANDSHAKE entry with "\r" appended, encoded
            // as ASCII.
            string command = xmlParser.GetCommand("HANDSHAKE", true, true);
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(command + "\r");
        }

        public override byte[] security()
        {
            // This is a fixed string that does not come from the XML table, and unlike the other
            // commands here it carries a "#" prefix.
            string command = "#SECUR?" + "\r";
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(command);
        }

        public override string GetChainCommand(string[] commandName, bool isGet)
        {
            throw new NotImplementedException();
        }

        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            throw new NotImplementedException();
        }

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
