using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// This class encapsulates the functionality of the all communication  with Fabric and related New Fabric devices (FC10IP and FC10IP0808).
    /// </summary>
    public class FC10EthController
    {
        // Controllers for devices Fabric and New Fabric.
        private IFC10EthComm oldDevicesController;

        private IFC10EthComm newDevicesController;

        // Two variables to check status of discovering all devices.
        private bool oldDevicesSearchEnded;

        private bool newDevicesSearchEnded;

        public delegate void deviceStatusChangedHandler(string ipAddr, Status status);
        public delegate void devicesSearchEndedHandler(Dictionary<string, DeviceInfo> foundDevices);
        public delegate void deviceUpdateEndedHandler(DeviceInfo devInfoOld, DeviceInfo devInfoNew, FC10EthCommBase.DEVICE_UPDATE_STATUS status);

        public event devicesSearchEndedHandler devicesSearchEnded;
        public event deviceUpdateEndedHandler deviceUpdateEnded;
        public event deviceStatusChangedHandler deviceStatusChanged;

        public string BroadcastIP
        {
            set
            {
                this.broadcastIP = value;
                oldDevicesController.BroadcastIP = value;
                newDevicesController.BroadcastIP = value;
            }
            get
            {
                return this.broadcastIP;
            }
        }

        // Collect all discovered equipments in single dictionary which contains KEY = IP_ADDR, VALUE = DeviceInfo struct.
        private Dictionary<string, DeviceInfo> devices = new Dictionary<string, DeviceInfo>();

        // Contains broadcast IP address.
        private string broadcastIP = "255.255.255.255";

        /// <summary>
        /// Constructor method creates the controller for each devices version (Fabric and New Fabric) and common for both controllers events (endDeviceSearch, deviceUpdateEnded, deviceCommunicationError, deviceRespondingAgain).
        /// </summary>
        /// <param name="broadcastIP">Broadcast IP address for discovering devices.</param>
        public FC10EthController(string broadcastIP)
        {
            // Create controller for Fabric devices.
            this.oldDevicesController = new FC10EthCommOld();

            // Assign new device end request event handler (end of configuration receiving)
            this.oldDevicesController.endDeviceSearch += new FC10Eth_Control_Application.Controller.FC10EthCommBase.endDevicesSearchHandler(devicesController_endDeviceSearch);

            // New device update ended event handler (end of configuration setting)   
            this.oldDevicesController.deviceUpdateEnded += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceUpdateEndedHandler(devicesController_deviceUpdateEnded);
            
            // Assign event handlers of all others events.
            this.oldDevicesController.deviceCommunicationError += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceCommunicationErrorHandler(devicesController_deviceCommunicationError);
            this.oldDevicesController.deviceRespondingAgain += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceRespondingAgainHandler(devicesController_deviceRespondingAgain);

            // Create controller for New Fabric devices.
            this.newDevicesController = new FC10EthCommNew();

            // Assign new device end request event handler (end of configuration receiving)
            this.newDevicesController.endDeviceSearch += new FC10Eth_Control_Application.Controller.FC10EthCommBase.endDevicesSearchHandler(devicesController_endDeviceSearch);
            
            // New device update ended event handler (end of configuration setting)   
            this.newDevicesController.deviceUpdateEnded += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceUpdateEndedHandler(devicesController_deviceUpdateEnded);
           
            // Assign event handlers of all others events.
            this.newDevicesController.deviceCommunicationError += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceCommunicationErrorHandler(devicesController_deviceCommunicationError);
            this.newDevicesController.deviceRespondingAgain += new FC10Eth_Control_Application.Controller.FC10EthCommBase.deviceRespondingAgainHandler(devicesController_deviceRespondingAgain);
            
            // Set such properties like broadcastIP address
            BroadcastIP = broadcastIP;
        }

        /// <summary>
        /// Check is the network interface with required IP address exists.
        /// </summary>
        /// <param name="ipAddr">IP address in format xxx.xxx.xxx.xxx.</param>
        /// <returns>"true" if the network interface with required IP address exists. "false" if adapter does not exist.</returns>
        private bool checkIfNetworkInterfaceExist(string ipAddr)
        {
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation a in n.GetIPProperties().UnicastAddresses)
                {
                    if (a.Address.ToString() == ipAddr)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles the events of new device responding again (occurs only after communication error has been detected).
        /// </summary>
        /// <param name="ipAddr">IP address in format xxx.xxx.xxx.xxx.</param>
        private void devicesController_deviceRespondingAgain(string ipAddr)
        {
            if (deviceStatusChanged != null)
            {
                deviceStatusChanged(ipAddr, Status.OK);
            }
        }

        /// <summary>
        /// Handles the events of communication errors.
        /// </summary>
        /// <param name="ipAddr">IP address in format xxx.xxx.xxx.xxx.</param>
        /// <param name="err">Communication error.</param>
        private void devicesController_deviceCommunicationError(string ipAddr, FC10EthCommBase.DEVICE_COMM_ERRORS err)
        {
            if (deviceStatusChanged != null)
            {
                switch (err)
                {
                    case FC10EthCommBase.DEVICE_COMM_ERRORS.NOT_RESPONDING:
                        deviceStatusChanged(ipAddr, Status.NOT_RESPONDING);
                        break;

                    case FC10EthCommBase.DEVICE_COMM_ERRORS.NO_FREE_UDP_SOCK:
                        deviceStatusChanged(ipAddr, Status.NO_FREE_UDP_SOCKETS);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the event of set the configuration of the equipment ended.
        /// </summary>
        /// <param name="devInfoOld"> Information about device's configuration before set the new configuration of the equipment.</param>
        /// <param name="devInfoNew"> Information about device's configuration after set the new configuration of the equipment.</param>
        /// <param name="status">The status of operation.</param>
        private void devicesController_deviceUpdateEnded(DeviceInfo devInfoOld, DeviceInfo devInfoNew, FC10EthCommBase.DEVICE_UPDATE_STATUS status)
        {
            if (deviceUpdateEnded != null)
            {
                deviceUpdateEnded(devInfoOld, devInfoNew, status);
            }
        }

        /// <summary>
        /// Handles the event of receiving the configuration panel FC10 ended.
        /// </summary>
        private void devicesController_endDeviceSearch(FC10EthCommBase _FC10EthCommObject)
        {
            // Check which version (Fabric or New Fabric) the event was generated.
            if (_FC10EthCommObject.GetType() == typeof(FC10EthCommOld))
            {
                this.oldDevicesSearchEnded = true;
            }
            else if (_FC10EthCommObject.GetType() == typeof(FC10EthCommNew))
            {
                this.newDevicesSearchEnded = true;
            }
            
            // Check is it the end of discovering both versions (Fabric and New Fabric).
            // If "true" create overall dictionary which contains all of the devices and report to the application.
            if (oldDevicesSearchEnded && newDevicesSearchEnded)
            {
                devices.Clear();

                foreach (KeyValuePair<string, DeviceInfo> kvp in oldDevicesController.DevicesList)
                {
                    this.devices[kvp.Key] = kvp.Value;
                }
                foreach (KeyValuePair<string, DeviceInfo> kvp in newDevicesController.DevicesList)
                {
                    this.devices[kvp.Key] = kvp.Value;
                }

                // Invoke the function in application meant to process the event.
                if (devicesSearchEnded != null)
                {
                    devicesSearchEnded(devices);
                }
            }
        }

        /// <summary>
        /// Initiate discovering all devices in the network. 
        /// </summary>
        public void SearchDevice()
        {
            // Close all previous connections.
            CloseAllConnections();

            oldDevicesSearchEnded = false;
            newDevicesSearchEnded = false;

            //JIRA-24155 - FC10 Ethernet Control App: Network interface version >1.0.3.0 is selected by default after upgrade, even if previously deselected.
            if (Properties.Settings.Default.networkCardAddress != "Auto" && !checkIfNetworkInterfaceExist(Properties.Settings.Default.networkCardAddress))
            {
                Properties.Settings.Default.networkCardAddress = "Auto";
                Properties.Settings.Default.Save();
            }

            // Search for both, Fabric and New Fabric, versions.
            this.oldDevicesController.SearchDevices();
            this.newDevicesController.SearchDevices();
        }


        /// <summary>
        /// Set the configuration of the device.
        /// </summary>
        /// <param name="devInfoOld">Information about device's configuration before set the new configuration of the equipment.</param>
        /// <param name="devInfoNew">Information about device's configuration after set the new configuration of the equipment.</param>
        public void UpdateDeviceConfigurations(DeviceInfo devInfoOld, DeviceInfo devInfoNew)
        {
            switch (devInfoOld.DeviceType)
            {
                case DeviceType.FC10ETH_OLD:
                    this.oldDevicesController.UpdateDeviceConfigurations(devInfoOld, devInfoNew);
                    break;

                case DeviceType.FC10ETH_NEW:
                    this.newDevicesController.UpdateDeviceConfigurations(devInfoOld, devInfoNew);
                    break;
            }
        }

        /// <summary>
        /// Close all connections to devices.
        /// </summary>
        public void CloseAllConnections()
        {
            this.oldDevicesController.CloseAllConnections();
            this.newDevicesController.CloseAllConnections();
        }

        /// <summary>
        /// Sends request of information about device by IP address.
        /// </summary>
        /// <param name="ipAddr"> IP address in format xxx.xxx.xxx.xxx. </param>
        public void GetDeviceInfoFromIP(string ipAddr)
        {
            oldDevicesController.RequestDeviceInfo(ipAddr);
            newDevicesController.RequestDeviceInfo(ipAddr);
        }

        /// <summary>
        /// Close the connection socket with equipment + some cleaning.
        /// </summary>
        /// <param name="ipAddr"> IP address in format xxx.xxx.xxx.xxx. </param>
        public void CloseConnectionByIP(string ipAddr)
        {
            oldDevicesController.CloseConnectionByIP(ipAddr);
            newDevicesController.CloseConnectionByIP(ipAddr);
        }
    }
}
