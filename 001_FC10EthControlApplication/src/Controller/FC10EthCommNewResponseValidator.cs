using System;
using System.Collections.Generic;
using System.Linq;

namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// Class used to monitor response reception.
    /// </summary>
    public class FC10EthCommNewResponseValidator
    {

        /// <summary>
        /// Enumerator containing the various responses to be monitored.
        /// </summary>
        public enum FC10EthNewResponses
        {
            Name,
            Gateway,
            Subnet,
            DHCP,
            UART1,
            UART2,
            Port1,
            Port2,
            IP,
            Model,
            MAC,
            VERSION
        }

        public enum ReasonWait
        {
            DEVICE_CONF_UPDATE,
            REQUEST_DEVICE_INFO,
            UNDEFINED
        }

        #region Events

        public delegate void allResponsesRevievedHandler(string ipAddr, ReasonWait reasonWait);

        /// <summary>
        /// Event triggered when all responses are recieved.
        /// </summary>
        public event allResponsesRevievedHandler allResponsesRecieved;

        #endregion


        #region classVars

        public string IP_Address { get; set; }
        private Dictionary<FC10EthNewResponses, bool> responses = new Dictionary<FC10EthNewResponses, bool>();
        private ReasonWait reasonWait = ReasonWait.UNDEFINED;
        #endregion

        /// <summary>
        /// Constructor, initializing a response dict.
        /// </summary>
        public FC10EthCommNewResponseValidator()
        {
            //Populate response dictionary
            foreach (FC10EthNewResponses r in Enum.GetValues(typeof(FC10EthNewResponses)))
            {
                responses.Add(r, false);
            }
        }


        /// <summary>
        /// Method called to initiate a wait on responses from a device.
        /// </summary>
        /// <param name="ipAddr">Address of the device whose responses are waited on.</param>
        /// <param name="reasonWait">Reason for the wait, reported when all responses are recieved.</param>
        public void StartWait(string ipAddr, ReasonWait reasonWait)
        {
            IP_Address = ipAddr;
            this.reasonWait = reasonWait;
        }

        /// <summary>
        /// Sets a response to be waited for from the device.
        /// </summary>
        public void SetResponseWait(FC10EthNewResponses response)
        {
            responses[response] = true;
        }

        /// <summary>
        /// Marks a particular response as recieved.
        /// </summary>
        /// <param name="response">Response that has been recieved.</param>
        public void SetResponseRecieved(FC10EthNewResponses response, string ipAddr)
        {
            if (IP_Address == ipAddr)
            {
                responses[response] = false;
                if (allResponsesRecieved != null && AreAllRecieved())
                {
                    allResponsesRecieved(IP_Address, reasonWait);
                }
            }
        }

        /// <summary>
        /// Reports if all responses that should be recieved have been recieved.
        /// </summary>
        /// <returns>true, if all responses marked as waiting for responses, have been recieved.</returns>
        public bool AreAllRecieved()
        {
            foreach (KeyValuePair<FC10EthNewResponses, bool> entry in responses)
            {
                if (entry.Value == true)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Used to clear all responses that have been recieved so that the next wait is not skewed.
        /// </summary>
        public void ClearAllWaited()
        {
            foreach (FC10EthNewResponses response in responses.Keys.ToList())
            {
                responses[response] = false;
            }
        }


    }
}
