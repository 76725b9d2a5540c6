/*
 * Finds and configures FC-10ETH devices over raw connections. It sends an "rda " request, parses
 * each fixed-length reply and keeps one DeviceInfo per device, keyed by IP. Replies arrive in
 * dataReceivedWithDetailsHandler: an IMIN reply is deserialized into TypeBoardInfo, converted and
 * stored in devices, and a per-IP flag is raised; a SETC reply raises
 * deviceUpdatedMessageRecieved. SearchDevices, UpdateDeviceConfigurations and RequestDeviceInfo
 * send a command, then poll those shared flags from timer callbacks and report through events,
 * while GetDeviceInfo polls on the calling thread. Once a search finishes, the connections are
 * handed to a DeviceSensor, whose not-responding and responding-again callbacks are forwarded as
 * this class's events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using SydaLia;
using SydaLia.Connections;
using static SydaLia.Protocols.ProtocolRawData;
using Timer = System.Timers.Timer;

namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// Talks to FC-10ETH devices through raw connections from ConnectionsManager. It translates
    /// between the device's marshalled TypeBoardInfo layout and the application's DeviceInfo model.
    /// </summary>
    public class FC10EthCommOld : FC10EthCommBase, IFC10EthComm
    {
        #region Private members
        /// <summary>
        /// Incoming frames are a 4-byte message code, then a 53-byte payload, then 2 trailing
        /// bytes, which is 59 bytes in all; outgoing writes are 4 + 53 = 57 bytes with no trailer.
        /// </summary>
        private const int prefix_size = 4;
        private const int data_size = 53;
        private const int crlf_size = 2;

        /// <summary>
        /// Resends the info request to every sensed connection, and calls back when a device goes
        /// silent or starts replying again.
        /// </summary>
        private DeviceSensor devSensor;
        /// <summary>
        /// Cleared just before each configuration write and set by the receive handler when a SETC
        /// frame arrives; the update timer polls it.
        /// </summary>
        private bool deviceUpdatedMessageRecieved;
        /// <summary>
        /// Per-IP flag that is written by the receive handler and read by polling loops on other
        /// threads; each request sets its IP's entry to false before waiting.
        /// </summary>
        private ConcurrentDictionary<string, bool> deviceInfoMessageRecieved = new ConcurrentDictionary<string, bool>();

        private ConnectionsManager connManager = new ConnectionsManager();
        /// <summary>
        /// Keyed by the IP string taken from the reply payload, not from the address the reply came
        /// from.
        /// </summary>
        private Dictionary<string, DeviceInfo> devices = new Dictionary<string, DeviceInfo>();
        FC10EthCommOldDataConverter _FC10EthCommOldDataConverter = new FC10EthCommOldDataConverter();

        // Public fields
        /// <summary>
        /// Devices List
        /// </summary>
        public Dictionary<string, DeviceInfo> DevicesList
        {
            get
            {
                // Returns the same dictionary the receive handler writes to, so callers see later
                // updates.
                return this.devices;
            }
        }

        private bool checkDevicePresense = true;
        public bool CheckDevicePresense
        {
            get { return this.checkDevicePresense; }
            set { this.checkDevicePresense = value; }
        }

        /// <summary>
        /// Target of the discovery broadcast in SearchDevices; the default is the limited broadcast
        /// address.
        /// </summary>
        private string broadcastIP = "255.255.255.255";
        public string BroadcastIP { get { return this.broadcastIP; } set { this.broadcastIP = value; } }
        #endregion

        #region Events
        /// <summary>
        /// On end critical devices search done
        /// </summary>
        public event endDevicesSearchHandler endDeviceSearch;

        /// <summary>
        /// On device parameters update failed or OK
        /// </summary>
        public event deviceUpdateEndedHandler deviceUpdateEnded;

        public event deviceCommunicationErrorHandler deviceCommunicationError;

        public event deviceRespondingAgainHandler deviceRespondingAgain;

        public event deviceInfoResponseHandler deviceInfoResponse;
        #endregion

        #region C-tor,D-tor
        public FC10EthCommOld()
        {
            // The sensor's interval and silence limit come from base-class constants, and both of
            // its callbacks are wired here so sensor state reaches this class's events.
            this.devSensor = new DeviceSensor(SENSE_REQUEST_INTERVAL, SENSE_MAX_SILENSE);
            this.devSensor.deviceNotResponding += new DeviceSensor.deviceNotRespondingHandler(devSensor_deviceNotResponding);
            this.devSensor.deviceRespondingAgain += new DeviceSensor.deviceRespondingAgainHandler(devSensor_deviceRespondingAgain);
        }
        /// <summary>
        /// Forwards only the IP; the connection argument is dropped.
        /// </summary>
        private void devSensor_deviceRespondingAgain(string ipAddr, Connection connection)
        {
            if (this.deviceRespondingAgain != null) this.deviceRespondingAgain(ipAddr);
        }
        private void devSensor_deviceNotResponding(string ipAddr, Connection connection)
        {
            // Reports a silent device as a communication error of kind NOT_RESPONDING.
            if (this.deviceCommunicationError != null) this.deviceCommunicationError(ipAddr, DEVICE_COMM_ERRORS.NOT_RESPONDING);
        }
        #endregion

        #region On message handlers
        /// <summary>
        /// Shared callback for every connection this class opens. Only frames of exactly 59 bytes
        /// are examined; any other length is ignored without notice.
        /// </summary>
        private void dataReceivedWithDetailsHandler(object sender, EventArgs e)
        {
            byte[] rcvData = ((DataRecievedWithIDEventArgs)e).data;

            // IMIN response to rda command!
            if (rcvData.Length == (prefix_size + data_size + crlf_size))
            {
                // Bytes 0–3 hold the message code and bytes 4–56 the payload; the 2 trailing bytes
                // are not copied.
                byte[] msgCode = new byte[prefix_size];
                byte[] deviceData = new byte[data_size];
                Buffer.BlockCopy(rcvData, 0, msgCode, 0, prefix_size);
                Buffer.BlockCopy(rcvData, prefix_size, deviceData, 0, data_size);
                string txtMsgCode = Utils.ByteArrayToString(msgCode);
                string txtDeviceData = Utils.ByteArrayToString(deviceData);

                // Deserialize client info & update devices list
                if (txtMsgCode == "IMIN")
                {
                    // The 53-byte payload is laid onto TypeBoardInfo using its marshalled layout.
                    TypeBoardInfo item = this.DeserializeMsg(deviceData);
                    DeviceInfo newDevInfo = convertToDeviceInfoFormat(item);
                    // A reply from a device already in the list replaces the earlier entry for
                    // that IP.
                    this.devices[newDevInfo.IP.ToString()] = newDevInfo;
                    // The flag is set only after the entry is stored, so a poller that sees true
                    // can read devices[ip] straight away.
                    this.deviceInfoMessageRecieved[newDevInfo.IP.ToString()] = true;
                }

                // SETC response from rd command
                if (txtMsgCode == "SETC")
                {
                    // Any SETC frame of the right length sets this one flag, whichever device sent
                    // it, so only one update can be told apart at a time.
                    this.deviceUpdatedMessageRecieved = true;
                }
            }
        }
        #endregion

        #region Conversion functions
        /// <summary>
        /// Builds a DeviceInfo field by field from the raw struct, using the converter for MAC,
        /// ports, serial settings and firmware. Name, type and status are fixed values, because the
        /// payload does not carry them.
        /// </summary>
        private DeviceInfo convertToDeviceInfoFormat(TypeBoardInfo device)
        {
            DeviceInfo result = new DeviceInfo();
            result.MAC = _FC10EthCommOldDataConverter.byteToMACAddrConverter(device.MAC);
            // Only the byte value 1 maps to true; 0 or any other value maps to false. The same
            // rule applies to each ActiveMode.
            result.DHCP = device.DHCP == 1;
            result.IP = new IPAddress(device.IP);
            result.Subnet = new IPAddress(device.Subnet);
            result.Gateway = new IPAddress(device.Gateway);
            result.Port1.PortNumber = _FC10EthCommOldDataConverter.byteToPortNumberConverter(device.myport_1);
            result.Port2.PortNumber = _FC10EthCommOldDataConverter.byteToPortNumberConverter(device.myport_2);
            result.Port1.PeerIP = new IPAddress(device.peerip_1);
            result.Port2.PeerIP = new IPAddress(device.peerip_2);
            result.Port1.PeerPort = _FC10EthCommOldDataConverter.byteToPortNumberConverter(device.peerport_1);
            result.Port2.PeerPort = _FC10EthCommOldDataConverter.byteToPortNumberConverter(device.peerport_2);
            result.Port1.Speed = _FC10EthCommOldDataConverter.byteToPortSpeedConverter(device.speed_1);
            result.Port2.Speed = _FC10EthCommOldDataConverter.byteToPortSpeedConverter(device.speed_2);
            result.Port1.Databits = _FC10EthCommOldDataConverter.byteToDatabitsConverter(device.databit_1);
            result.Port2.Databits = _FC10EthCommOldDataConverter.byteToDatabitsConverter(device.databit_2);
            result.Port1.Parity = _FC10EthCommOldDataConverter.byteToParityConverter(device.parity_1);
            result.Port2.Parity = _FC10EthCommOldDataConverter.byteToParityConverter(device.parity_2);
            result.Port1.Stopbit = _FC10EthCommOldDataConverter.byteToStopbitConverter(device.stopbit_1);
            result.Port2.Stopbit = _FC10EthCommOldDataConverter.byteToStopbitConverter(device.stopbit_2);
            result.Port1.Flow = _FC10EthCommOldDataConverter.byteToFlowConverter(device.flow_1);
            result.Port2.Flow = _FC10EthCommOldDataConverter.byteToFlowConverter(device.flow_2);
            result.Port1.ActiveMode = device.active_mode_1 == 1;
            result.Port2.ActiveMode = device.active_mode_2 == 1;
            result.FirmwareVer = _FC10EthCommOldDataConverter.byteToFirmwareVersionConverter(device.firmware_ver);
            result.Name = "FC-10ETH";
            result.DeviceType = DeviceType.FC10ETH_OLD;
            result.DeviceStatus = Status.OK;

            return result;
        }
        /// <summary>
        /// Reverse of convertToDeviceInfoFormat, used to build the write command. Booleans become 1
        /// or 0, and IPv4 addresses become their 4 address bytes.
        /// </summary>
        private TypeBoardInfo convertToTypeBoardInfoFormat(DeviceInfo device)
        {
            TypeBoardInfo typeBoardInfo = new TypeBoardInfo();

            typeBoardInfo.MAC = _FC10EthCommOldDataConverter.dataMACAddrToByteConverter(device.MAC);
            typeBoardInfo.DHCP = (device.DHCP == true) ? (byte)1 : (byte)0;
            typeBoardInfo.IP = device.IP.GetAddressBytes();
            typeBoardInfo.Subnet = device.Subnet.GetAddressBytes();
            typeBoardInfo.Gateway = device.Gateway.GetAddressBytes();
            typeBoardInfo.myport_1 = _FC10EthCommOldDataConverter.dataPortNumberToByteConverter(device.Port1.PortNumber);
            typeBoardInfo.myport_2 = _FC10EthCommOldDataConverter.dataPortNumberToByteConverter(device.Port2.PortNumber);
            typeBoardInfo.peerip_1 = device.Port1.PeerIP.GetAddressBytes();
            typeBoardInfo.peerip_2 = device.Port2.PeerIP.GetAddressBytes();
            typeBoardInfo.peerport_1 = _FC10EthCommOldDataConverter.dataPortNumberToByteConverter(device.Port1.PeerPort);
            typeBoardInfo.peerport_2 = _FC10EthCommOldDataConverter.dataPortNumberToByteConverter(device.Port2.PeerPort);
            typeBoardInfo.speed_1 = _FC10EthCommOldDataConverter.dataPortSpeedToByteConverter(device.Port1.Speed);
            typeBoardInfo.speed_2 = _FC10EthCommOldDataConverter.dataPortSpeedToByteConverter(device.Port2.Speed);
            typeBoardInfo.databit_1 = _FC10EthCommOldDataConverter.dataDatabitsToByteConverter(device.Port1.Databits);
            typeBoardInfo.databit_2 = _FC10EthCommOldDataConverter.dataDatabitsToByteConverter(device.Port2.Databits);
            typeBoardInfo.parity_1 = _FC10EthCommOldDataConverter.dataParityToByteConverter(device.Port1.Parity);
            typeBoardInfo.parity_2 = _FC10EthCommOldDataConverter.dataParityToByteConverter(device.Port2.Parity);
            typeBoardInfo.stopbit_1 = _FC10EthCommOldDataConverter.dataStopbitToByteConverter(device.Port1.Stopbit);
            typeBoardInfo.stopbit_2 = _FC10EthCommOldDataConverter.dataStopbitToByteConverter(device.Port2.Stopbit);
            typeBoardInfo.flow_1 = _FC10EthCommOldDataConverter.dataFlowToByteConverter(device.Port1.Flow);
            typeBoardInfo.flow_2 = _FC10EthCommOldDataConverter.dataFlowToByteConverter(device.Port2.Flow);
            typeBoardInfo.active_mode_1 = (device.Port1.ActiveMode == true) ? (byte)1 : (byte)0;
            typeBoardInfo.active_mode_2 = (device.Port2.ActiveMode == true) ? (byte)1 : (byte)0;
            typeBoardInfo.firmware_ver = _FC10EthCommOldDataConverter.dataFirmwareVersionToByteConverter(device.FirmwareVer);

            // Both reserved fields are filled with two zero bytes so the marshalled struct has
            // fully defined contents.
            byte[] reserv_1 = { 0, 0 };
            typeBoardInfo.reserv_1 = reserv_1;

            byte[] reserv_2 = { 0, 0 };
            typeBoardInfo.reserv_2 = reserv_2;

            return typeBoardInfo;
        }
        #endregion

        #region Interface methods
        /// <summary>
        /// Procedure start search devices in network
        /// </summary>
        public void SearchDevices()
        {
            // Clearing first means devices that do not answer this search drop out of the list.
            this.devices.Clear();

            // The broadcast connection uses the same handler, so replies to the broadcast fill
            // devices.
            this.connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.RAW, this.broadcastIP, dataReceivedWithDetailsHandler, true);
            // If the broadcast cannot be sent, no timer starts and endDeviceSearch is never
            // raised.
            bool res = this.connManager.BroadcastString(ConnectionsManager.CONNECTION_TYPE.RAW, "rda \0\0");
            if (res == true)
            {
                // Wait timeout for devices response.
                Timer finishDevicesSearch = new Timer(4000);
                // Fires after 4000 ms and stops itself on its first tick, so the collection window
                // is one fixed interval.
                finishDevicesSearch.Elapsed += delegate(object sender, ElapsedEventArgs e)
                {
                    ((Timer)sender).Stop();

                    // Subscribers are told the search has ended before the per-device connections
                    // are created and sensing starts.
                    if (endDeviceSearch != null) endDeviceSearch(this);

                    // Create connection to each newly found device    
                    foreach (KeyValuePair<string, DeviceInfo> item in this.devices)
                    {
                        // Opens a connection for each IP collected during the window, so later
                        // commands can be sent to that device directly.
                        this.connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.RAW, item.Key, dataReceivedWithDetailsHandler, false);
                    }

                    Dictionary<string, Connection> connections = this.connManager.GetAllConnections();
                    // Sensing starts only now, after all discovered devices have connections, and
                    // uses the same request string as discovery.
                    devSensor.StartSensing(connections, "rda \0\0");
                    // Print connection table.
                    this.connManager.PrintConnectionsInfo();
                };
                finishDevicesSearch.Start();
            }
        }

        /// <summary>
        /// Update device settings.
        /// </summary>
        /// <param name="devInfoOld">devices information from previously found device</param>
        /// <param name="devInfoNew">new device information to be updated</param>
        public void UpdateDeviceConfigurations(DeviceInfo devInfoOld, DeviceInfo devInfoNew)
        {
            // The write is always sent to the device's current IP; the new IP matters only once
            // the device has confirmed the write.
            string oldDeviceIP = devInfoOld.IP.ToString();
            string newDeviceIP = devInfoNew.IP.ToString();
            bool needChangeIP = oldDeviceIP != newDeviceIP;

            TypeBoardInfo updatedDevice = this.convertToTypeBoardInfoFormat(devInfoNew);

            // IP change on device possible only with old type connection!!
            this.connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.RAW, oldDeviceIP, dataReceivedWithDetailsHandler, false);

            // The write command is "wda " followed by the first 53 bytes of the serialized struct.
            byte[] setCmd = new byte[prefix_size + data_size];
            byte[] setCmdBytes = Utils.StringToByteArray("wda ");
            byte[] updatedDeviceBytes = this.SerializeMessage(updatedDevice);
            Buffer.BlockCopy(setCmdBytes, 0, setCmd, 0, prefix_size);
            Buffer.BlockCopy(updatedDeviceBytes, 0, setCmd, prefix_size, data_size);

            // Reset before sending so a SETC from an earlier exchange is not taken as confirmation
            // of this one.
            deviceUpdatedMessageRecieved = false;

            if (this.connManager.SendBytesToConnectionByIP(oldDeviceIP, setCmd) == true)
            {
                // Wait timeout for device response.
                int timePassed = 0;
                // Ticks every UPDATED_ALL_CONF_CHECK_PERIOD ms; timePassed is captured by the
                // callback and grows by one period per unconfirmed tick.
                Timer waitResponseTimeOut = new Timer(UPDATED_ALL_CONF_CHECK_PERIOD);
                waitResponseTimeOut.Elapsed += delegate(object sender, ElapsedEventArgs e)
                {
                    // The confirmation check and the timeout count run only on ticks when
                    // deviceUpdateEnded has a subscriber.
                    if (deviceUpdateEnded != null)
                    {
                        if (deviceUpdatedMessageRecieved == true)
                        {
                            ((Timer)sender).Stop();

                            // Devicd IP needs change
                            if (needChangeIP == true)
                            {
                                // Sensing and the connection for the old IP are removed first.
                                // After a 2 s pause the device is reconnected at its new IP, added
                                // back to the sensor, and queried again.
                                this.devSensor.RemoveIP(oldDeviceIP);
                                this.connManager.CloseConnectionByIP(oldDeviceIP);
                                Thread.Sleep(2000);
                                this.connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.RAW, newDeviceIP, dataReceivedWithDetailsHandler, false);
                                this.devSensor.AddIP(newDeviceIP, this.connManager.GetConnectionByIP(newDeviceIP), "rda \0\0");
                                // Blocks this timer thread for up to DEVICE_INFO_REQUEST_TIMEOUT
                                // while it waits for the device to answer at its new address.
                                DeviceInfo? newDeviceInfo = GetDeviceInfo(newDeviceIP);
                                if (newDeviceInfo != null)
                                {
                                    // On success, subscribers get the configuration as read back
                                    // from the device rather than the requested one.
                                    this.deviceUpdateEnded(devInfoOld, (DeviceInfo)newDeviceInfo, DEVICE_UPDATE_STATUS.OK_IP_CHANGED);
                                }
                                else
                                {
                                    // The write was confirmed, but the device did not answer at
                                    // its new IP in time.
                                    this.deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.ERROR);
                                }
                            }
                            else  // Successful update
                            {
                                this.deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.OK);
                            }
                            return;
                        }

                        // Timeout for update process
                        timePassed += UPDATED_ALL_CONF_CHECK_PERIOD;
                        // An error is reported after UPDATED_ERROR / UPDATED_ALL_CONF_CHECK_PERIOD
                        // ticks with no SETC; if the division is not exact, it is reported on the
                        // tick after.
                        if (timePassed >= UPDATED_ERROR)
                        {
                            ((Timer)sender).Stop();
                            this.deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.ERROR);
                        }
                    }
                };
                waitResponseTimeOut.Start();
            }
        }

        // Convert typed struct to array of bytes
        private byte[] SerializeMessage(TypeBoardInfo msg)
        {
            // The buffer size comes from the struct's marshalled layout. The struct is copied into
            // unmanaged memory, then out to a managed array, and the unmanaged memory is freed.
            int size = Marshal.SizeOf(typeof(TypeBoardInfo));
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(msg, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        // Parse IMIN message data into typed struct.
        private TypeBoardInfo DeserializeMsg(byte[] data)
        {
            // Copies the marshalled size of TypeBoardInfo out of data, so data must hold at least
            // that many bytes.
            int size = Marshal.SizeOf(typeof(TypeBoardInfo));
            IntPtr ptrStruct = Marshal.AllocHGlobal(size);
            Marshal.Copy(data, 0, ptrStruct, size);
            TypeBoardInfo result = (TypeBoardInfo)Marshal.PtrToStructure(ptrStruct, typeof(TypeBoardInfo));
            Marshal.FreeHGlobal(ptrStruct);

            return result;
        }

        /// <summary>
        /// Close all connections and stop sensor.
        /// </summary>
        public void CloseAllConnections()
        {
            // The sensor is stopped before the connections close, so it no longer polls them while
            // they are being torn down.
            this.devSensor.StopSensing();
            this.connManager.CloseAllConnections();
        }

        // Get device info by sending get info command
        public DeviceInfo? GetDeviceInfo(string ipAddr)
        {
            // Synchronous query: the flag is reset, the request is sent, and the calling thread
            // then sleeps in DEVICE_INFO_RESPONSES_CHECK_PERIOD steps until the flag is set or the
            // deadline passes.
            this.deviceInfoMessageRecieved[ipAddr] = false;
            if (this.connManager.SendStringToConnectionByIP(ipAddr, "rda \0\0") == true)
            {
                DateTime waitResponseTimeOut = DateTime.Now.AddMilliseconds(DEVICE_INFO_REQUEST_TIMEOUT);
                while (waitResponseTimeOut > DateTime.Now)
                {
                    if (this.deviceInfoMessageRecieved[ipAddr] == true)
                    {
                        // Returns the entry the receive handler stored just before it set the
                        // flag.
                        return this.devices[ipAddr];
                    }
                    Thread.Sleep(DEVICE_INFO_RESPONSES_CHECK_PERIOD);
                }
            }
            // Null means either the send failed or no IMIN reply arrived before the deadline.
            return null;
        }


        /// <summary>
        /// Asynchronous version of GetDeviceInfo. The result is delivered through
        /// deviceInfoResponse from a timer thread instead of being returned.
        /// </summary>
        public void RequestDeviceInfo(string ipAddr)
        {
            if (this.connManager.SendStringToConnectionByIP(ipAddr, "rda \0\0") == true)
            {
                int timePassed = 0;
                this.deviceInfoMessageRecieved[ipAddr] = false;
                Timer waitResponseTimeOut = new Timer(DEVICE_INFO_RESPONSES_CHECK_PERIOD);
                waitResponseTimeOut.Elapsed += delegate(object sender, ElapsedEventArgs e)
                {
                    if (deviceInfoResponse != null)
                    {
                        if (this.deviceInfoMessageRecieved[ipAddr] == true)
                        {
                            ((Timer)sender).Stop();
                            // On success, the freshly stored entry for this IP is reported.
                            this.deviceInfoResponse(ipAddr, this.devices[ipAddr], DEVICE_INFO_REQUEST_STATUS.OK);
                            return;
                        }

                        // Timeout for response
                        timePassed += DEVICE_INFO_RESPONSES_CHECK_PERIOD;
                        if (timePassed >= DEVICE_INFO_REQUEST_TIMEOUT)
                        {
                            ((Timer)sender).Stop();
                            // On timeout, the last known entry is reported if there is one,
                            // otherwise an empty DeviceInfo, together with the TIME_OUT status.
                            this.deviceInfoResponse(ipAddr, this.devices.ContainsKey(ipAddr) ? this.devices[ipAddr] : new DeviceInfo(), DEVICE_INFO_REQUEST_STATUS.TIME_OUT);
                        }
                    }
                };
                waitResponseTimeOut.Start();
            }
        }

        /// <summary>
        /// Sensing for the IP is stopped before its connection is closed, the same order
        /// CloseAllConnections uses.
        /// </summary>
        public void CloseConnectionByIP(string ipAddr)
        {
            this.devSensor.StopSensingIP(ipAddr);
            this.connManager.CloseConnectionByIP(ipAddr);
        }
        #endregion
    }
}
