/*
 * Serves as a protocol that builds no commands and parses no text; each command, text parsing,
 * handshake and security member throws NotSupportedException. Only the byte parseData does work:
 * it passes each received byte array to two optional events, the second one tagged with
 * IDforRecieveDataHandler.
 */
using System;

namespace SydaLia.Protocols
{
    public class ProtocolRawData:Protocol
    {
        /// <summary>
        /// Receives the same array as dataReceived, together with the current ID, so one handler
        /// can serve several connections.
        /// </summary>
        public event EventHandler<DataRecievedWithIDEventArgs> dataReceivedWithID; 
        
       
        public class DataRecievedWithIDEventArgs : EventArgs
        {
            public byte[] data { get; set; }
            public string id { get; set; }
        }

        public delegate void dataReceivedHandler(byte[] data);
        public event dataReceivedHandler dataReceived;

        /// <summary>
        /// Copied into each event argument when it is raised, so changing it affects only later
        /// events.
        /// </summary>
        private string _IDforRecieveDataHandler = "";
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

        public override string GetCommandResponse(string commandName, bool isGet)
        {
            throw new NotSupportedException();
        }

        public override string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            throw new NotSupportedException();
        }

        public override string GetCommand(string commandName,string[] parameterList, bool isGet, bool isRequest)
        {
            throw new NotSupportedException();
        }

        public override string GetCommand(string commandName, string[] parameterList, bool isGet, bool isRequest,int kid)
        {
            throw new NotSupportedException();
        }

        public override string GetChainCommand(string[] commandName, bool isGet)
        {
            throw new NotSupportedException();
        }

        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet)
        {
            throw new NotSupportedException();
        }

        public override string GetChainCommand(string[] commandName, string[][] parameterList, bool isGet, int kid)
        {
            throw new NotSupportedException();
        }

        public override string GetSetCommand(string commandName, string newvalue)
        {
            throw new NotSupportedException();
        }

        public override void parseData(string data)
        {
            throw new NotSupportedException();
        }

        public override string parseResponse(string response, string expectedResponse)
        {
            throw new NotSupportedException();
        }

        public override void parseData(ref byte[] data)
        {
            // Handlers get the caller's array itself, not a copy.
            if (dataReceived != null)
                dataReceived(data);
             
             // Both events fire for every call; the tagged one fires after the plain one.
             if(dataReceivedWithID != null) { 
                 DataRecievedWithIDEventArgs ev = new DataRecievedWithIDEventArgs();
                 ev.data = data;
                 ev.id = _IDforRecieveDataHandler;
                 dataReceivedWithID(this, ev);
             }
        }

        public override byte[] handshake()
        {
            throw new NotSupportedException();
        }

        public override byte[] security()
        {
            throw new NotSupportedException();
        }

        
    }

}
