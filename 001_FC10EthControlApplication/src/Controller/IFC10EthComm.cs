/*
 * Declares the data shapes and the contract for a device communication layer. DeviceInfo bundles a
 * device's identity, its network settings, two serial PortInfo blocks, a DeviceType and a Status.
 * Implementations search for devices, fetch or update one device's configuration and close
 * connections. They report results through five events and expose what they found in DevicesList.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// Held per device in DeviceInfo.DeviceStatus.
    /// </summary>
    public enum Status
    {
        NO_FREE_UDP_SOCKETS,

        NOT_RESPONDING,

        OK,
    }

    /// <summary>
    /// Parity and Flow are held as text; FC10EthCommOldDataConverter translates between such text
    /// and byte codes.
    /// </summary>
    public struct PortInfo
    {
        public int PortNumber;
        public IPAddress PeerIP;
        public int PeerPort;
        public int Speed;
        public int Databits;
        public String Parity;
        public int Stopbit;
        public String Flow;
        public bool ActiveMode;
    }

    public struct DeviceInfo
    {
        public String Name;
        public String FirmwareVer;
        public String MAC;
        public Boolean DHCP;
        public IPAddress IP;
        public IPAddress Subnet;
        public IPAddress Gateway;
        public PortInfo Port1;
        public PortInfo Port2;
        public DeviceType DeviceType;
        public Status DeviceStatus;
    }

    public enum DeviceType
    {
        FC10ETH_OLD,
        FC10ETH_NEW,
    }

    public interface IFC10EthComm
    {
         void SearchDevices();
         void UpdateDeviceConfigurations(DeviceInfo devInfoOld, DeviceInfo devInfoNew);
         void RequestDeviceInfo(String ipAddr);
         void CloseAllConnections();
         void CloseConnectionByIP(String ipAddr);

         event FC10EthCommBase.endDevicesSearchHandler endDeviceSearch;
         event FC10EthCommBase.deviceUpdateEndedHandler deviceUpdateEnded;
         event FC10EthCommBase.deviceCommunicationErrorHandler deviceCommunicationError;
         event FC10EthCommBase.deviceRespondingAgainHandler deviceRespondingAgain;
         event FC10EthCommBase.deviceInfoResponseHandler deviceInfoResponse;

         Dictionary<String, DeviceInfo> DevicesList { get; }
         String BroadcastIP { get; set; }
    }
}
