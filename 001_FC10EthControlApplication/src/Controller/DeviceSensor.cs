/*
 * Watches devices, keyed by IP address, for replies to a periodic validation command and reports
 * when one falls silent or answers again. AddIP sets each connection's validator to send the
 * command every requestInterval ms and hooks its protocol's receive event, which stamps the time
 * of the last reply. A timer ticking every half interval compares those stamps with maxSilent and
 * raises deviceNotResponding once per silence, and the receive handler raises
 * deviceRespondingAgain on the next reply. The three dictionaries are used only under
 * dictionayLock because timer ticks run on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using SydaLia.Connections;

namespace FC10Eth_Control_Application.Controller
{
    public class DeviceSensor
    {
        private Dictionary<String, Connection> dictIPtoConnection = new Dictionary<String, Connection>();
        /// <summary>
        /// Last reply time per IP, set to now by AddIP; the timer checks only the IPs present here.
        /// </summary>
        private Dictionary<String, DateTime> dictIPtoDateTime = new Dictionary<String, DateTime>();
        /// <summary>
        /// True once a timeout has been reported, so deviceNotResponding fires once per silence and
        /// the next reply knows to raise deviceRespondingAgain.
        /// </summary>
        private Dictionary<String, Boolean> dictIPtoFoundBad = new Dictionary<String, Boolean>();

        private System.Timers.Timer timerResponseChecker;

        private int requestInterval;
        private int maxSilent;

        public delegate void deviceNotRespondingHandler(String ipAddr, Connection connection);
        public event deviceNotRespondingHandler deviceNotResponding;

        public delegate void deviceRespondingAgainHandler(String ipAddr, Connection connection);
        public event deviceRespondingAgainHandler deviceRespondingAgain;

        /// <summary>
        /// Monitor locks are reentrant, so StartSensing and StopSensing can call AddIP and RemoveIP
        /// while already holding this lock.
        /// </summary>
        private readonly object dictionayLock = new Object();

        private bool stopCheckIfNoResponse = false;

        public bool StopCheckIfNoResponse {
            get { return stopCheckIfNoResponse; }
            set { stopCheckIfNoResponse = value; }
        }

        public DeviceSensor(int requestInterval_ms, int maxSilent_ms)
        {
            requestInterval = requestInterval_ms;
            maxSilent = maxSilent_ms;

            timerResponseChecker = new Timer();
            this.timerResponseChecker.Elapsed += new System.Timers.ElapsedEventHandler(timerResponseChecker_Elapsed);

            // For example, a 1000 ms request interval ticks every 500 ms, so a timeout is seen at
            // most about half an interval late. An interval below 2 gives 0, which Timer.Interval
            // rejects.
            timerResponseChecker.Interval = requestInterval / 2;
        }

        private void timerResponseChecker_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (dictionayLock)
            {
                // Removals wait until after the loop so that dictIPtoDateTime is not changed while
                // it is being enumerated.
                List<String> rmv = new List<string>();

                foreach (var item in dictIPtoDateTime)
                {
                    if (!dictIPtoFoundBad[item.Key])
                    {
                        TimeSpan ts = DateTime.Now - item.Value;
                        int miliseconds = (int)ts.TotalMilliseconds;
                        // For example, with maxSilent at 3000 a device last heard 3200 ms ago is
                        // reported, and one heard 2900 ms ago is not.
                        if (miliseconds > maxSilent)
                        {
                            dictIPtoFoundBad[item.Key] = true;

                            Console.WriteLine("***** DeviceSensor : timerResponseChecker_Elapsed : IP: " + item.Key + " was timed out. *****");

                            if (stopCheckIfNoResponse)
                            {
                                // Only the timestamp entry is dropped, which pauses checks for the
                                // device; the connection and flag remain so RemoveIP can still
                                // detach it.
                                dictIPtoConnection[item.Key].ConnectionValidator.setEnable(false);
                                rmv.Add(item.Key);
                            }
                            if (deviceNotResponding != null)
                            {
                                deviceNotResponding(item.Key, dictIPtoConnection[item.Key]);
                            }

                        }
                    }
                }

                foreach (String item in rmv)
                {
                    dictIPtoDateTime.Remove(item);
                }
            }
        }


        public void StartSensing(Dictionary<String, Connection> devicesDict, String commandToSend)
        {
            lock (dictionayLock)
            {
                dictIPtoConnection.Clear();
                dictIPtoDateTime.Clear();
                dictIPtoFoundBad.Clear();

                Console.WriteLine("***** DeviceSensor : StartSensing : Begin sensing procedure. *****");

                foreach (var item in devicesDict)
                {
                   AddIP(item.Key, item.Value, commandToSend);
                }
            }


            timerResponseChecker.Start();
        }

        /// <summary>
        /// The event id is used as the dictionary key, so it must equal the IP given to AddIP. Any
        /// reply restarts the silence count, and a device already reported silent raises
        /// deviceRespondingAgain before its flag is cleared.
        /// </summary>
        private void DeviceSensor_dataReceivedWithID(object sender, EventArgs e)
        {
            String ip = null;

            lock (dictionayLock)
            {
                if (sender is SydaLia.Protocols.Protocol3000)
                {
                    ip = ((SydaLia.Protocols.Protocol3000.DataRecievedWithIDEventArgs)(e)).id;
                }
                else if (sender is SydaLia.Protocols.ProtocolRawData)
                {
                    ip = ((SydaLia.Protocols.ProtocolRawData.DataRecievedWithIDEventArgs)(e)).id;
                }

                // This re-adds an entry the timer removed under StopCheckIfNoResponse, so the
                // device rejoins timeout checks.
                dictIPtoDateTime[ip] = DateTime.Now;

                if (dictIPtoFoundBad[ip] && deviceRespondingAgain != null)
                {
                    deviceRespondingAgain(ip, dictIPtoConnection[ip]);
                }
                dictIPtoFoundBad[ip] = false;

                Console.WriteLine("***** DeviceSensor : DeviceSensor_dataReceivedWithID : " + ip + " *****");
            }

        }

        /// <summary>
        /// Stops ticks first, then detaches every device. Keys are copied to a list because
        /// RemoveIP changes dictIPtoConnection. The timer stays stopped afterwards.
        /// </summary>
        public void StopSensing()
        {
            timerResponseChecker.Stop();
            lock (dictionayLock)
            {
                List<String> removelist = new List<string>();
                
                foreach (var item in dictIPtoConnection)
                {
                    item.Value.ConnectionValidator.setEnable(false);

                    removelist.Add(item.Key);
                }

                foreach (String item in removelist)
                {
                    RemoveIP(item);
                }
            }
        }



        /// <summary>
        /// Starts the timer afterwards even if it was not running before, so calling this after
        /// StopSensing resumes ticking.
        /// </summary>
        public void StopSensingIP(String ipAddr)
        {
            timerResponseChecker.Stop();
            lock (dictionayLock)
            {
                RemoveIP(ipAddr);
            }

            timerResponseChecker.Start();
        }

        /// <summary>
        /// Unknown IPs are ignored. A known one has its validator disabled, its handler detached
        /// and its entries removed from all three dictionaries.
        /// </summary>
        public void RemoveIP(String ipAddr)
        {
            lock (dictionayLock)
            {
                if (dictIPtoConnection.ContainsKey(ipAddr))
                {
                    dictIPtoConnection[ipAddr].ConnectionValidator.setEnable(false);
                    if (dictIPtoConnection[ipAddr].protocol is SydaLia.Protocols.Protocol3000)
                    {
                        (dictIPtoConnection[ipAddr].protocol as SydaLia.Protocols.Protocol3000).dataReceivedWithID
                            -= DeviceSensor_dataReceivedWithID;
                        Console.WriteLine("DeviceSensor: StopSensing : ((Protocol3000)item.Value.protocol).dataReceivedWithID -= DeviceSensor_dataReceivedWithID;");
                    }
                    else if (dictIPtoConnection[ipAddr].protocol is SydaLia.Protocols.ProtocolRawData)
                    {
                        (dictIPtoConnection[ipAddr].protocol as SydaLia.Protocols.ProtocolRawData).dataReceivedWithID
                            -= DeviceSensor_dataReceivedWithID;
                        Console.WriteLine("DeviceSensor: StopSensing : ((ProtocolRawData)item.Value.protocol).dataReceivedWithID -= DeviceSensor_dataReceivedWithID;");
                    }

                    dictIPtoConnection.Remove(ipAddr);
                    dictIPtoDateTime.Remove(ipAddr);
                    dictIPtoFoundBad.Remove(ipAddr);
                }
            }
        }

        /// <summary>
        /// Adds or overwrites one device and gives it a full maxSilent before it can time out. Only
        /// Protocol3000 and ProtocolRawData get the receive handler; any other protocol is polled
        /// but never stamped, so it will time out.
        /// </summary>
        public void AddIP(String ipAddr, Connection conn, String commandToSend)
        {
            lock (dictionayLock)
            {
                dictIPtoConnection[ipAddr] = conn;
                dictIPtoDateTime[ipAddr] = DateTime.Now;
                dictIPtoFoundBad[ipAddr] = false;

                conn.ConnectionValidator.SendAsString = true;
                conn.ConnectionValidator.setSendInterval(requestInterval);
                conn.ConnectionValidator.setValidationCommand(commandToSend);
                conn.ConnectionValidator.setEnable(true);

                if (conn.protocol is SydaLia.Protocols.Protocol3000)
                {
                    (conn.protocol as SydaLia.Protocols.Protocol3000).dataReceivedWithID
                        += DeviceSensor_dataReceivedWithID;
                }
                else if (conn.protocol is SydaLia.Protocols.ProtocolRawData)
                {
                    (conn.protocol as SydaLia.Protocols.ProtocolRawData).dataReceivedWithID
                        += DeviceSensor_dataReceivedWithID;
                }
            }
        }
    }
}
