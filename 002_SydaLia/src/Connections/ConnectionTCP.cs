/*
 * Keeps a TCP client connection to a device whose replies pass through the connection's protocol
 * object and collect in one shared byte buffer. A chain of asynchronous reads started by the
 * connect callback fills that buffer. The synchronous methods empty the buffer, send
 * asynchronously, then poll the buffer or wait on a reset event until the expected text arrives or
 * time runs out. File uploads are split into numbered packets, and each packet must be
 * acknowledged before the next is sent. addConnectionParams must run before Connect, because
 * Connect uses the endpoint it builds; the protocol's data_type decides whether each new chunk
 * replaces the buffer or is appended to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SydaLia.Protocols;
using SydaLia.Parameters;

namespace SydaLia.Connections
{
    public class ConnectionTCP : Connection
    {
        /// <summary>
        /// Holds the reply to the current request. TCP_OnReceive replaces it with each chunk in
        /// READ_LINE mode and appends to it in other modes. Every send-and-wait method empties it
        /// before sending and then polls it from the calling thread.
        /// </summary>
        private byte[] _answer = new byte[0];

        /// <summary>
        /// In SendFileWaitResponse this is the full packet size, so each packet carries _packetSize
        /// - 6 data bytes (44 by default). In SendEDIDFileWaitResponse it is the data size per
        /// packet.
        /// </summary>
        private int _packetSize = 50;

        private ConnectionParamsTCP tcpParams;

        /// <summary>
        /// Written by callbacks on I/O threads and read by TCP_OnReceive and isConnected(). Connect
        /// sets it before the connection completes. Disconnect, connect failures and a failed ping
        /// clear it.
        /// </summary>
        private volatile bool _isConnected;

        public int PacketSize
        {
            get { return _packetSize; }
            set { _packetSize = value; }
        }

        /// <summary>
        /// Set at the end of every receive callback, whether data arrived, the read failed, zero
        /// bytes were read or the connection was closed. SendFileWaitResponse resets it before each
        /// send and waits on it.
        /// </summary>
        private ManualResetEvent _mrEvnt = new ManualResetEvent(false);

        public TcpClient tcpSock;
        public IPEndPoint iep;
        private int localPort;
        /// <summary>
        /// While true, TCP_OnReceive also stores _answer in the inherited _buffer_data after every
        /// chunk.
        /// </summary>
        private bool fillAnswer = false;

        public override SydaLia.Parameters.ConnectionParams getConnectionParams()
        {
            return tcpParams;
        }

        public override void addConnectionParams(ConnectionParams param)
        {
            try
            {
                // A parameter object of another type makes this cast throw. The catch below wraps
                // that error, and the validation error, in one generic exception, so the inner
                // message is not passed on.
                tcpParams = (ConnectionParamsTCP)param;
                if (!isParametersValid(tcpParams))
                {
                    throw new Exception("There are incorrect parameters");
                }

                // Create a endPoint connection
                iep = new IPEndPoint(tcpParams.ipAddress, tcpParams.port);
            }
            catch
            {
                throw new Exception("Problem was ocurred adding parameters");
            }
        }

        private bool isParametersValid(ConnectionParamsTCP tcpParams)
        {
            bool allOk = true;
            return allOk;
        }

        public override void Connect()
        {
            try
            {
                tcpSock = new TcpClient();
                _isConnected = true;
                // BeginConnect returns at once, so the loop polls Connected up to six times 500 ms
                // apart, about 3 seconds in all. The message below is printed whether or not the
                // connection completed in that time.
                tcpSock.BeginConnect(iep.Address, iep.Port, new AsyncCallback(ConnectCallback), null);
                for (int i = 0; i < 6; i++)
                {
                    if (tcpSock.Connected) break;
                    Thread.Sleep(500);
                }
                Console.WriteLine("Connection established");
            }
            catch (Exception ex)
            {
                _isConnected = false;
                Console.WriteLine("Error: Connect(): " + ex.Message);
            }
        }

        /// <summary>
        /// Completes the connection and starts the read loop with a buffer of ReceiveBufferSize
        /// bytes. The buffer is passed as AsyncState so that every later read reuses the same
        /// array.
        /// </summary>
        private void ConnectCallback(IAsyncResult result)
        {
            try
            {
                tcpSock.EndConnect(result);
                NetworkStream ns = tcpSock.GetStream();
                byte[] buffer = new byte[tcpSock.ReceiveBufferSize];
                ns.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(TCP_OnReceive), buffer);
            }
            catch (Exception err)
            {
                _isConnected = false;
                Console.WriteLine("TCP Error " + err.Message);
            }
        }

        /// <summary>
        /// Receiving Callback Function
        /// </summary>
        /// <param name="result">IAsyncResult</param>
        private void TCP_OnReceive(IAsyncResult result)
        {
            // Connection must be closed.
            if (_isConnected == false)
            {
                // No further read is queued here, which ends the read loop once Disconnect has
                // cleared the flag. The event is still set so that a waiting sender wakes.
                _mrEvnt.Set();
                return;
            }

            // Check Receiving Data
            int length;
            NetworkStream ns;
            try
            {
                ns = tcpSock.GetStream();
                // End Reading Stream. It returns the number of bytes read
                length = ns.EndRead(result);
            }
            catch
            {
                // A failed EndRead, for example on a closed socket, also ends the read loop.
                _mrEvnt.Set();
                return;
            }

            // 0 Bytes was read. Maybe disconnected?
            if (length == 0)
            {
                // Zero bytes means the peer closed its side, so no further read is queued.
                _mrEvnt.Set();
                return;
            }

            // Get state buffer.
            byte[] bufferRead = result.AsyncState as byte[];
            // In READ_LINE mode the chunk goes as ASCII text to the protocol's string parser. It
            // is also appended to the shared helper's builder when one exists, which updates its
            // timestamp and wakes its waiter. _answer then holds only this latest chunk.
            if (protocol.data_type == Protocol.DATA_TYPE.READ_LINE)
            {
                string str = Encoding.ASCII.GetString(bufferRead, 0, length);   
                ParseData(str.ToString());

                lock (KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper)
                {
                    if (KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder != null)
                    {
                        // DataEncoding is used for the helper's copy, while the protocol parser
                        // above received an ASCII decoding of the same bytes.
                        IEnumerable<byte> sourcesBytes = bufferRead.Take(length);
                        str = DataEncoding.GetString(sourcesBytes.ToArray());
                        KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder.Append(str);
                        KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.lastReceptionTime = DateTime.Now;
                        KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper._mrEvnt.Set();
                    }
                }

                //Copy bytes to main buffer
                Array.Resize<byte>(ref _answer, length);
                Array.Copy(bufferRead, _answer, length);
            }
            else
            {
                //write to main buffer
                int lenBefore = _answer.Length;
                // Appends the chunk, for example 3 bytes held plus 5 read gives 8, with the new
                // bytes at positions 3 to 7. The byte parser gets _answer by reference, so it can
                // replace the buffer.
                Array.Resize<byte>(ref _answer, lenBefore + length);
                Array.Copy(bufferRead, 0, _answer, lenBefore, length);
                // parse answer buffer content
                ParseData(ref _answer);
            }

            if (fillAnswer)
            {
                // Shares the same array reference rather than a copy.
                _buffer_data = _answer;
            }

            // End of Data Receiving
            _mrEvnt.Set();
          
            // Reuses the buffer passed as state. Each read queues the next one until a failure, a
            // zero-length read or a cleared connection flag stops the chain.
            try
            {
                // Queue another read. Otherwise, packet loss will occur.
                ns.BeginRead(bufferRead, 0, bufferRead.Length, new AsyncCallback(TCP_OnReceive), bufferRead);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public override void Disconnect()
        {
            // Cleared before the socket closes so that a pending read callback stops rather than
            // queuing another read.
            _isConnected = false;
            try
            {
                tcpSock.Client.Shutdown(SocketShutdown.Both);
                tcpSock.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: Disconnect(): " + ex.ToString());
            }
        }

        public override bool isConnected()
        {
            return _isConnected;
        }

        // Send data
        public override void Send(string data)
        {
            // Encoding.ASCII replaces any non-ASCII character with '?'.
            byte[] bdata = Encoding.ASCII.GetBytes(data);
            Send(bdata);
        }

        public override byte[] SendWaitResponseBuffer(string data)
        {
            // This string overload waits 10 seconds, while the byte overload defaults to 5.
            return SendWaitResponseBuffer(Encoding.ASCII.GetBytes(data),10);
        }

        public override byte[] SendWaitResponseBuffer(byte[] data, int waitforseconds =5)
        {
            return SendWaitResponseBuffer((byte[])data, (string)null, waitforseconds);
        }

        /// <summary>
        /// Switches to READ_BYTES so that chunks accumulate, then spins without sleeping until the
        /// reply contains checkContain or "OK", or the time is up. It then restores READ_LINE mode
        /// and returns whatever arrived, which may be empty.
        /// </summary>
        public override byte[] SendWaitResponseBuffer(byte[] data, string checkContain, int waitforseconds = 10)
        {
            try
            {
                fillAnswer = true;
                _answer = new byte[0];

                protocol.data_type = Protocol.DATA_TYPE.READ_BYTES;

                // Sent Data
                Send(data);

                // Wait for the response in X Seconds
                DateTime time = DateTime.Now.AddSeconds(waitforseconds);
                while (time > DateTime.Now)
                {

                    // Both tests run, so "OK" ends the wait even when checkContain is given. For
                    // example, checkContain "DONE" with the reply "OK\r\n" stops at once.
                    if (!string.IsNullOrEmpty(checkContain) && Encoding.ASCII.GetString(_answer).Contains(checkContain))
                        break;
                    else if (Encoding.ASCII.GetString(_answer).Contains("OK"))
                        break;
                     
                }
                if (_answer.Length == 0)
                {
                    Console.WriteLine("TCP Response Time Out");
                }

                protocol.data_type = Protocol.DATA_TYPE.READ_LINE;
                fillAnswer = false;
                return _answer;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            fillAnswer = false;
            return _answer;
        }

        /// <summary>
        /// Each packet holds a 2-byte big-endian packet number, a 2-byte length equal to the data
        /// size plus 2, the data, and two zero bytes. Example: 100 bytes with _packetSize 50 gives
        /// 44, 44 and 12 data bytes in packets 1 to 3.
        /// </summary>
        public override string SendFileWaitResponse(byte[] data)
        {
            try
            {
                int datalen = _packetSize + 6;
                int key = 0;
                int keylen = data.Length;

                int packet_number = 0;
                int retries = 3;
                // 65536: acknowledged ids are compared with packet_number modulo this value.
                int ROLL_OVER = (int)Math.Pow(2, 16);

                while (key < keylen)
                {
                    if (cancelFileSend)
                        break;

                    fillAnswer = true;

                    _answer = new byte[0];
                    packet_number += 1;

                    int bytes_to_send = Math.Min(_packetSize - 6, keylen - key);
                    byte[] packet = new byte[bytes_to_send + 6];

                    // The byte casts keep only the low 8 bits, so packet 65536 is sent with number
                    // bytes 0,0.
                    packet[0] = (byte)(packet_number / 256);
                    packet[1] = (byte)(packet_number % 256);
                    byte[] len = BitConverter.GetBytes(bytes_to_send + 2);
                    // On a little-endian machine len[0] is the low byte, so this writes the length
                    // high byte first. For 46 the bytes are 0 and 46.
                    packet[2] = len[1];
                    packet[3] = len[0];
                    Array.Copy(data, key, packet, 4, bytes_to_send);

                    packet[4 + bytes_to_send] = (byte)0;
                    packet[5 + bytes_to_send] = (byte)0;

                    retries = 3;

                    while (true)
                    {
                        Utils.writeToLogFile("Sending Packet : " + packet_number);
                        // Resetting before the send means that only a reception after this packet
                        // satisfies WaitOne.
                        _mrEvnt.Reset();
                        Send(packet);

                        if (_mrEvnt.WaitOne(3000))
                        {
                            if (_answer.Length > 0)
                            {
                                string str = Encoding.ASCII.GetString(_answer);
                                // An error reply stops the transfer. The text from "ERR" onward
                                // goes to the progress callback with zeros, and the full reply is
                                // returned.
                                if (str.Contains("ERR"))
                                {
                                    string strerr= str.Substring(str.IndexOf("ERR"));
                                    callFilePacketWasSend(0, 0, strerr);
                                    return str;
                                }  
                                 
                            }
                        }
                        
                        if (_answer.Length == 0)
                        {
                            Utils.writeToLogFile("Time out - Protocol Version " + protocol.protocol_ver_mayor + "." + protocol.protocol_ver_minor);
                            // Below protocol version 2 there is no retry. The loop breaks and the
                            // empty-answer check after it returns "Time Out".
                            if (protocol.protocol_ver_mayor < 2)
                                break;

                            Utils.writeToLogFile("TCP Response Time Out (Retry)- Try Again : " + packet_number);
                            // retries starts at 3, so one packet is sent at most four times before
                            // the transfer gives up.
                            if (retries == 0)
                            {
                                Utils.writeToLogFile("TCP Response Time Out - STOP SENDING");
                                callFilePacketWasSend(0, 0, "TCP Response Time Out");
                                return "Time Out";
                            }
                            else
                             retries--;
                        }
                        else break;
                    }
                    if (_answer.Length == 0)
                    {
                        Utils.writeToLogFile("TCP Response Time Out (NO Retry)- STOP SENDING");
                        callFilePacketWasSend(0, 0, "TCP Response Time Out");
                        return "Time Out";
                    }
                    Utils.writeToLogFile("Response:" + Encoding.ASCII.GetString(_answer));

                    // When the device acknowledges a different packet, packet_number is moved so
                    // that the next pass sends the right one. Example: sent 7 with ack 5 sets
                    // packet_number to 5, the key becomes 220, and packet 6 is resent. An ack
                    // above the current number makes the next pass resend the same packet.
                    if (protocol is Protocol3000)
                    {
                        int? responseId = ((Protocol3000)protocol).GetSentPacketAcknowledgedId(_answer);
                        int packetNumberToCheck = (packet_number % ROLL_OVER);
                        if (responseId.HasValue && ((int)responseId) != packetNumberToCheck)
                        {
                            if (responseId.Value < packetNumberToCheck)
                            {
                                packet_number = (packet_number / ROLL_OVER) * ROLL_OVER + responseId.Value;
                                
                            }
                            else
                            {
                                --packet_number;
                            }
                        }
                    }

                    // The offset is computed from packet_number rather than advanced, so a rewind
                    // above also moves it. Packet n covers bytes (n-1)*(_packetSize-6) onward.
                    key = (_packetSize - 6) * packet_number;
                    // Reports progress as packets done against ceil(total / data-per-packet), for
                    // example 3 for 100 bytes.
                    callFilePacketWasSend(packet_number, (int)Math.Ceiling((double)keylen / (_packetSize - 6)), null);
                }
                fillAnswer = false;
                // Returns the last reply. It also ends here when the inherited cancelFileSend flag
                // breaks the loop.
                return Encoding.ASCII.GetString(_answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERR:" + ex.ToString());
            }
            fillAnswer = false;
            return string.Empty;
        }

        public override string SendWaitResponse(string data)
        {
            // The overloads fill in tcpParams.ResponseBufferWaitInSeconds as the timeout and "OK"
            // as the expected text.
            return SendWaitResponse(data, tcpParams.ResponseBufferWaitInSeconds);
        }

        public override string SendWaitResponse(byte[] data)
        {
            return SendWaitResponse(data, "OK", tcpParams.ResponseBufferWaitInSeconds);
        }

        public override string SendWaitResponse(string data, long waitForResponseSeconds)
        {
            return SendWaitResponse(data, "OK", waitForResponseSeconds);
        }

        public override string SendWaitResponse(string data, string responseString)
        {
            return SendWaitResponse(data, responseString, tcpParams.ResponseBufferWaitInSeconds);
        }

        public override string SendWaitResponse(string data, string responseString, long waitForResponseSeconds)
        {
            return SendWaitResponse(Encoding.ASCII.GetBytes(data), responseString, waitForResponseSeconds);
        }

        public override string SendWaitResponse(byte[] byteData, string responseString, long waitForResponseSeconds)
        {
            try
            {
                _answer = new byte[0];
                fillAnswer = true;


                // Sent Data
                Send(byteData);

                // Wait for the response in X Seconds
                DateTime time = DateTime.Now.AddSeconds(waitForResponseSeconds);
                
                 // Spins without sleeping. data_type is left as it is, so in READ_LINE mode each
                 // chunk replaces _answer and only the latest chunk is tested.
                 while (time > DateTime.Now)
                             {
                                 if (_answer.Length > 0)
                                     {
                                     string str = Encoding.ASCII.GetString(_answer);
                                     // Besides the requested text, "READY", "ERR" or "OK\r" in the
                                     // reply ends the wait.
                                     if (str.Contains(responseString) || str.Contains("READY") || str.Contains("ERR") || str.Contains("OK\r"))
                                             {
                                               break;
                                             }
                    
                                    }
                            }

                if (_answer.Length == 0)
                {
                    Console.WriteLine("TCP Response Time Out");
                    // Returns "ERR" on timeout so that callers see the same marker as a device
                    // error.
                    return "ERR";
                }
                fillAnswer = false;
                return Encoding.ASCII.GetString(_answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            fillAnswer = false;
            return string.Empty;
        }


        // Send Data through the passed socket
        public override void Send(byte[] data)
        {
            try
            {
                // Reconnects when the socket is not connected. Connect creates a new TcpClient,
                // and errors from the stream are only logged, not rethrown.
                if (!tcpSock.Connected) Connect();

                NetworkStream ns = tcpSock.GetStream();
                // The write is asynchronous, so this returns before the data is on the wire. The
                // reply arrives through TCP_OnReceive.
                ns.BeginWrite(data, 0, data.Length, new AsyncCallback(WriteCallback), null);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void WriteCallback(IAsyncResult result)
        {
            try
            {
                NetworkStream ns = tcpSock.GetStream();
                ns.EndWrite(result);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same 4-byte header as SendFileWaitResponse, with _packetSize data bytes per
        /// packet. The two trailing bytes stay zero from array creation. Example: 300 bytes with
        /// _packetSize 50 gives 6 packets.
        /// </summary>
        public override string SendEDIDFileWaitResponse(byte[] data)
        {
            try
            {
                int currentPosition = 0;
                int packetPosition = 0;
                fillAnswer = true;

                while (currentPosition < data.Length)
                {
                    if (cancelFileSend)
                        break;

                    _answer = new byte[0];
                    packetPosition++;
                    int packetDataLength = Math.Min(_packetSize, data.Length - currentPosition);
                    byte[] packet = new byte[packetDataLength + 6];

                    packet[0] = (byte)(packetPosition / 256);
                    packet[1] = (byte)(packetPosition % 256);
                    byte[] len = BitConverter.GetBytes(packetDataLength + 2);
                    packet[2] = len[1];
                    packet[3] = len[0];
                    Array.Copy(data, currentPosition, packet, 4, packetDataLength);

                    Send(packet);
                    currentPosition += packetDataLength;

                    // Waits up to ResponseWaitInSeconds for any reply, checking every 100 ms.
                    // Unlike the other file sender, there is no retry.
                    DateTime time = DateTime.Now.AddSeconds(tcpParams.ResponseWaitInSeconds);
                    while (_answer.Length == 0 && time > DateTime.Now)
                        Thread.Sleep(100);

                    if (_answer.Length == 0)
                    {
                        Console.WriteLine("TCP Response Time Out");
                        fillAnswer = false;
                        return "Time Out";
                    }
                    // Upper-casing lets an "err" reply in any case stop the transfer.
                    string str = Encoding.ASCII.GetString(_answer).ToUpper();
                    if (str.Contains("ERR"))
                    {
                        fillAnswer = false;
                        return str;
                    }
                    callFilePacketWasSend(packetPosition, (int)Math.Ceiling((double)data.Length / _packetSize), null);
                }
                fillAnswer = false;
                return Encoding.ASCII.GetString(_answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            fillAnswer = false;
            return string.Empty;
        }

        public override string Read()
        {
            throw new NotSupportedException();
        }

        public override void ReceiveData()
        {
            throw new NotSupportedException();
        }

        // Collects len bytes of what the stream receives, for 2 seconds at most
        public override byte[] ReadBytes(int len)
        {
            // Always returns len bytes. If fewer arrived, the tail stays zero; for example, len 8
            // with 5 bytes received leaves the last 3 as 0.
            byte[] bytes = new byte[len];
            _answer = new byte[0];
            // READ_BYTES makes received chunks accumulate in _answer until len bytes are present.
            // READ_LINE is restored before returning.
            protocol.data_type = Protocol.DATA_TYPE.READ_BYTES;
            DateTime time = DateTime.Now.AddSeconds(2);
            while (_answer.Length < len && time > DateTime.Now)
                Thread.Sleep(10);
            Array.Copy(_answer, bytes, Math.Min(len, _answer.Length));
            protocol.data_type = Protocol.DATA_TYPE.READ_LINE;
            return bytes;
        }

        public override byte[] ReadBytesASCII(int len)
        {
            return ReadBytes(len);
        }

        public override void ParseData(string data)
        {
            // Both ParseData overloads hand data to the protocol. The byte form can replace the
            // caller's buffer through the ref parameter.
            protocol.parseData(data);
        }

        public override void ParseData(ref byte[] data)
        {
            protocol.parseData(ref data);
        }
        
        public event ConnectionErrorHandler ConnectionError;
        public event ConnectedHandler Connected;
        
        /// <summary>
        /// Clears handShakeReceived, sends HANDSHAKE, then checks up to three times 500 ms apart,
        /// resending after each miss. That makes up to four sends over about 2 seconds. The result
        /// sets _isConnected and raises Connected or ConnectionError.
        /// </summary>
        public override bool ping()
        {
            bool received = false;
            protocol.handShakeReceived = false;
            // PING
            SendCommand("HANDSHAKE", true);
            Thread.Sleep(500);

            // Check if the request was received.
            int i = 3;
            while (i > 0)
            {
                i--;
                if (protocol.handShakeReceived)
                {
                    received = true;
                    break;
                }
                Thread.Sleep(500);
                SendCommand("HANDSHAKE", true);
            }

            if (received)
            {
                Console.WriteLine("Handcheck Received");
                 _isConnected = true;
                if (Connected != null) Connected();
            }
            else
            {
                Console.WriteLine("Handcheck NOT Received TIME OUT");
                _isConnected = false;
                if (ConnectionError != null) ConnectionError();
            }
            return received;
        }

        //Check if the Connection is Secure
        public override bool isSecure()
        {
            bool received = false;
            Send(protocol.security());
            // Check if the request was received.
            for (int i = 0; i < 5; i++)
            {
                // securityReceived is not cleared before sending, so a value left over from an
                // earlier exchange ends this wait at once.
                if (protocol.securityReceived != Protocol.SECURITY.NONE)
                    break;
                Thread.Sleep(500);
            }
            // Only SECURITY.ON counts as secure. Any other value, or no reply within about 2.5
            // seconds, returns false.
            received = protocol.securityReceived == Protocol.SECURITY.ON;

            return received;
        }

        public override void cleanBuffer()
        {
        }
    }
}
