using System;
using System.Collections.Generic;
using System.Linq;
using SydaLia.Parameters;
using SydaLia.Properties;


namespace SydaLia.Protocols
{
    /// <summary>
    /// Main protocol class to extend for projector protocol implementation.
    /// </summary>
    public abstract class Protocol
    {
        /// <summary>
        /// Security state reported by the device.
        /// </summary>
        public enum SECURITY
        {
            NONE,
            ON,
            OFF
        }

        public enum LOGIN
        {
            NONE,
            USER,
            ADMIN
        }
        public int protocol_ver_mayor;
        public int protocol_ver_minor;
        public ProtocolName protocol_name;
        public DATA_TYPE data_type;
        public bool handShakeReceived = false;
        public SECURITY securityReceived = SECURITY.NONE;
        public LOGIN loginType = LOGIN.NONE;
        public enum DATA_TYPE
        {
            READ_LINE,
            READ_BYTES
        }

        /// <summary>
        /// Xml Parser to read the Xml configuration file.
        /// </summary>
        protected ProtocolXmlParser xmlParser;

        /// <summary>
        /// Queue for packets in case this implementation is binary data_type
        /// </summary>
        protected PacketQueue packetsQueue;

        //protocol defintion
        public int byteLenght = 4;

        /// <summary>
        /// Get the response to check if it was OK
        /// </summary>
        /// <param name="commandName">Command ID to check it's response</param>
        /// <param name="isGet">If it's a get command</param>
        /// <returns>The response</returns>
        public abstract string GetCommandResponse(string commandName, bool isGet);

        /// <summary>
        /// Generate the command using the XML for the right response.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetCommand(string commandName, bool isGet, bool isRequest);

        /// <summary>
        /// Generate the command using the XML for the right response, but with the parameters specified.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest);

        /// <summary>
        /// Generate the command using the XML for the right response, but with the parameters specified.
        /// </summary>
        /// <param name="commandName">The command ID on the XML file</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="isRequest">Is the command Request</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <param name="kid">Command ID if the protocol allows it.</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest, int kid);

        /// <summary>
        /// Chain of commands to send more than one at once if the protocol allows it.
        /// </summary>
        /// <param name="commandName">Array of the commands to send</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetChainCommand(string[] commandName, bool isGet);

        /// <summary>
        /// Chain of commands with parameters to send more than one at once if the protocol allows it.
        /// </summary>
        /// <param name="commandName">Array of the commands to send</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet);

        /// <summary>
        /// Chain of commands with parameters to send more than one at once if the protocol allows it and also set an id to every command.
        /// </summary>
        /// <param name="commandName">Array of the commands to send</param>
        /// <param name="parameterList">List of parameters needed</param>
        /// <param name="isGet">Is the command a "GET" Command</param>
        /// <param name="kid">Command ID</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid);

        /// <summary>
        /// Generate the set command with the new value you want to set using the XML for the right response.
        /// </summary>
        /// <param name="commandName">The Command ID on the XML file</param>
        /// <param name="newvalue">The new value to set on the command.</param>
        /// <returns>Command as string with the logic explained on the readme</returns>
        public abstract string GetSetCommand(string commandName, string newvalue);
        
        /// <summary>
        /// Parse the data received from the projector and get the value that it's required.
        /// </summary>
        /// <param name="data">The string of data to analyze based on the byte delimiter on the selected device</param>
        public abstract void parseData(string data);

        /// <summary>
        /// Parse the data received from the projector and get the value that it's required.
        /// </summary>
        /// <param name="response">The string of data to analyze based on the byte delimiter on the selected device</param>
        /// <param name="expectedResponse">The string you want to check if ok</param>
        /// <returns>The Value to check if it was ok.</returns>
        public abstract string parseResponse(string response, string expectedResponse);

        /// <summary>
        /// Parse the data received from the projector and get the value that it's required.
        /// </summary>
        /// <param name="data">The string of data to analyze based on the byte delimiter on the selected device</param>
        public abstract void parseData(ref byte[] data);


        /// <summary>
        /// Optional condition in case the SydaLia want to wait a certain command for a response.
        /// </summary>
        public abstract string IDforRecieveDataHandler { set; get; }
                

        /// <summary>
        /// Get the pre defined XML parser to parse additional data. 
        /// See ProtocolXmlParser class on how to use it.
        /// </summary>
        /// <returns>XML Parser instance</returns>
        public ProtocolXmlParser GetXmlParser()
        {
            return xmlParser;
        }

        /// <summary>
        /// Generic initialization from protocol 
        /// </summary>
        /// <param name="filename">filename of the xml file</param>
        public void initProtocol(ProtocolName filename)
        {
            xmlParser = new ProtocolXmlParser(filename);
        }

        /// <summary>
        /// Queue for packets in case this implementation is binary data_type
        /// </summary>
        public PacketQueue PacketsQueue
        {
            get
            {
                return packetsQueue; 
            }

            set
            {
                packetsQueue = value;
            }

        }

        /// <summary>
        /// Needed to handshake with the projector.
        /// </summary>
        /// <returns>Returns the byte includes the CR(\r) character</returns>
        public abstract byte[] handshake();

        /// <summary>
        /// Needed to Security with the projector.
        /// </summary>
        /// <returns>Returns the byte includes the CR(\r) character</returns>
        public abstract byte[] security();

    }
}
