/*
 * Keeps one UDP connection per device IP address and at most one broadcast connection per protocol
 * type, and routes sends, closes and lookups through them. AddNewConnection builds each
 * connection: getLocalPort picks the local port, a protocol object is chosen by type, and
 * connection parameters point at the device. Broadcast connections try to reuse a local port saved
 * in user settings, and store the port they end up with so later runs can bind to it again. Lookup
 * failures come back as null, and send or close calls then return false instead of throwing.
 */
using SydaLia.Connections;
using SydaLia.Parameters;
using SydaLia.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace FC10Eth_Control_Application.Controller
{
    class ConnectionsManager
    {
        public enum CONNECTION_TYPE { P3K, RAW };

        /// <summary>
        /// Device connections keyed by the trimmed IP string passed to AddNewConnection; a second
        /// add for the same IP is ignored.
        /// </summary>
        Dictionary<string, Connection> connectionsDict = new Dictionary<string, Connection>();
        /// <summary>
        /// Broadcast connections keyed by protocol type, so each type has at most one broadcast
        /// connection whatever address it was created with.
        /// </summary>
        Dictionary<CONNECTION_TYPE, Connection> broadcastConnectionsDict = new Dictionary<CONNECTION_TYPE, Connection>();
        Dictionary<CONNECTION_TYPE, int> broadcastLocalPorts = new Dictionary<CONNECTION_TYPE, int>();

        /// <summary>
        /// Settings hold -1 when no port was saved, and a saved port already held by an active UDP
        /// listener counts as -1. Non-broadcast connections, and broadcasts with no usable port,
        /// get LocalPort 0 with auto-assignment. For example, a broadcast RAW connection with a
        /// stored 52000 that no listener holds binds to 52000.
        /// </summary>
        private void getLocalPort(CONNECTION_TYPE connType, ref ConnectionUDP connection, bool isBroadcast)
        {
            int portNumber = -1;
            if (connType == CONNECTION_TYPE.P3K)
                portNumber = Properties.Settings.Default.broadcastLocalPortFC10ETHnew;
            else if (connType == CONNECTION_TYPE.RAW)
                portNumber = Properties.Settings.Default.broadcastLocalPortFC10ETHold;

            if (portNumber != -1)
            {
                if (checkIfLocalPortIsUsed(portNumber))
                    portNumber = -1;
            }

            if ((!isBroadcast) || (isBroadcast && (portNumber == -1)))
            {
                connection.LocalPort = 0;
                connection.AutoAssignLocalPort = true;
            }
            else if ((isBroadcast && portNumber != -1))
            {
                connection.LocalPort = portNumber;
                connection.AutoAssignLocalPort = false;
            }

            //Network card IP address assignment
            if (Properties.Settings.Default.networkCardAddress != "Auto")
                connection.LocalIPAddress = IPAddress.Parse(Properties.Settings.Default.networkCardAddress);
        }

        /// <summary>
        /// Persists the port the broadcast connection was given so the next getLocalPort call for
        /// this type can reuse it, and Save writes it to user settings at once.
        /// </summary>
        private void setBroadcastLocalPort(CONNECTION_TYPE connType, ConnectionUDP connection)
        {
            if (connType == CONNECTION_TYPE.P3K)
                Properties.Settings.Default.broadcastLocalPortFC10ETHnew = connection.getAssignedLocalPort();
            else if (connType == CONNECTION_TYPE.RAW)
                Properties.Settings.Default.broadcastLocalPortFC10ETHold = connection.getAssignedLocalPort();
            Properties.Settings.Default.Save();
        }

        //Add a new UDP Connection to the dictionary (List) of connections
        public void AddNewConnection(CONNECTION_TYPE connType, string ipAddr, EventHandler rcvDataHandler, bool isBroadcast = false)
        {
            ipAddr = ipAddr.Trim();
            Connection con;
            // The broadcast check is by type only, so ipAddr plays no part in detecting a
            // duplicate broadcast connection.
            bool isNewBroadcastConn = isBroadcast && (!broadcastConnectionsDict.TryGetValue(connType, out con));
            bool isNewConnection = !isBroadcast && (!connectionsDict.ContainsKey(ipAddr));

            if (isNewConnection || isNewBroadcastConn)
            {
                ConnectionUDP connection = new ConnectionUDP();
                Protocol protocol = null;
                ConnectionParamsUDP parms = new ConnectionParamsUDP();
                // Only a connection that is both broadcast and new may reuse the saved port; every
                // other connection is auto-assigned.
                getLocalPort(connType, ref connection, isNewBroadcastConn);
                if (connType == CONNECTION_TYPE.RAW)
                {
                    protocol = new ProtocolRawData();
                    protocol.data_type = SydaLia.Protocols.Protocol.DATA_TYPE.READ_BYTES;
                    if (rcvDataHandler != null)
                        ((ProtocolRawData)protocol).dataReceivedWithID += new EventHandler<ProtocolRawData.DataRecievedWithIDEventArgs>(rcvDataHandler);
                    Console.WriteLine("AddNewConnection:  ((ProtocolRawData)protocol).dataReceivedWithID += new EventHandler<ProtocolRawData.DataRecievedWithIDEventArgs>(rcvDataHandler);");

                    parms.port = 1460; // Device Port
                    ((ProtocolRawData)protocol).IDforRecieveDataHandler = ipAddr; // Device IP address
                }
                else if (connType == CONNECTION_TYPE.P3K)
                {
                    protocol = new Protocol3000(false);
                    protocol.data_type = Protocol.DATA_TYPE.READ_LINE;
                    ((Protocol3000)protocol).dataReceivedWithID += new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(rcvDataHandler);
                    Console.WriteLine("AddNewConnection:   ((Protocol3000)protocol).dataReceivedWithID += new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(rcvDataHandler);");

                    parms.port = 50000; // Device Port                     
                    ((Protocol3000)protocol).IDforRecieveDataHandler = ipAddr; // Device IP address
                }
                parms.hasReceiveThread = true;
                parms.connection_type = SydaLia.Parameters.CONNECTION_TYPE.UDP;
                // Throws on a malformed address, after the protocol and handler are set up but
                // before anything is added to a dictionary.
                parms.ipAddress = IPAddress.Parse(ipAddr);

                connection.addConnectionParams(parms);
                connection.protocol = protocol;
                // This connect CALL is UNCESSARY either way UDP do not check if the device is connect or not.
                connection.Connect();

                // add connection to dictionary (list)
                if (isNewBroadcastConn)
                {
                    // Runs after Connect, so an auto-assigned port can be read back and saved for
                    // reuse next time.
                    setBroadcastLocalPort(connType, connection);
                    broadcastConnectionsDict.Add(connType, connection);
                }
                else
                {
                    connectionsDict.Add(ipAddr, connection);
                }
                Console.WriteLine("AddNewConnection(...): connType=" + connType + " , ipAddr=" + ipAddr + ", port=" + ((ConnectionParamsUDP)connection.getConnectionParams()).port + " , isBroadcast=" + isBroadcast);
            }
        }

        /// <summary>
        /// The entry is removed even when it is not connected. Returns true only if a connection
        /// existed and was still connected, and then disconnects it. Broadcast connections are not
        /// touched here.
        /// </summary>
        public bool CloseConnectionByIP(string ipAddr)
        {
            Console.WriteLine("#### ConnectionManager : CloseConnectionByIP : Closing IP : " + ipAddr + " ####");
            Connection con = GetConnectionByIP(ipAddr);

            if (connectionsDict.ContainsKey(ipAddr))
                connectionsDict.Remove(ipAddr);

            if (con != null)
            {
                if (con.isConnected())
                {
                    con.Disconnect(); // with UDP not really needed
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disconnects every device and broadcast connection, then empties both dictionaries, so
        /// the same IPs and types can be added again afterwards.
        /// </summary>
        public void CloseAllConnections()
        {
            foreach (KeyValuePair<String, Connection> con in connectionsDict)
            {
                con.Value.Disconnect();
            }
            connectionsDict.Clear();

            foreach (KeyValuePair<CONNECTION_TYPE, Connection> con in broadcastConnectionsDict)
            {
                con.Value.Disconnect();
            }
            broadcastConnectionsDict.Clear();
        }

        public Connection GetConnectionByIP(string ipAddr)
        {
            Connection con = null;
            try
            {
                // The indexer throws on a missing key, and the catch turns that into a null
                // result.
                con = connectionsDict[ipAddr];
            }
            catch (Exception)
            {
            }
            return con;
        }

        public Connection GetBroadcastConnectionByType(CONNECTION_TYPE connType)
        {
            Connection con = null;
            try
            {
                con = broadcastConnectionsDict[connType];
            }
            catch (Exception)
            {
            }
            return con;
        }

        /// <summary>
        /// Returns false, sending nothing, when the IP has no connection or it reports not
        /// connected.
        /// </summary>
        public bool SendStringToConnectionByIP(string ipAddr, string str)
        {
            Connection con = GetConnectionByIP(ipAddr);
            if (con != null)
            {
                if (con.isConnected())
                {
                    con.Send(str);
                    return true;
                }
            }
            return false;
        }

        public bool SendBytesToConnectionByIP(string ipAddr, byte[] bytes)
        {
            Connection con = GetConnectionByIP(ipAddr);
            if (con != null)
            {
                if (con.isConnected())
                {
                    con.Send(bytes);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// TryGetValue leaves con null for a type with no broadcast connection, which ends in
        /// false.
        /// </summary>
        public bool BroadcastString(CONNECTION_TYPE connType, string str)
        {
            Connection con;
            broadcastConnectionsDict.TryGetValue(connType, out con);
            if (con != null)
            {
                if (con.isConnected())
                {
                    con.Send(str);
                    return true;
                }
            }
            return false;
        }

        public bool BroadcastBytes(CONNECTION_TYPE connType, byte[] bytes)
        {
            Connection con;
            broadcastConnectionsDict.TryGetValue(connType, out con);
            if (con != null)
            {
                if (con.isConnected())
                {
                    con.Send(bytes);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks device connections only; broadcast connections are not found by IP.
        /// </summary>
        public bool CheckIfConnected(string ipAddr)
        {
            Connection con = GetConnectionByIP(ipAddr);
            return (con != null && (con.isConnected()));
        }

        public Dictionary<string, Connection> GetAllConnections()
        {
            // Returns the live dictionary rather than a copy, so a caller's changes alter what
            // this manager holds.
            return connectionsDict;
        }

        private bool checkIfLocalPortIsUsed(int portno)
        {
            // Counts a port as used if any active UDP listener on this machine has it, whatever
            // local address it is bound to.
            return (IPGlobalProperties.GetIPGlobalProperties()
                      .GetActiveUdpListeners()
                      .Any(p => p.Port == portno));
        }

        public void PrintConnectionsInfo()
        {
            Console.WriteLine("***** Connections Information: *****");
            foreach (KeyValuePair<string, Connection> con in connectionsDict)
            {
                // Each value is cast to ConnectionUDP, the only type AddNewConnection creates.
                Console.WriteLine("IP address: " + con.Key + " , Local: " + ((ConnectionUDP)con.Value).getAssignedLocalPort());
            }
            foreach (KeyValuePair<CONNECTION_TYPE, Connection> con in broadcastConnectionsDict)
            {
                // Broadcast entries print their protocol type in the IP address column.
                Console.WriteLine("IP address: " + con.Key + " , Local: " + ((ConnectionUDP)con.Value).getAssignedLocalPort());
            }
        }

    }
}
