/*
 * Abstract base holding the settings any connection subclass inherits: connection type, response
 * waits in seconds, receive timeout and a receive-thread flag.
 */
using System.IO.Ports;
namespace SydaLia.Parameters
{
    public abstract class ConnectionParams
    {
        public CONNECTION_TYPE connection_type;
        public long ResponseWaitInSeconds = 10;
        public long ResponseBufferWaitInSeconds = 5;
        public int recievieTimeOut = 500;
        public bool hasReceiveThread;
    }
}
