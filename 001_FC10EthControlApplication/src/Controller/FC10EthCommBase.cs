using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;

namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// This class encapsulates a low-level UDP communication protocol with Fabric and New Fabric device and also implements some functionality.
    /// </summary>
    public class FC10EthCommBase
    {
        // Common values for both versions (Fabric and New Fabric).
        protected const int UPDATED_ALL_CONF_CHECK_PERIOD = 500;
        protected const int UPDATED_ERROR = 4000;
        protected const int DEVICE_INFO_REQUEST_TIMEOUT = 2000;
        protected const int DEVICE_INFO_RESPONSES_CHECK_PERIOD = 200;
        protected const int SENSE_REQUEST_INTERVAL = 60000;
        protected const int SENSE_MAX_SILENSE = 5 * 60 * 1000;

        // Delegates for all event handlers. 
        public delegate void endDevicesSearchHandler(FC10EthCommBase _FC10EthCommObject);
        public delegate void deviceInfoResponseHandler(string ipAddr, DeviceInfo devInfo, DEVICE_INFO_REQUEST_STATUS status);
        public delegate void deviceUpdateEndedHandler(DeviceInfo devInfoOld, DeviceInfo devInfoNew, DEVICE_UPDATE_STATUS status);
        public delegate void deviceCommunicationErrorHandler(string ipAddr, DEVICE_COMM_ERRORS err);
        public delegate void deviceRespondingAgainHandler(string ipAddr);

        /// <summary>
        /// Enumerates the errors in the communication protocol.
        /// </summary>
        public enum DEVICE_COMM_ERRORS
        {
            NOT_RESPONDING = 0, // Device is not answering / Network cable unplugged from device.
            NO_FREE_UDP_SOCK = 1, // There are no free UDP sockets (generally occur on Windows XP / Vista).
        }

        /// <summary>
        /// Statuses of discovering devices in network.
        /// </summary>
        public enum DEVICE_INFO_REQUEST_STATUS
        {
            OK = 0,
            TIME_OUT = 1
        }

        /// <summary>
        /// Enumerates the statuses in the applying of parameters to device.
        /// </summary>
        public enum DEVICE_UPDATE_STATUS
        {
            OK = 0, // No errors in the protocol + device has received all parameters.
            ERROR = 1, // Timeout reached.
            OK_IP_CHANGED = 2,
            NO_FREE_UDP_SOCKETS = 3
        }
    }
}
