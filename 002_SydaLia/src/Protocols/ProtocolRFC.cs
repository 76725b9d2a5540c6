using System;
using System.Linq;
using System.Text;
using SydaLia.Properties;


namespace SydaLia.Protocols
{
    /// <summary>
    /// RFC implementation
    /// </summary>
    public class ProtocolRFC : Protocol
    {
        //Delegate used to raise the event
        public delegate void dataReceivedHandler(byte[] data);
        /// <summary>
        /// Event called every time the protocol generate a valid response from the projector.
        /// </summary>
        public event dataReceivedHandler dataReceived;

        private string _IDforRecieveDataHandler = "";

        /// <summary>
        /// Constructor to use the Protocol class
        /// </summary>
        public ProtocolRFC()
        {
            // Reads raw bytes; received blocks are handed on whole rather than parsed into
            // commands.
            data_type = DATA_TYPE.READ_BYTES;
            byteLenght = 0;
            initProtocol(ProtocolName.RFC);
        }

        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            /*
            * Possible commands will be Get Command and the Set Command:
            * Get : <command>?
            * Set : <command> Param CR \r
            * **/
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

        public override string GetSetCommand(string commandName, string newvalue)
        {
            string command = "#" + xmlParser.GetCommand(commandName, false, true) + " " + newvalue + "\r";
            return command;
        }

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest)
        {
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);
            // Parameters follow one space, separated by commas, so ["1","2"] gives "#<command>
            // 1,2\r". A null or empty list gives "#<command>\r".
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

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid)
        {
            string command = xmlParser.GetCommand(commandName, isGet, isRequest);
            // kid goes between '#' and '@' as a plain decimal. kid 3 with ["1","2"] gives
            // "#3@<command> 1,2\r".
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
        /// Returns the text after expectedResponse up to the first CR in the whole string, or to
        /// the end when that CR lies before the value. Returns an empty string when nothing
        /// follows.
        /// </summary>
        public override string parseResponse(string response, string expectedResponse)
        {
            //this works like this, the response from the Projector it's
            //+ - Command + CR (carriage return)
            //you will need to check the response if it's on the data passed 
            int index = Utils.checkEquals(response, expectedResponse, 0);
            int startIndex = index + expectedResponse.Length;
            if (index > 0 && startIndex < response.Length)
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
        

        //this protocol uses bytes so we don't need this.
        public override void parseData(string data)
        {

        }

        /// <summary>
        /// Any received bytes, even an unknown or partial block, count as the handshake.
        /// </summary>
        public override void parseData(ref byte[] data)
        {
            //mark it that we have received data
            handShakeReceived = true;
            //when queue is used we dispatch the event from the queue
            if (packetsQueue != null) packetsQueue.AddPacket(data);            
            // Replaces the caller's buffer with an empty one, so every block is consumed whole.
            // With no packetsQueue the bytes are discarded.
            data = new byte[0];
        }

        /// <summary>
        /// Sends zero bytes. The handshake is completed by the first data that reaches
        /// parseData(ref byte[]).
        /// </summary>
        public override byte[] handshake()
        {
            string command = xmlParser.GetCommand("HANDSHAKE", true, true);
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(""); //just read.
        }

        public override byte[] security()
        {
            string command = "#SECUR?" + "\r";
            // This is a fixed query, not taken from the XML.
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
