/*
 * Discovers devices by broadcasting a NET_IP query over a Protocol3000 connection. It then opens a
 * connection to each address that answers and asks it for its model name. For each device
 * reporting the expected model, it builds a DeviceInfo and requests the rest of its configuration
 * in one chain command. Every reply on every connection goes through
 * dataReceivedWithDetailsHandler, which fills the shared devices dictionary and marks the reply in
 * the response validator. The update and info-request methods first arm that validator with the
 * replies they expect, then send commands and poll it on a timer or a sleep loop until all replies
 * arrive or a timeout passes; the result is reported through events or a return value. When a
 * search window closes, a DeviceSensor can be started on the remaining connections to raise the
 * not-responding and responding-again events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SydaLia;
using System.Windows.Forms;
using SydaLia.Connections;
using System.Net;
using SydaLia.Protocols;
using System.Timers;
using System.Threading;
using Timer = System.Timers.Timer;


namespace FC10Eth_Control_Application.Controller
{
    public class FC10EthCommNew : FC10EthCommBase, IFC10EthComm
    {

        /// <summary>
        /// Each constant is a position in a UART_INFO parameter array: uart number, baud rate, data
        /// bits, parity, stop bits. Replies are read with these indices and commandUARTparameters
        /// builds setter arrays with them, so requests and replies share one layout.
        /// </summary>
        private const int param_uart_num = 0;
        private const int param_baudrate = 1;
        private const int param_data_bits = 2;
        private const int param_parity = 3;
        private const int param_stop_bit = 4;

        private ConnectionsManager connManager = new ConnectionsManager();
        private FC10EthCommNewResponseValidator responseValidator;
        /// <summary>
        /// Confirmed devices keyed by the IP string their replies came from. The reply handler
        /// creates and updates entries here, and DevicesList exposes this same instance.
        /// </summary>
        private Dictionary<string, DeviceInfo> devices = new Dictionary<string, DeviceInfo>();
        /// <summary>
        /// Holds every address reported in a NET_IP reply during the current search. It is checked
        /// so that a duplicate reply does not open a second connection or send a second MODEL_NAME
        /// query.
        /// </summary>
        private List<string> discoverdIPaddresses = new List<string>();
        /// <summary>
        /// Holds the discovered addresses whose MODEL_NAME reply matched. When the search window
        /// closes, addresses in the discovered list but not in this one have their connections
        /// closed.
        /// </summary>
        private List<string> FC10EthIPaddresses = new List<string>();

        private List<string> NotRelevantIPaddresses = new List<string>();
        private Protocol3000 protocol = new Protocol3000(false);
        /// <summary>
        /// Default destination for the discovery query; it is read each time SearchDevices opens
        /// its broadcast connection.
        /// </summary>
        private string broadcastIP = "255.255.255.255";
        /// <summary>
        /// When true, the end of a search hands the open connections to the sensor together with a
        /// HANDSHAKE command.
        /// </summary>
        private bool checkDevicePresense = true;

        private DeviceSensor devSensor;
        private bool ERROR_NO_FREE_UDP_SOCKETS;

        public event endDevicesSearchHandler endDeviceSearch;
        public event deviceUpdateEndedHandler deviceUpdateEnded;
        public event deviceCommunicationErrorHandler deviceCommunicationError;
        public event deviceRespondingAgainHandler deviceRespondingAgain;
        public event deviceInfoResponseHandler deviceInfoResponse;

        /// <summary>
        /// Changes take effect on the next call to SearchDevices, since the address is only read
        /// there.
        /// </summary>
        public string BroadcastIP
        {
            get
            {
                return broadcastIP;
            }
            set
            {
                broadcastIP = value;
            }
        }

        /// <summary>
        /// Read inside the search timer's handler, so changing it before the 4000 ms window ends
        /// still affects the current search.
        /// </summary>
        public bool CheckDevicePresense
        {
            get
            {
                return checkDevicePresense;
            }
            set
            {
                checkDevicePresense = value;
            }
        }

        /// <summary>
        /// The sensor's events are wired to this class's own events, so callers subscribe here. The
        /// sensor does nothing until StartSensing is called at the end of a search or AddIP after
        /// an IP change.
        /// </summary>
        public FC10EthCommNew()
        {
            responseValidator = new FC10EthCommNewResponseValidator();
            devSensor = new DeviceSensor(SENSE_REQUEST_INTERVAL, SENSE_MAX_SILENSE);
            devSensor.deviceNotResponding += new DeviceSensor.deviceNotRespondingHandler(devSensor_deviceNotResponding);
            devSensor.deviceRespondingAgain += new DeviceSensor.deviceRespondingAgainHandler(devSensor_deviceRespondingAgain);
        }

        /// <summary>
        /// Forwards the sensor event with only the address, dropping the connection; nothing
        /// happens when no one subscribes.
        /// </summary>
        private void devSensor_deviceRespondingAgain(string ipAddr, Connection connection)
        {
            if (deviceRespondingAgain != null)
                deviceRespondingAgain(ipAddr);
        }

        /// <summary>
        /// Reports a silent device as a NOT_RESPONDING communication error, keyed by its address.
        /// </summary>
        private void devSensor_deviceNotResponding(string ipAddr, Connection connection)
        {
            if (deviceCommunicationError != null)
                deviceCommunicationError(ipAddr, DEVICE_COMM_ERRORS.NOT_RESPONDING);
        }

        #region IFC10EthComm Members

        /// <summary>
        /// Returns at once; results arrive asynchronously through the reply handler. All search
        /// state is cleared first, so devices from a previous search disappear from DevicesList
        /// immediately. If the broadcast send fails, no timer starts and endDeviceSearch is not
        /// raised.
        /// </summary>
        public void SearchDevices()
        {
            devices.Clear();
            discoverdIPaddresses.Clear();
            FC10EthIPaddresses.Clear();
            // The broadcast connection uses the same reply handler, so NET_IP answers flow into
            // dataReceivedWithDetailsHandler like every other reply.
            connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.P3K, broadcastIP, dataReceivedWithDetailsHandler, true);
            bool sendRes = connManager.BroadcastString(ConnectionsManager.CONNECTION_TYPE.P3K, protocol.GetCommand("NET_IP", true, true));
            if (sendRes) // searching for device
            {
                // A 4000 ms collection window that fires once. The handler stops its own timer
                // first. System.Timers.Timer raises Elapsed on a thread-pool thread, so
                // endDeviceSearch subscribers run off the UI thread.
                Timer searchTimer = new Timer(4000);
                searchTimer.Elapsed += (sender1, e1) =>
                {
                    ((Timer)sender1).Stop();

                    // At this moment search is ended
                    if (endDeviceSearch != null)
                    {
                        // Raised before unmatched connections are closed and before sensing
                        // starts. At this point DevicesList holds every device that answered
                        // MODEL_NAME with the expected model within the window.
                        endDeviceSearch(this);
                    }

                    // IP list received indicates which devices are on the network.
                    // if IP isn't found at FC10ETH IP list it may be that its IP was found,
                    // but it didn't answer to MODEL_NAME command, so these IPs are not relevant
                    IEnumerable<string> notRelevantIPs = discoverdIPaddresses.Except(FC10EthIPaddresses);

                    // closed & removes irrelevant connections
                    foreach (string ip in notRelevantIPs)
                    {
                        // Each closed address had answered NET_IP but not MODEL_NAME with the
                        // expected model within the window.
                        connManager.CloseConnectionByIP(ip);
                    }

                    if (checkDevicePresense)
                    {
                        // The connections left after cleanup are passed to the sensor with the
                        // HANDSHAKE command it uses to check each device.
                        Dictionary<string, Connection> cls = connManager.GetAllConnections();
                        devSensor.StartSensing(cls, protocol.GetCommand("HANDSHAKE", true, true));
                    }

                    // print current connections table
                    connManager.PrintConnectionsInfo();
                };
                
                searchTimer.Start();
            }
        }

        /// <summary>
        /// Single entry point for replies from the broadcast connection and all per-device
        /// connections, branching on the reply type. response_id is the address the reply belongs
        /// to and is used as the dictionary key throughout.
        /// </summary>
        void dataReceivedWithDetailsHandler(object sender, EventArgs e)
        {
            // A direct cast, so any other EventArgs type raises InvalidCastException instead of
            // being ignored.
            Protocol3000.DataRecievedWithIDEventArgs eventArgs = (Protocol3000.DataRecievedWithIDEventArgs)e;

            string[] data = eventArgs.data;
            string type = eventArgs.type;
            int response_kid = eventArgs.kid;
            string response_id = eventArgs.id;

            // Replies without data fields are dropped before any branch, so none of them marks the
            // validator.
            if (data == null || data.Length == 0)
            {
                return;
            }

            // Error replies are not stored. Only one whose first field contains 017 and whose
            // third field is FC-10-ETH is reported, with the second field used as the device
            // address.
            if (type == "ERROR")
            {
                if (data[0].Contains("017"))
                {
                    if (deviceCommunicationError != null && data.Length > 2 && data[2] == "FC-10-ETH")
                    {
                        deviceCommunicationError(data[1], DEVICE_COMM_ERRORS.NO_FREE_UDP_SOCK);
                    }
                }
                return;
            }
            if (type == "NET_IP") // IP addresses answer
            {
                Console.WriteLine("dataReceivedWithDetailsHandler: type = NET_IP, IP = " + response_id);


                // validate response
                responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.IP, response_id);

                string ip = convertToStandardIP(data[0]);
                if (ip == null)
                {
                    return;
                }

                // The first NET_IP reply per address opens a dedicated connection and sends
                // MODEL_NAME. The answer returns here as a MODEL_NAME reply, with response_id set
                // to that address.
                if (!discoverdIPaddresses.Contains(ip))
                {
                    discoverdIPaddresses.Add(ip);
                    connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.P3K, ip, dataReceivedWithDetailsHandler);
                    connManager.SendStringToConnectionByIP(ip, protocol.GetCommand("MODEL_NAME", true, true));
                    
                }

            }
            else if (type == "MODEL_NAME") // model name answer
            {
                Console.WriteLine("dataReceivedWithDetailsHandler: type = MODEL_NAME, IP = " + response_id);

            
                // The reply is marked received whatever model it names, so a waiting GetDeviceInfo
                // counts the Model reply even when the model does not match.
                responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Model, response_id);

                // Only the exact text FC-10ETH creates a record. A repeated answer from a known
                // address is ignored, so full info is requested once per device per search.
                if (data[0] == "FC-10ETH" && !devices.ContainsKey(response_id))
                {
                    FC10EthIPaddresses.Add(response_id);

                    // Starting record: status OK, passive ports with a zeroed peer address.
                    // UNIT_NAME, UART_INFO and NET_PORT replies later overwrite the name and port
                    // settings.
                    DeviceInfo newFC10ETH = new DeviceInfo();
                    newFC10ETH.IP = IPAddress.Parse(response_id);
                    newFC10ETH.Name = "Telvilor FC-10ETH";
                    newFC10ETH.DeviceType = DeviceType.FC10ETH_NEW;
                    newFC10ETH.DeviceStatus = Status.OK;
                    PortInfo Port = new PortInfo();
                    Port.ActiveMode = false;
                    Port.PeerIP = new IPAddress(new byte[4]);
                    newFC10ETH.Port1 = newFC10ETH.Port2 = Port;
                    devices.Add(response_id, newFC10ETH);

                    // Requesting the full configuration only after the model check keeps the
                    // getter chain away from devices that were not matched.
                    requestFC10ETHInfo(response_id);

                    
                }
            }
            else
            {
                // Every other reply type is accepted only from an address already confirmed by a
                // matching MODEL_NAME reply.
                if (!devices.ContainsKey(response_id)) return;
                
                DeviceInfo device = devices[response_id];

                if (type == "NET_MAC")
                {
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.MAC, response_id);
                    // Normalised to upper case with colons, e.g. aa-bb-cc-dd-ee-ff becomes
                    // AA:BB:CC:DD:EE:FF.
                    device.MAC = data[0].ToUpper().Replace('-', ':');
                }
                if (type == "NET_GATEWAY")
                {
                    // A malformed gateway returns before the validator is marked, so a waiting
                    // update or info request keeps waiting until its timeout.
                    string gateway = convertToStandardIP(data[0]);
                    if (gateway == null)
                    {
                        return;
                    }
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Gateway, response_id);
                    device.Gateway = IPAddress.Parse(gateway);
                }
                if (type == "NET_MASK")
                {
                    string subnet = convertToStandardIP(data[0]);
                    if (subnet == null)
                    {
                        return;
                    }
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Subnet, response_id);
                    device.Subnet = IPAddress.Parse(subnet);
                }
                if (type == "NET_DHCP")
                {
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.DHCP, response_id);
                    // Any value other than the exact text 0 counts as DHCP enabled.
                    device.DHCP = data[0] != "0";
                }
                if (type == "UNIT_VERSION")
                {
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.VERSION, response_id);
                    device.FirmwareVer = data[0];
                }
                if (type == "UNIT_NAME")
                {
                    responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Name, response_id);
                    device.Name = data[0];
                }
                if (type == "UART_INFO")
                {
                    int speed, databits, stopbit;
                    // The reply must have all five fields, with numeric baud rate, data bits and
                    // stop bits, or it is dropped without marking UART1 or UART2.
                    if (data.Length < 5 ||
                        !int.TryParse(data[param_baudrate], out speed) ||
                        !int.TryParse(data[param_data_bits], out databits) ||
                        !int.TryParse(data[param_stop_bit], out stopbit))
                    {
                        return;
                    }
                    PortInfo pi;
                    // Any UART number other than 1 reads Port2's settings, but only the numbers 1
                    // and 2 are stored and marked below.
                    if (data[param_uart_num] == "1")
                    {
                        pi = device.Port1;
                    }
                    else
                    {
                        pi = device.Port2;
                    }
                    pi.Speed = speed;
                    pi.Stopbit = stopbit;
                    pi.Databits = databits;
                    // Converts the device's parity letter to the name used in DeviceInfo; an
                    // unknown letter becomes an empty string.
                    pi.Parity = parityParameterToDeviceInfo(data[param_parity]);
                    pi.Stopbit = stopbit;
                    if (data[param_uart_num] == "1")
                    {
                        // validate response
                        responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART1, response_id);

                        device.Port1 = pi;
                    }
                    else if (data[param_uart_num] == "2")
                    {
                        // validate response
                        responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART2, response_id);

                        device.Port2 = pi;
                    }
                }
                if (type == "NET_PORT")
                {
                    int portNumber;
                    // Expected fields are the protocol (TCP, any case), the port index and the
                    // port number. For example, TCP,2,5000 sets Port2.PortNumber to 5000 and marks
                    // Port2.
                    if (data.Length > 2 && data[0].ToUpper() == "TCP" && int.TryParse(data[2], out portNumber))
                    {
                        if (data[1] == "1")
                        {
                            // validate response
                            responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port1, response_id);

                            device.Port1.PortNumber = portNumber;
                        }
                        else if (data[1] == "2")
                        {
                            // validate response
                            responseValidator.SetResponseRecieved(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port2, response_id);

                            device.Port2.PortNumber = portNumber;
                        }
                    }
                }
                // Stores the record under the same key after whichever field branch ran. Branches
                // that return early for bad input skip this store.
                devices[response_id] = device;
            }
        }

        private void requestFC10ETHInfo(string ipAddr)
        {
            /*
             * Create Chain command to learn all the needed information:
             * - UNIT_VERSION
             * - UNIT_NAME
             * - NET_MAC
             * - NET_GATEWAY
             * - NET_MASK
             * - NET_DHCP
             * - UART_INFO (x2)
             * - NET_PORT (x2)
             * 
             * all of these commands are getters
             * 
             */
            string[] commands = new string[] { "UNIT_VERSION", "UNIT_NAME", "NET_MAC", "NET_GATEWAY", "NET_MASK", "NET_DHCP", "UART_INFO", "UART_INFO", "NET_PORT", "NET_PORT" };
            // One parameter slot per command; slots left null are the getters that take no
            // parameters. Indices 6 to 9 must stay aligned with the two UART_INFO and two NET_PORT
            // entries: UART 1 and 2, then TCP port 1 and 2.
            string[][] parameters = new string[commands.Length][];
            parameters[6] = new string[1];
            parameters[6][0] = "1";
            parameters[7] = new string[1];
            parameters[7][0] = "2";
            parameters[8] = new string[2];
            parameters[8][0] = "TCP";
            parameters[8][1] = "1";
            parameters[9] = new string[2];
            parameters[9][0] = "TCP";
            parameters[9][1] = "2";
            // One message carries all ten getters, and dataReceivedWithDetailsHandler handles the
            // replies type by type.
            connManager.SendStringToConnectionByIP(ipAddr, protocol.GetChainCommand(commands, parameters, true));
        }

        /// <summary>
        /// Matching is case-insensitive, so n and N both give None. Any other letter gives an empty
        /// string. commandUARTparameters performs the reverse mapping when building setters.
        /// </summary>
        private string parityParameterToDeviceInfo(string parameter)
        {
            parameter = parameter.ToUpper();
            if (parameter == "N")
            {
                return "None";
            }
            if (parameter == "E")
            {
                return "Even";
            }
            if (parameter == "O")
            {
                return "Odd";
            }
            if (parameter == "M")
            {
                return "Mark";
            }
            if (parameter == "S")
            {
                return "Space";
            }
            return "";
        }

        /// <summary>
        /// Returns the live dictionary that the reply handler keeps changing, not a snapshot.
        /// </summary>
        public Dictionary<string, DeviceInfo> DevicesList
        {
            get
            {
                return devices;
            }
        }

        /// <summary>
        /// Builds one chain command with a setter only for each field that differs between the two
        /// records, arms the validator with the matching replies, and returns at once. The outcome
        /// arrives through deviceUpdateEnded.
        /// </summary>
        public void UpdateDeviceConfigurations(DeviceInfo devInfoOld, DeviceInfo devInfoNew)
        {
            string oldDeviceIP = devInfoOld.IP.ToString();
            string newDeviceIP = devInfoNew.IP.ToString();

            // Clears expectations left by an earlier request and keys this exchange to the old
            // address, which is where the chain is sent.
            responseValidator.ClearAllWaited();
            responseValidator.StartWait(devInfoOld.IP.ToString(), FC10EthCommNewResponseValidator.ReasonWait.DEVICE_CONF_UPDATE);

            bool needChangeIP = oldDeviceIP != newDeviceIP;

            // 1. prepare chain command

            List<string> commands = new List<string>();
            List<string[]> parameters = new List<string[]>();
            // Device name changed
            if (devInfoOld.Name != devInfoNew.Name)
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Name);
                commands.Add("UNIT_NAME");
                parameters.Add(new string[] { devInfoNew.Name });
            }

            // Gateway address changed
            if (devInfoOld.Gateway.ToString() != devInfoNew.Gateway.ToString())
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Gateway);
                commands.Add("NET_GATEWAY");
                parameters.Add(new string[] { devInfoNew.Gateway.ToString() });
            }

            // SubnetMask address changed
            if (devInfoOld.Subnet.ToString() != devInfoNew.Subnet.ToString())
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Subnet);

                commands.Add("NET_MASK");
                parameters.Add(new string[] { devInfoNew.Subnet.ToString() });
            }

            // DHCP changed
            if (devInfoOld.DHCP != devInfoNew.DHCP)
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.DHCP);

                commands.Add("NET_DHCP");
                // DHCP is sent as 1 or 0, matching how the reply handler reads it back.
                parameters.Add(new string[] { (devInfoNew.DHCP ? "1" : "0") });
            }

            // Port1 configuration changed
            if (devInfoOld.Port1.Databits != devInfoNew.Port1.Databits ||
                devInfoOld.Port1.Parity != devInfoNew.Port1.Parity ||
                devInfoOld.Port1.Speed != devInfoNew.Port1.Speed ||
                devInfoOld.Port1.Stopbit != devInfoNew.Port1.Stopbit)
            {
                // Any of the four serial fields differing causes all four to be resent for UART 1
                // in one UART_INFO setter.
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART1);

                string[] uart1Config = commandUARTparameters(1, devInfoNew.Port1.Speed, devInfoNew.Port1.Databits,
                                                           devInfoNew.Port1.Parity, devInfoNew.Port1.Stopbit);
                commands.Add("UART_INFO");
                parameters.Add(uart1Config);
            }

            // Port2 configuration changed
            if (devInfoOld.Port2.Databits != devInfoNew.Port2.Databits ||
                devInfoOld.Port2.Parity != devInfoNew.Port2.Parity ||
                devInfoOld.Port2.Speed != devInfoNew.Port2.Speed ||
                devInfoOld.Port2.Stopbit != devInfoNew.Port2.Stopbit)
            {
                // The same rule applies to UART 2, with the index 2 as the first parameter.
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART2);

                string[] uart2Config = commandUARTparameters(2, devInfoNew.Port2.Speed, devInfoNew.Port2.Databits,
                                                           devInfoNew.Port2.Parity, devInfoNew.Port2.Stopbit);
                commands.Add("UART_INFO");
                parameters.Add(uart2Config);
            }

            // Port1 PortNumber changed
            if (devInfoOld.Port1.PortNumber != devInfoNew.Port1.PortNumber)
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port1);

                commands.Add("NET_PORT");
                // Sent with the same TCP, index, number layout that the NET_PORT reply branch
                // parses.
                parameters.Add(new string[] { "TCP", "1", devInfoNew.Port1.PortNumber.ToString() });
            }

            // Port2 PortNumber changed
            if (devInfoOld.Port2.PortNumber != devInfoNew.Port2.PortNumber)
            {
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port2);

                commands.Add("NET_PORT");
                parameters.Add(new string[] { "TCP", "2", devInfoNew.Port2.PortNumber.ToString() });
            }


            // IP value changed - add to the end of the commands sequence
            if (needChangeIP)
            {
                // Adding NET_IP last means every other setter precedes the address change within
                // the chain sent to the old address.
                responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.IP);

                commands.Add("NET_IP");
                parameters.Add(new string[] { devInfoNew.IP.ToString() });
            }

            string[] commandsArr = commands.ToArray();
            string[][] parametersArr = parameters.ToArray();

            // The whole chain travels over the existing connection for the old address; replies
            // are marked by the reply handler as they arrive.
            connManager.SendStringToConnectionByIP(oldDeviceIP, protocol.GetChainCommand(commandsArr, parametersArr, false));

            // 2. See what happens next
            int timePassed = 0;
            // Polls the validator every UPDATED_ALL_CONF_CHECK_PERIOD ms. timePassed counts
            // unsuccessful ticks; for example, with a 500 ms period and a 5000 ms limit, the tenth
            // unsuccessful tick reports ERROR.
            Timer updateTimer = new Timer(UPDATED_ALL_CONF_CHECK_PERIOD);
            updateTimer.Elapsed += (sender, e) =>
            {
                // Checks and timeout counting happen only while deviceUpdateEnded has a
                // subscriber.
                if (deviceUpdateEnded != null)
                {
                    if (responseValidator.AreAllRecieved())
                    {
                        ((Timer)sender).Stop();

                        // After an address change, the sensor entry and connection for the old
                        // address are removed before a connection to the new address is opened and
                        // registered with the sensor. That order lets GetDeviceInfo below query
                        // the device at its new address.
                        if (needChangeIP)
                        {
                            // Update connection table
                            devSensor.RemoveIP(oldDeviceIP);
                            connManager.CloseConnectionByIP(oldDeviceIP);
                            connManager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.P3K, newDeviceIP, dataReceivedWithDetailsHandler);
                            devSensor.AddIP(newDeviceIP, connManager.GetConnectionByIP(newDeviceIP), protocol.GetCommand("HANDSHAKE", true, true));
   
                            // IP changed, update UI and DevInfo
                            Console.WriteLine("VALIDATORRRRR SAID ITS ALL OK, LETS UPDATE THE DEV INFO");
                            // GetDeviceInfo blocks this timer thread for up to
                            // DEVICE_INFO_REQUEST_TIMEOUT and rearms the shared validator. Its
                            // MODEL_NAME query makes the handler create a record under the new
                            // address, and that record is what it returns.
                            DeviceInfo? devInfo = GetDeviceInfo(newDeviceIP);
                            if (devInfo != null)
                            {
                                deviceUpdateEnded(devInfoOld, (DeviceInfo)devInfo, DEVICE_UPDATE_STATUS.OK_IP_CHANGED);
                            }
                            else // error
                            {
                                // A null result means the device at the new address did not answer
                                // every expected reply in time, so the update is reported as
                                // failed.
                                deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.ERROR);
                            }
                        }
                        else // user configuration changed
                        {
                            // No reconnection is needed when the address is unchanged, so the
                            // caller's new record is reported as applied.
                            deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.OK);
                        }
                    }
                    else // still didn't receive all responses
                    {
                        timePassed += UPDATED_ALL_CONF_CHECK_PERIOD;
                        // Reports ERROR once the accumulated wait reaches UPDATED_ERROR, with the
                        // new record passed back unchanged.
                        if (timePassed >= UPDATED_ERROR) // timeout
                        {
                            ((Timer)sender).Stop();
                            deviceUpdateEnded(devInfoOld, devInfoNew, DEVICE_UPDATE_STATUS.ERROR);
                        }
                    }
                }
            };
            updateTimer.Start();

            

        }


        /// <summary>
        /// Builds the five UART_INFO setter fields in the reply layout. For example, (1, 9600, 8,
        /// "None", 1) gives 1, 9600, 8, N, 1. A parity name it does not recognise is sent
        /// unchanged.
        /// </summary>
        private string[] commandUARTparameters(int uartIndex, int baudRate, int databit, string parity, int stopbit)
        {
            string[] result = new string[5];
            result[param_uart_num] = uartIndex.ToString();
            result[param_baudrate] = baudRate.ToString();
            result[param_data_bits] = databit.ToString();
            if (parity == "None")
            {
                parity = "N";
            }
            else if (parity == "Odd")
            {
                parity = "O";
            }
            else if (parity == "Even")
            {
                parity = "E";
            }
            else if (parity == "Mark")
            {
                parity = "M";
            }
            else if (parity == "Space")
            {
                parity = "S";
            }
            result[param_parity] = parity;
            result[param_stop_bit] = stopbit.ToString();
            return result;
        }

        /// <summary>
        /// Sensing stops first, then every connection held by the manager is closed. The devices
        /// dictionary is left as it is.
        /// </summary>
        public void CloseAllConnections()
        {
            devSensor.StopSensing();
            connManager.CloseAllConnections();
        }

       

        private string convertToStandardIP(string ip)
        {
            if (ip == null)
            {
                return null;
            }
            string[] ipArr = ip.Split('.');
            if (ipArr.Length < 4)
            {
                return null;
            }
            string newIP = "";
            for (int i = 0; i < 4; i++)
            {
                int octet;
                if (!int.TryParse(ipArr[i], out octet) || octet < 0 || octet > 255)
                {
                    return null;
                }
                newIP += octet.ToString() + ".";
            }
            // Drops the trailing dot left by the loop.
            return newIP.Substring(0, newIP.Length - 1);
        }

        /// <summary>
        /// Blocking form of RequestDeviceInfo. It arms ten expected replies: the model plus nine
        /// configuration fields, with UNIT_VERSION requested but not awaited. It then sends
        /// MODEL_NAME and the getter chain, and checks every DEVICE_INFO_RESPONSES_CHECK_PERIOD ms
        /// until all replies arrive or DEVICE_INFO_REQUEST_TIMEOUT passes.
        /// </summary>
        public DeviceInfo? GetDeviceInfo(string ipAddr)
        {
            responseValidator.ClearAllWaited();
            responseValidator.StartWait(ipAddr, FC10EthCommNewResponseValidator.ReasonWait.REQUEST_DEVICE_INFO);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.DHCP);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Gateway);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Name);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port1);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port2);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Subnet);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART1);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART2);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.MAC);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Model);
            if (connManager.SendStringToConnectionByIP(ipAddr,
                protocol.GetCommand("MODEL_NAME", true, true)))
            {
                requestFC10ETHInfo(ipAddr);

                // wait for complete info (or timeout)
                DateTime timeStopWaiting = DateTime.Now.AddMilliseconds(DEVICE_INFO_REQUEST_TIMEOUT);
                while (timeStopWaiting > DateTime.Now)
                {
                    if (responseValidator.AreAllRecieved()) // device answered and all information exists
                    {
                        // Returns the record the reply handler filled for this address once every
                        // armed reply has been marked.
                        return devices[ipAddr];
                    }
                    else
                    {
                        Thread.Sleep(DEVICE_INFO_RESPONSES_CHECK_PERIOD);
                    }
                }

            }
            // Reached when the MODEL_NAME send fails or the deadline passes with replies still
            // missing.
            return null; // error happened: communication didn't succeed or timeout
        }

        /// <summary>
        /// Non-blocking counterpart of GetDeviceInfo, with the same ten expected replies. The
        /// result arrives through deviceInfoResponse from a timer thread. If the MODEL_NAME send
        /// fails, no timer starts and no event is raised.
        /// </summary>
        public void RequestDeviceInfo(string ipAddr)
        {
            responseValidator.ClearAllWaited();
            responseValidator.StartWait(ipAddr, FC10EthCommNewResponseValidator.ReasonWait.REQUEST_DEVICE_INFO);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.DHCP);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Gateway);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Name);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port1);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Port2);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Subnet);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART1);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.UART2);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.MAC);
            responseValidator.SetResponseWait(FC10EthCommNewResponseValidator.FC10EthNewResponses.Model);
            if (connManager.SendStringToConnectionByIP(ipAddr,
                protocol.GetCommand("MODEL_NAME", true, true)))
            {
                requestFC10ETHInfo(ipAddr);
                int timePassed = 0;
                Timer updateTimer = new Timer(DEVICE_INFO_RESPONSES_CHECK_PERIOD);
                updateTimer.Elapsed += (sender, e) =>
                {
                    // Checks and timeout counting happen only while deviceInfoResponse has a
                    // subscriber.
                    if (deviceInfoResponse != null)
                    {
                        if (responseValidator.AreAllRecieved())
                        {
                            ((Timer)sender).Stop();
                            deviceInfoResponse(ipAddr, devices[ipAddr], DEVICE_INFO_REQUEST_STATUS.OK);
                        }
                        else // still didn't receive all responses
                        {
                            timePassed += DEVICE_INFO_RESPONSES_CHECK_PERIOD;
                            if (timePassed >= DEVICE_INFO_REQUEST_TIMEOUT) // timeout
                            {
                                ((Timer)sender).Stop();
                                // On timeout, a partly filled record is passed when the address is
                                // known; otherwise an empty DeviceInfo is passed.
                                deviceInfoResponse(ipAddr, devices.ContainsKey(ipAddr) ? devices[ipAddr] : new DeviceInfo(), DEVICE_INFO_REQUEST_STATUS.TIME_OUT);
                            }
                        }
                    }
                };
                updateTimer.Start();
            }
        }

        /// <summary>
        /// Removes the address from sensing before closing its connection, and keeps its entry in
        /// devices.
        /// </summary>
        public void CloseConnectionByIP(string ipAddr)
        {
            devSensor.StopSensingIP(ipAddr);
            connManager.CloseConnectionByIP(ipAddr);
        }

        #endregion
    }
}
