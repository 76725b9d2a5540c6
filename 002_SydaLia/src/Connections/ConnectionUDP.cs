/*
 * Wraps a bound UdpClient to exchange commands and files with one remote endpoint, set by
 * addConnectionParams. Connect binds the local socket and starts an asynchronous receive loop;
 * UDP_OnReceive runs on the receive callback and feeds each datagram either to the text line path
 * or to the byte path, chosen by protocol.data_type. The send-and-wait methods clear _answer, set
 * fillAnswer, send, and then poll _answer until a marker string or a deadline, so _answer and
 * fillAnswer are state shared between the caller's thread and the receive callback. File transfer
 * splits the data into numbered frames with a 4-byte header and a 2-byte zero trailer, and waits
 * for each reply before moving on.
 */
using SydaLia.KMessage;
using SydaLia.Parameters;
using SydaLia.Protocols;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SydaLia.Connections
{
    public class ConnectionUDP: Connection
    {

        /// <summary>
        /// Set by addConnectionParams; its address and port also build iep, the endpoint that every
        /// send goes to.
        /// </summary>
        public ConnectionParamsUDP udpParams;
        private bool _isConnected=false;
        private int _packetSize = 50;
        /// <summary>
        /// Reply bytes collected by the receive callback and polled by the send-and-wait methods;
        /// each of those methods replaces it with an empty array before sending, so a stale reply
        /// is not mistaken for the new one.
        /// </summary>
        private byte[] _answer = new byte[0];
        public UdpClient udpSock;
        public IPEndPoint iep;
        /// <summary>
        /// While true, the byte path of UDP_OnReceive appends each datagram to _answer and the
        /// callback copies _answer to _buffer_data; the wait methods set it before sending and
        /// clear it on each normal return.
        /// </summary>
        private bool fillAnswer=false;
        private int localPort;
        private IPAddress localIPAddress = IPAddress.Any;
        private bool autoAssignLocalPort;
        private bool allowReuseAddress;
        /// <summary>
        /// Holds line-mode text across datagrams until a carriage return arrives, so a line split
        /// over several packets is parsed once as a whole.
        /// </summary>
        private string receivedBuffer="";
        /// <summary>
        /// Raw bytes for ReadBytes; they build up only while receivedRawData is true, and are
        /// dropped at the start of the next datagram once it is false again.
        /// </summary>
        private byte[] rawdata = new byte[0];
        private bool receivedRawData = false;

        public event ConnectionErrorHandler ConnectionError;
        public event ConnectedHandler Connected;

        public int PacketSize { 
            get {
                return _packetSize;
            }
            set {
                _packetSize = value;
            }
        }
        /// <summary>
        /// The setter also writes the port to the application settings without saving them; Connect
        /// reads the port from those settings, not from this field, so a new value takes effect on
        /// the next Connect.
        /// </summary>
        public int LocalPort {
            get {
                return localPort;
            } set {
                localPort = value;
                Properties.Settings.Default.localPort = value;
            }
        }
        public bool AutoAssignLocalPort
        {
            get
            {
                return autoAssignLocalPort;
            }
            set
            {
                autoAssignLocalPort = value;
            }
        }

        public IPAddress LocalIPAddress
        {
            get
            {
                return localIPAddress;
            }
            set
            {
                localIPAddress = value;
            }
        }

        public bool AllowReuseAddress { get => allowReuseAddress; set => allowReuseAddress = value; }
        public bool IsForceLocalPort { get; set; }
        public int ForcedLocalPortValue { get; set; }

        public override ConnectionParams getConnectionParams()
        {
            return udpParams;
        }

        /// <summary>
        /// Any failure here, including a param that is not ConnectionParamsUDP, is rethrown as one
        /// generic exception, and the original message is lost.
        /// </summary>
        public override void addConnectionParams(ConnectionParams param)
        {
            try
            {
                udpParams = (ConnectionParamsUDP)param;

                if (!isParametersValid(udpParams)) {
                    throw new Exception("There are incorrect parameters");
                }

                // Built once here, so later changes to udpParams do not move the target of sends
                // until this method runs again.
                iep = new IPEndPoint(udpParams.ipAddress, udpParams.port);
            }
            catch
            {
                throw new Exception("Problem was ocurred adding parameters");
            }
        }

        private bool isParametersValid(ConnectionParamsUDP udpParams)
        {
            bool result = true;
            return result;
        }

       
        /// <summary>
        /// Binds the socket and starts receiving; on failure it logs the error and returns without
        /// throwing, so callers learn the result only from isConnected.
        /// </summary>
        public override void Connect()
        {
            try
            {
                Random rnd = new Random();
                // A stored port of 0 with auto-assign off is replaced by a random port from 0 to
                // 64999, which is saved so later runs reuse it; with auto-assign on, 0 is bound as
                // is and the operating system picks the port.
                localPort = Properties.Settings.Default.localPort;
                if (localPort == 0 && !autoAssignLocalPort)
                {
                    localPort = rnd.Next(65000);
                    Properties.Settings.Default.localPort = localPort;
                    Properties.Settings.Default.Save();
                }

                udpSock = new UdpClient();

                // ReuseAddress must be set before Bind, or it has no effect on the bind.
                if (allowReuseAddress)
                {
                    udpSock.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                }

                IPEndPoint localAddress = new IPEndPoint(localIPAddress, localPort);
                // A forced port overrides the stored one; a forced value of 0 or less binds port
                // 0, so the operating system chooses.
                if (IsForceLocalPort)
                {
                    localAddress.Port = ForcedLocalPortValue > 0 ? ForcedLocalPortValue : 0;
                }
                udpSock.Client.Bind(localAddress);

                // The socket is passed as the state object only here; the callback reads udpSock
                // directly, and later re-arms pass null.
                udpSock.BeginReceive(new AsyncCallback(UDP_OnReceive), udpSock);
                // Writes back the port the system actually bound, so a later Connect reuses that
                // exact port as a forced value.
                if (IsForceLocalPort && ForcedLocalPortValue <= 0)
                {
                    ForcedLocalPortValue = ((IPEndPoint)udpSock.Client.LocalEndPoint).Port;
                }

                _isConnected = true;
            }
            catch (Exception ex)
            {
                // If a forced positive port fails to bind, the value is reset to 0 and Connect
                // runs once more with an OS-chosen port. That retry cannot recurse again, because
                // the forced value is now 0.
                _isConnected = false;
                udpSock?.Close();
                if (IsForceLocalPort && ForcedLocalPortValue > 0) { 
                    ForcedLocalPortValue = 0;
                    Connect();
                }
                Console.WriteLine("UDP Error " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each datagram. It must end by calling BeginReceive
        /// again, or no further data is received.
        /// </summary>
        private void UDP_OnReceive(IAsyncResult result)
        {
            // Disconnect clears the flag before closing the socket, so a callback that fires
            // during the close returns here instead of calling EndReceive on a closed client.
            if (!_isConnected)
                return;
            try
            {
                // When no ReadBytes call is waiting, leftover raw bytes are discarded so the next
                // read starts from fresh data.
                if (!receivedRawData && rawdata.Length > 0) { 
                    rawdata = new byte[0];
                }
                // The port given here is only a placeholder; EndReceive overwrites remoteEP with
                // the sender's address.
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, localPort);
                byte[] data = udpSock.EndReceive(result, ref remoteEP);

                // Line mode treats the datagram as text ending in a carriage return; any other
                // data type goes to the protocol as raw bytes.
                if (protocol.data_type == Protocol.DATA_TYPE.READ_LINE)
                {

                    String s = System.Text.Encoding.ASCII.GetString(data);

                    // The shared helper is locked because a waiting sender reads its builder on
                    // another thread; setting the event wakes that sender after the text is
                    // appended.
                    lock (SynchSendWaitForXLine.kMsgReceiverSenderHelper)
                    {
                        if (SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder != null)
                        {
                            var filtered = data.AsEnumerable().Take(data.Length);
                            s= DataEncoding.GetString(filtered.ToArray());
                            SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder.Append(s);
                            SynchSendWaitForXLine.kMsgReceiverSenderHelper.lastReceptionTime = DateTime.Now;
                            SynchSendWaitForXLine.kMsgReceiverSenderHelper._mrEvnt.Set();
                        }
                    }


                    // In line mode nothing is parsed until a carriage return arrives. For example,
                    // "ABC" then "D\r" give "ABCD\r", which is parsed once and copied into
                    // _answer.
                    receivedBuffer += s;

                    if (receivedRawData)
                    {
                        Array.Resize(ref rawdata, rawdata.Length + data.Length);
                        Array.Copy(data, 0, rawdata, rawdata.Length - data.Length, data.Length);
                    }

                    if (receivedBuffer.Contains("\r"))
                    {
                        ParseData(receivedBuffer);
                        // Resized to the character count first, because Array.Copy needs a
                        // destination at least as long as the byte array from StrToByteArray.
                        Array.Resize(ref _answer, receivedBuffer.Length);
                        byte[] buffer = SydaLia.Utils.StrToByteArray(receivedBuffer);
                        Array.Copy(buffer, _answer, buffer.Length);
                        receivedBuffer = "";
                    }
                }
                else
                {
                    // The protocol may rewrite data through the ref parameter, so _answer collects
                    // the bytes as they are after parsing.
                    ParseData(ref data);
                    if (fillAnswer)
                    {
                        int oldsize = _answer.Length;
                        Array.Resize(ref _answer, oldsize + data.Length);
                        Array.Copy(data, 0, _answer, oldsize, data.Length);
                    }
                }


                // Publishes the collected reply to the base class buffer for as long as a wait is
                // active.
                if (fillAnswer)
                {
                    _buffer_data = _answer;
                }

                SydaLia.Utils.writeToLogFile(Encoding.ASCII.GetString(_answer));
                // Re-arms reception for the next datagram; without this call the socket stops
                // delivering data.
                udpSock.BeginReceive(new AsyncCallback(UDP_OnReceive), null);

            } catch (Exception ex) {
                if (ConnectionError != null)
                {
                    ConnectionError();
                }
                Console.WriteLine("UDP Error " + ex.Message);
                // After an error, reception is re-armed whenever the client still exists, so one
                // bad datagram does not stop the loop.
                if (udpSock != null && udpSock.Client != null)
                {
                    udpSock.BeginReceive(new AsyncCallback(UDP_OnReceive), null);
                }
                

            }

        }

       
        /// <summary>
        /// Errors from closing, such as calling this before Connect when udpSock is null, are
        /// swallowed.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                _isConnected = false;
                udpSock.Close();
            }
            catch
            {

            }
        }

        public override bool isConnected()
        {
            return _isConnected;
        }

        /// <summary>
        /// Sends the string as ASCII and discards any exception, so a failed send returns silently.
        /// </summary>
        public override void Send(string data)
        {
            try
            {
                Console.Write("UDPSend:");
                Console.WriteLine(data);
                byte[] sendBytes = Encoding.ASCII.GetBytes(data);
                udpSock.Send(sendBytes, sendBytes.Length, iep);
            }
            catch {

            }
        }
        /// <summary>
        /// The string overload waits up to 10 seconds, while the byte overloads default to 5.
        /// </summary>
        public override byte[] SendWaitResponseBuffer(string data)
        {
            return SendWaitResponseBuffer(Encoding.ASCII.GetBytes(data), 10);
        }
        public override byte[] SendWaitResponseBuffer(byte[] bytesData, int waitforseconds = 5)
        {
            return SendWaitResponseBuffer(bytesData, null, waitforseconds);
        }
        /// <summary>
        /// Switches the protocol to byte mode so each datagram is appended to _answer without line
        /// handling, then waits until the reply contains checkContain or "OK". The protocol goes
        /// back to line mode on the normal path only.
        /// </summary>
        public override byte[] SendWaitResponseBuffer(byte[] bytesData, string checkContain, int waitforseconds = 5) {
            try
            {
                fillAnswer = true;
                _answer = new byte[0];
                protocol.data_type = Protocol.DATA_TYPE.READ_BYTES;
                udpSock.Send(bytesData, bytesData.Length, iep);

                DateTime timeoutTime = DateTime.Now.AddSeconds(waitforseconds);

                // waits for X seconds if no response--
                while (timeoutTime > DateTime.Now)
                {
                    // The loop spins without sleeping, rechecking _answer, which the receive
                    // thread updates.
                    if (
                         (!string.IsNullOrEmpty(checkContain) && Encoding.ASCII.GetString(_answer).Contains(checkContain))
                         || Encoding.ASCII.GetString(_answer).Contains("OK")
                       )
                    {
                        break;
                    }
                }

                if (_answer.Length == 0)
                {
                    Console.WriteLine(@"UDP Response Time Out");
                }

                // return from waiting loop
                protocol.data_type = Protocol.DATA_TYPE.READ_LINE;
                // Once fillAnswer is false the callback stops copying, so the returned array no
                // longer changes.
                fillAnswer = false;
                return _answer;
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                fillAnswer = false;
                return _answer;
            }
        }

        /// <summary>
        /// Sends data in frames of up to _packetSize payload bytes plus 6 framing bytes, and waits
        /// up to ResponseWaitInSeconds for a reply after each frame. It returns "Time Out" on
        /// silence, the upper-cased reply on "ERR", and otherwise the final reply.
        /// </summary>
        public override string SendEDIDFileWaitResponse(byte[] data) {
            try
            {
                // With _packetSize 50, each frame holds up to 50 data bytes and is at most 56
                // bytes long, so one buffer is reused for every frame.
                int BufferSize = _packetSize + 6;
                int currentPosition = 0;
                int packetPosition = 0;
                int dataSize = data.Length;
               
                byte[] BufferSend = new byte[BufferSize];
                DateTime timeoutTime = DateTime.Now.AddSeconds(udpParams.ResponseWaitInSeconds);

                packetPosition = 0;
                fillAnswer = true;

                // Every frame gets a fresh deadline and an emptied _answer, so each reply is
                // matched to the frame just sent.
                while (currentPosition < dataSize)
                {
                    _answer = new byte[0];

                    timeoutTime = DateTime.Now.AddSeconds(udpParams.ResponseWaitInSeconds);

                    packetPosition++;
                    ////Packet initialization
                    //Header fixed 6 bytes length(2bytes for packet number
                    // 2 bytes for packet data length
                    // 2 bytes closes the frame

                    // fill packet count
                    BufferSend[0] = (byte)(packetPosition / 256);
                    // The packet number goes big-endian in bytes 0 and 1; for example, packet 300
                    // becomes 1 and 44.
                    BufferSend[1] = (byte)(packetPosition % 256);

                    // fill data length
                    int packetDataLength = Math.Min(_packetSize, dataSize - currentPosition);

                    // The length field counts the payload plus the 2 trailer bytes. On a
                    // little-endian host, sizeArray[1] is the high byte, so 50 + 2 = 52 is written
                    // as 0x00, 0x34.
                    byte[] sizeArray = BitConverter.GetBytes(packetDataLength + 2);
                    BufferSend[2] = sizeArray[1];
                    BufferSend[3] = sizeArray[0];

                    // fill packet data
                    Array.Copy(data, currentPosition, BufferSend, 4, packetDataLength);

                    // close the frame
                    BufferSend[4 + packetDataLength] = 0;
                    BufferSend[5 + packetDataLength] = 0;

                    // Only the first packetDataLength + 6 bytes are sent, so bytes left in the
                    // reused buffer from a longer earlier frame are not sent.
                    int realSend = udpSock.Send(BufferSend, packetDataLength + 6, iep);

                    // Subtracting the 6 framing bytes advances the position by the payload
                    // actually sent.
                    currentPosition = currentPosition + realSend - 6;

                    // Any reply at all ends the wait; its content is checked only for "ERR".
                    while (_answer.Length == 0 && timeoutTime > DateTime.Now)
                    {
                        Thread.Sleep(100);
                    }

                    if (_answer.Length == 0)
                    {
                        Console.WriteLine(@"UDP Response Time Out");
                        fillAnswer = false;
                        return "Time Out";
                    }
                    else
                    {
                        // check error in answer
                        string ans = System.Text.Encoding.ASCII.GetString(_answer).ToUpper();
                        // Because of ToUpper, "err" in the reply also counts as an error, and the
                        // upper-cased text is returned.
                        if (ans.Contains("ERR"))
                        {                          
                            Console.WriteLine(@"UDP Response Time Out");
                            fillAnswer = false;
                            return ans;
                        }
                    }
                }

                // Check final answer
                timeoutTime = DateTime.Now.AddSeconds(udpParams.ResponseWaitInSeconds);
                // After the last frame, a second reply is awaited.
                while (_answer.Length == 0 && timeoutTime > DateTime.Now)
                {
                    Thread.Sleep(100);
                }
                fillAnswer = false;

                if (_answer.Length == 0)
                {
                    Console.WriteLine(@"UDP Response Time Out");
                    return "Time Out";
                }

                return System.Text.Encoding.ASCII.GetString(_answer);
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                fillAnswer = false;
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends data in frames of exactly _packetSize bytes in total (payload _packetSize - 6),
        /// with retries and acknowledgement-based rewinding. Each step is reported through
        /// callFilePacketWasSend, and the loop stops early when cancelFileSend is set.
        /// </summary>
        public override string SendFileWaitResponse(byte[] data) {
            try
            {

                int BufferSize = _packetSize + 6;
                int currentPosition = 0;
                int packetPosition = 0;
                int dataSize = data.Length;

                DateTime timeoutTime = DateTime.Now.AddSeconds(udpParams.ResponseWaitInSeconds);

                packetPosition = 0;

                while (currentPosition < dataSize)
                {
                    if (cancelFileSend) 
                        break;

                    fillAnswer = true;

                    _answer = new byte[0];

                    packetPosition++;

                    // Here _packetSize is the whole frame size; with 50, each frame carries at
                    // most 44 data bytes.
                    int packetDataLength = Math.Min(_packetSize - 6, dataSize - currentPosition);
                    byte[] bufferSend = new byte[packetDataLength+6];

                    // fill packet count
                    bufferSend[0] = (byte)(packetPosition / 256);
                    // The header layout is the same as in SendEDIDFileWaitResponse: packet number,
                    // then payload length + 2, both big-endian, and a 2-byte zero trailer.
                    bufferSend[1] = (byte)(packetPosition % 256);

                    // fill data length
                    byte[] sizeArray = BitConverter.GetBytes(packetDataLength + 2);
                    bufferSend[2] = sizeArray[1];
                    bufferSend[3] = sizeArray[0];

                    // fill packet data
                    Array.Copy(data, currentPosition, bufferSend, 4, packetDataLength);

                    // close the frame
                    bufferSend[4 + packetDataLength] = 0;
                    bufferSend[5 + packetDataLength] = 0;



                    // Three retries allow up to four sends of one frame under protocol major
                    // version 2 or higher.
                    int retriesRetry = 3;
                    while (true)
                    {
                        Utils.writeToLogFile("Sending Packet : " + packetPosition);
                        udpSock.Send(bufferSend, packetDataLength + 6, iep);
                        // The per-frame wait here is a fixed 3 seconds, not ResponseWaitInSeconds.
                        timeoutTime = DateTime.Now.AddSeconds(3);

                        // check error in answer

                        while (timeoutTime > DateTime.Now)
                        {
                            Thread.Sleep(3);

                            if (_answer.Length > 0)
                            {
                                string ans = Encoding.ASCII.GetString(_answer);

                                //handle error same as timeout
                                if (ans.Contains("ERR"))
                                {
                                    // Only the text from the first "ERR" onwards is reported to
                                    // the progress callback, but the whole reply is returned.
                                    string er = "";
                                    er = ans.Substring(ans.IndexOf("ERR"));
                                    Console.WriteLine(er);
                                    callFilePacketWasSend(0, 0, er);
                                    fillAnswer = false;
                                    return ans;
                                }
                                // The leading space in " OK" is part of the match; a reply without
                                // it keeps the wait running until the deadline, and is still
                                // accepted afterwards because _answer is not empty.
                                if (ans.Contains(" OK"))
                                {
                                    break;
                                }
                            }
                        }




                        if (_answer.Length == 0)
                        {
                            Utils.writeToLogFile("Time out - Protocol Version " + protocol.protocol_ver_mayor + "." + protocol.protocol_ver_minor);
                            // Protocol major versions below 2 get no retry; the first timeout ends
                            // the transfer.
                            if (protocol.protocol_ver_mayor < 2) { 
                                // Time out with no retry
                                Utils.writeToLogFile("UDP Response Time Out (NO Retry)- STOP SENDING");
                                callFilePacketWasSend(0, 0, "UDP Response Time Out");
                                fillAnswer = false;
                                return "Time Out";
                            }

                            Utils.writeToLogFile("UDP Response Time Out (Retry)- Try Again : " + packetPosition);
                            if (retriesRetry == 0)
                            {
                                Utils.writeToLogFile("UDP Response Time Out - STOP SENDING");
                                callFilePacketWasSend(0, 0, "UDP Response Time Out");
                                fillAnswer = false;
                                return "Time Out";
                            }

                            retriesRetry--;
                            continue;
                        }
                        else
                        {
                            Utils.writeToLogFile("Response:" + Encoding.ASCII.GetString(_answer));

                            // Only Protocol3000 reports which packet it acknowledged; for other
                            // protocols the transfer simply moves on to the next frame.
                            if (protocol is Protocol3000)
                            {
                                int? ackId = ((Protocol3000)protocol).GetSentPacketAcknowledgedId(_answer);
                                // Packet numbers are compared modulo 65536, matching the 16-bit
                                // number in the header.
                                int expectedId = packetPosition % (int)Math.Pow(2, 16);
                                if (ackId.HasValue && ackId.Value!=expectedId)
                                {
                                    //should resend from acked
                                    if (ackId.Value < expectedId)
                                    {
                                        // Rewinds to the acknowledged packet within the current
                                        // 65536 block. For example, packetPosition 70000 expects
                                        // 4464; an ack of 4460 gives 65536 + 4460 = 69996, so
                                        // sending resumes with packet 69997.
                                        packetPosition = packetPosition / (int)Math.Pow(2, 16) * (int)Math.Pow(2, 16) + ackId.Value;
                                    }
                                    else {
                                        // An ack ahead of the expected number makes the next pass
                                        // send the same packet again.
                                        packetPosition--;//resend
                                    }

                                 

                                }
                            }
                            // The position is rebuilt from the packet number rather than added to,
                            // so a rewind also moves the data offset. For example, packet 69996
                            // with a 44-byte payload resumes at offset 3079824.
                            currentPosition = (_packetSize - 6) * packetPosition;

                            // synchronize the answer and the file 
                            callFilePacketWasSend(packetPosition, (int)Math.Ceiling((double)dataSize / (_packetSize - 6)), null);
                            // The reported total is the packet count rounded up; 1000 bytes with a
                            // 44-byte payload gives 23.
                            break;
                        }


                    } // while (true)

                 
                } // while
                // Check final answer
                timeoutTime = DateTime.Now.AddSeconds(3);
                // Waits up to 3 seconds and stops early once "LOAD" appears after the first
                // character and before the last "OK" in the reply.
                while (timeoutTime > DateTime.Now)
                {
                    Thread.Sleep(3);
                    if(Encoding.ASCII.GetString(_answer).IndexOf("LOAD") > 0 && Encoding.ASCII.GetString(_answer).IndexOf("LOAD") < Encoding.ASCII.GetString(_answer).LastIndexOf("OK"))
                        break; // if this file is being saved
                }
                fillAnswer = false;

                return Encoding.ASCII.GetString(_answer);
            } catch (Exception e) {
                Console.WriteLine("ERR:" +  e.ToString());
                fillAnswer = false;
                return string.Empty;
            }
        }

        /// <summary>
        /// These overloads fill in "OK" and the configured ResponseBufferWaitInSeconds as defaults.
        /// </summary>
        public override string SendWaitResponse(string data)
        {
            return SendWaitResponse(data, udpParams.ResponseBufferWaitInSeconds);
        }
        public override string SendWaitResponse(byte[] data)
        {
            return SendWaitResponse(data, "OK", udpParams.ResponseBufferWaitInSeconds);
        }
        public override string SendWaitResponse(string data, long waitForResponseSeconds)
        {
            return SendWaitResponse(data, "OK", waitForResponseSeconds);
        }
        public override string SendWaitResponse(string data,string responseString)
        {
            return SendWaitResponse(data, responseString, udpParams.ResponseBufferWaitInSeconds);
        }


        /// <summary>
        /// Besides responseString, the wait also ends on "READY", "ERR", or "OK" followed by a
        /// carriage return. When nothing at all arrives, the string "ERR" is returned.
        /// </summary>
        public override string SendWaitResponse(string data, string responseString, long waitForResponseSeconds)
        {
            try
            {
                _answer = new byte[0];
                fillAnswer = true;
                byte[] sendBytes = Encoding.ASCII.GetBytes(data);
                udpSock.Send(sendBytes, sendBytes.Length, iep);

                DateTime timeoutTime = DateTime.Now.AddSeconds(waitForResponseSeconds);

                // waits for X seconds if no response--
                while (timeoutTime > DateTime.Now)
				{
				    // The answer is re-decoded on every pass of this loop, which spins without
				    // sleeping.
				    if (_answer.Length > 0)
                    {
                        string answer = Encoding.ASCII.GetString(_answer);
                        if (answer.Contains(responseString) 
                            || answer.Contains("READY")
                            || answer.Contains("ERR") 
                            || answer.Contains(String.Format("OK{0}",(char)13)))
                        {
                            break;
                        }
                    }
                }

                if (_answer.Length == 0)
                {
                    Console.WriteLine(@"UDP Response Time Out");
                    fillAnswer = false;
                    return "ERR";
                }

                // return from waiting loop
                fillAnswer = false;
                return Encoding.ASCII.GetString(_answer);
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                fillAnswer = false;
                return string.Empty;
            }
        } // SendWaitResponse

        /// <summary>
        /// Same wait as the string version, but a timeout returns "ERROR Time out", which lets a
        /// caller tell the two overloads apart.
        /// </summary>
        public override string SendWaitResponse(byte[] bytesData, string responseString, long waitForResponseSeconds)
        {
            try
            {
                _answer = new byte[0];
                fillAnswer = true;
                udpSock.Send(bytesData, bytesData.Length, iep);

                DateTime timeoutTime = DateTime.Now.AddSeconds(waitForResponseSeconds);

                // waits for X seconds if no response--
                while (timeoutTime > DateTime.Now)
                {
                    if (_answer.Length > 0)
                    {
                        string answer = Encoding.ASCII.GetString(_answer);
                        if (answer.Contains(responseString)
                            || answer.Contains("READY")
                            || answer.Contains("ERR")
                            || answer.Contains(String.Format("OK{0}", (char)13)))
                        {
                            break;
                        }
                    }
                }

                if (_answer.Length == 0)
                {
                    Console.WriteLine(@"UDP Response Time Out");
                    return "ERROR Time out";
                }

                // return from waiting loop
                fillAnswer = false;
                return Encoding.ASCII.GetString(_answer);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                fillAnswer = false;
                return string.Empty;
            }
        } // SendWaitResponse


        /// <summary>
        /// The logged text is the array's type name, not its contents.
        /// </summary>
        public override void Send(byte[] data)
        {
            Console.WriteLine("Send " + data.ToString());
            try
            {
                byte[] sendBytes = data;
                udpSock.Send(sendBytes, sendBytes.Length, iep);
            }
            catch
            {

            }
        }



        public override string Read()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Waits up to 2 seconds for at least len raw bytes. On a timeout it returns len zero
        /// bytes.
        /// </summary>
        public override byte[] ReadBytes(int len)
        {
            byte[] bytes = new byte[len];
            DateTime timeoutTime = DateTime.Now.AddSeconds(2);
            // Raw bytes are only collected in the line-mode receive path, so this flag has no
            // effect while the protocol is in byte mode.
            receivedRawData = true;

            while (timeoutTime > DateTime.Now)
            {
                if (rawdata != null && rawdata.Length >= len)
                {
                    // Copies at most len bytes; any extra received bytes are left out.
                    Utils.copyBinData(rawdata, ref bytes);
                    Console.WriteLine("FOUND DATA");
                    break;
                }
            }
            Console.WriteLine("END W");
            // Clearing the flag lets the next datagram discard the raw buffer.
            receivedRawData = false;
            return bytes;
        }
        public override byte[] ReadBytesASCII(int len)
        {
            return ReadBytes(len);
        }
        public override void ReceiveData()
        {
            throw new NotSupportedException();
        }

        public override void ParseData(string data)
        {
            protocol.parseData(data);
        }

        public override void ParseData(ref byte[] data)
        {
            protocol.parseData(ref data);
        }

        /// <summary>
        /// Resets the handshake flag, sends a fixed byte sequence and then the protocol handshake.
        /// It then checks the flag five times, 500 ms apart, so it gives up after about 2.5
        /// seconds.
        /// </summary>
        public override bool ping()
        {
            bool result = false;
            protocol.handShakeReceived = false;
            byte[] sts = { 0x38, 0x80, 0x83, 0x81 }; 
            Send(sts);
            Send(protocol.handshake());
            //Poll the server each 500 ms, waiting for an answer
            int retries = 5;
            while (retries > 0)
            {
                retries--;
                if (protocol.handShakeReceived)
                {
                    result = true;
                    break;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
            // The result sets _isConnected and raises Connected or ConnectionError, so a failed
            // ping marks the connection as down even if the socket is still bound.
            if (result)
            {
                Console.WriteLine(@"Handcheck Received");
                _isConnected = true;
                if (Connected != null)
                {
                    Connected();
                }
            }
            else
            {
                Console.WriteLine(@"Handcheck NOT Received TIME OUT");
                _isConnected = false;
                if (ConnectionError != null)
                {
                    ConnectionError();
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true only when the protocol reports SECURITY.ON; OFF ends the polling early but
        /// still gives false, and silence for about 2.5 seconds also gives false.
        /// </summary>
        public override bool isSecure()
        {
            bool result = false;
            Send(protocol.security());
            //Poll the server each 500 ms, waiting for an answer
            int retries = 5;
            while (retries > 0)
            {
                retries--;
                if (protocol.securityReceived != Protocol.SECURITY.NONE ) 
                {                 
                    break;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
            if (protocol.securityReceived == Protocol.SECURITY.ON)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// The port assigned by the system. Could be 0 because
        /// the assigned port is not opened yet
        /// </summary>
        /// <returns></returns>
        public int getAssignedLocalPort() {
            // Returns -1 when there is no client or it is not bound, because the exception is
            // caught.
            int port = -1;
            try
            {
                 port = ((IPEndPoint)(udpSock.Client.LocalEndPoint)).Port;
            }
            catch { }
            return port;
        }

        /// <summary>
        /// Empty: this connection keeps no buffer that needs clearing here.
        /// </summary>
        public override void cleanBuffer()
        {
            
        }
    }
}
