/*
 * Drives a serial port for a device link. Connect opens the port from ConnectionParamSerial and,
 * when hasReceiveThread is set, hooks DataReceived. ReceiveData then reads incoming text or bytes,
 * hands them to the protocol parser and stores them in the shared _answer buffer. The
 * send-and-wait methods empty _answer, write, then poll _answer (or _recP3Kdata, filled from the
 * Protocol3000 dataReceivedWithID event) until a reply such as OK, ERR or READY appears or a
 * deadline passes. File uploads split data into framed packets of PacketSize bytes and wait for
 * each reply before sending the next. addConnectionParams must run before Connect, and Connect
 * before any send or read.
 */
using SydaLia.Parameters;
using SydaLia.Protocols;
using System;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;

namespace SydaLia.Connections
{
    public class ConnectionSerial : Connection
    {

        /// <summary>
        /// Collects what ReceiveData reads. It is written on the port's event thread and polled on
        /// the caller's thread. Each wait-for-response method empties it before writing, so only
        /// the new reply is matched.
        /// </summary>
        byte[] _answer = new byte[0];
        /// <summary>
        /// Holds the last complete command reported by Protocol3000's dataReceivedWithID event. It
        /// is checked instead of _answer when IsCheckOnlyDataReceivedWithId is set.
        /// </summary>
        string _recP3Kdata;

		/// <summary>
		/// Set by addConnectionParams. Connect, the timeouts and the upload pacing all read from
		/// it.
		/// </summary>
		public ConnectionParamSerial serialParams;
		SerialPort serialPort;
		public bool _isConnected = false;
		/// <summary>
		/// When true, the next ReceiveData pass also publishes _answer into _buffer_data and then
		/// clears the flag.
		/// </summary>
		bool fillAnswer = false;
		/// <summary>
		/// Payload bytes per file packet, and the largest chunk read per ReceiveData pass in byte
		/// mode. A file packet adds 6 framing bytes, so 40 gives 46-byte frames.
		/// </summary>
		int _packetSize = 40;
		/// <summary>
		/// Forces rawdata to be emptied on the next receive pass even while raw capture is on. It
		/// is cleared once that happens.
		/// </summary>
		bool cleanRawData = true;
        bool dataEndByteExist = false;
        byte dataEndByte;
        /// <summary>
        /// When true, a serial READ_LINE pass reads whatever bytes are buffered into rawdata
        /// instead of reading a text line.
        /// </summary>
        bool receivedRawData;

        /// <summary>
        /// Both events are raised only by ping, after its handshake succeeds or fails.
        /// </summary>
        public event Connection.ConnectionErrorHandler ConnectionError;
        public event Connection.ConnectedHandler Connected;

		public int PacketSize {
			get { return _packetSize; }
			set { _packetSize = value; }
		}

        public bool isExistDataEndByte {
            get { return dataEndByteExist;  }
            set { dataEndByteExist = value; }
        }

        /// <summary>
        /// Setting the end byte also turns on end-byte mode. In byte mode, ReceiveData then keeps
        /// reading until the collected chunk holds this byte. isExistDataEndByte can switch the
        /// mode off again.
        /// </summary>
        public byte DataEndByte {
            get { return dataEndByte; }
            set { dataEndByte = value;
                  dataEndByteExist = true; }
        }

		public override ConnectionParams getConnectionParams()
		{
			return serialParams;
		}

		public override void addConnectionParams(ConnectionParams param)
		{
            //Convert to expected parameters Class
            try
            {
                // A parameter object of another type makes this cast throw. The catch turns that,
                // like a failed validity check, into the generic "adding parameters" exception.
                serialParams = (ConnectionParamSerial)param;

                //Check there is correct parameters
                if (!isParametersValid(serialParams))
                {
                    throw new Exception("There is incorrect parameters");
                }

            }
            catch {
                throw new Exception("Problem was ocurred adding parameters");
            }
        }

        bool isParametersValid(ConnectionParamSerial serialParams)
        {
            return true;
        }

        public void swithToP3k(String port)
        {
            try {
               // Opens the named port on its own at 9600 baud, writes the same fixed four-byte
               // sequence that ping sends, and closes it. Any failure, such as a busy port, is
               // ignored, so the caller gets no signal either way.
               SerialPort dummySerialPort = new SerialPort(port, 9600);
               dummySerialPort.Open();

               byte[] data = new byte[4];
               data[0] = 0x38;
               data[1] = 0x80;
               data[2] = 0x83;
               data[3] = 0x81;

               dummySerialPort.Write(data, 0, 4);

               dummySerialPort.Close();
            }
            catch {
            }
        }


		public override void Connect()
		{
			if (serialParams != null) {

				serialPort = new SerialPort (serialParams.Port, serialParams.baud, serialParams.parity, serialParams.dataSize, serialParams.stopBits);

				serialPort.Close ();
				try {
					serialPort.Encoding = Encoding.UTF8;
					Console.WriteLine("****"+serialPort.ReadBufferSize);
					// Any failure to open is reported as the port being in use, whatever the
					// cause.
					serialPort.Open ();
				} catch {
					serialPort.Close ();
					throw new Exception ("The port is in use");
				}
			

				// Without hasReceiveThread nothing calls ReceiveData from the port. The polling
				// send methods then see _answer fill only if ReceiveData is invoked elsewhere.
				if (serialParams.hasReceiveThread) {
					serialPort.DataReceived += new SerialDataReceivedEventHandler (serialPort_DataReceived);
                }
				
			} else {
				throw new Exception ("No parameters found (Use 'addConnectionParams' before call connect function).");
			}
		}

		void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// Runs on the SerialPort's event thread. Any incoming data counts as a live link
			// before it is even read.
			_isConnected = true;
			ReceiveData ();
		}

		static byte[] GetBytes(string str)
		{
			// Narrows each char to its low byte, so characters above 0xFF lose their high bits.
			// For example, 'A' (0x41) becomes 0x41.
			byte[] bytes = new byte[str.Length];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = (byte)str[i];
			}

			return bytes;
		}

        /// <summary>
        /// Raw bytes gathered across passes while receivedRawData is on. They are reset as
        /// cleanRawData describes.
        /// </summary>
        byte[] rawdata = new byte[0];

        public override void ReceiveData() {


            // Reads one batch and recurses while BytesToRead is still above zero. It returns at
            // once when listening is off or while ReadBytes is mid-read, so event callbacks don't
            // interleave with a reader. Text mode (READ_LINE) either feeds a waiting KMessage
            // helper or reads a line, parses it and replaces _answer. Byte mode reads up to
            // PacketSize bytes, parses them and appends them to _answer.
            if (!activeListening)
            {
                return;
            }
            if(isReadingBytes)
            {
                return;
            }
            // _buffer_data is emptied on each pass and only refilled when fillAnswer is set.
            _buffer_data = new byte[0];

			try {
        
                    // rawdata is dropped when raw capture is off or a clean was requested, but
                    // only if it holds something.
                    if (!receivedRawData || cleanRawData) {
                        if (rawdata.Length>0) {
                                rawdata = new byte[0];
                                cleanRawData = false;
                            }
                        }

                byte[] _rcvData;
                if (protocol.data_type == Protocol.DATA_TYPE.READ_LINE) {

                    //Receiving for kmsgs handling
                    String s = "";


                    // The lock keeps this check-and-append atomic against the KMessage sender.
                    // While its strbuilder is non-null, all text goes there with a timestamp and a
                    // signal on _mrEvnt, and the normal parse path is skipped.
                    lock (KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper)
                    {
                        if (KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder != null)
                        {
                            // Reads with the configured DataEncoding, then restores UTF-8, the
                            // encoding Connect sets.
                            serialPort.Encoding = this.DataEncoding;
                            s = serialPort.ReadExisting();

                            KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.strbuilder.Append(
                            s);
                            KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper.lastReceptionTime
                                = DateTime.Now;
                            KMessage.SynchSendWaitForXLine.kMsgReceiverSenderHelper._mrEvnt.Set();

                            serialPort.Encoding = Encoding.UTF8;
                            return;
                        }
                    }

                    byte[] dummy = null;

                        if (serialParams.connection_type == CONNECTION_TYPE.SERIAL)
                        {
                            //read only line
                            if (receivedRawData)
                            {
                                // Waits a second so more of the burst arrives, then takes every
                                // buffered byte in one read.
                                System.Threading.Thread.Sleep(1000);
                                int bufferSize = serialPort.BytesToRead;
                                dummy = new byte[bufferSize];


                                serialPort.Read(dummy, 0, bufferSize);
                                Console.WriteLine("receiveRawBytes :" + dummy.Length);
                            }
                            else {
                                // ReadLine blocks until the port's NewLine arrives or ReadTimeout
                                // expires. A timeout throws and ends the pass in the catch below.
                                s = serialPort.ReadLine();
                            }
                        }
                        else {

                            //it can be blocked because it does not make new lines
                            serialPort.ReadTimeout = 50;
                            // Connection types other than SERIAL read whatever is buffered rather
                            // than waiting for a line ending.
                            s = serialPort.ReadExisting ();

                        }

                    if (receivedRawData)
                    {

                        // Appends this read onto rawdata by resizing first and then copying into
                        // the new tail. For example, 10 bytes held plus 6 read gives 16, with the
                        // new bytes at positions 10 to 15.
                        Array.Resize(ref rawdata, rawdata.Length + dummy.Length);
                        Array.Copy(dummy, 0, rawdata, rawdata.Length - dummy.Length, dummy.Length);
                        Console.WriteLine("rawdata :" + rawdata.Length);
                    }


					if (s!=null) {
				            ParseData (s);

				        }
					
				    // In text mode _answer is replaced, not appended, so it holds only the latest
				    // line. Its length is the string's char count, which matches the ASCII byte
				    // count because ASCII encodes one byte per char.
				    Array.Resize(ref _answer, s.Length);    
					byte[] tmparray = Encoding.ASCII.GetBytes(s);
					Array.Copy(tmparray, _answer, s.Length);
					                                        
				    _rcvData = Utils.StrToByteArray(s);
				} else {
                    //pasa a byte ARRAY

                    int dataSize = Math.Min(_packetSize, serialPort.BytesToRead);
                    // Reads at most PacketSize bytes per pass. For example, 100 bytes waiting with
                    // size 40 reads 40 now, and the recursion at the end picks up the rest. If
                    // nothing is waiting, the pass ends.
                    if (dataSize <= 0) { return; }

					_rcvData = ReadBytes (dataSize);

                    if (isExistDataEndByte) {
                        // With an end byte set, keeps appending whatever is buffered until the
                        // collected bytes contain that byte. A frame split across arrivals thus
                        // reaches the parser whole.
                        while (!_rcvData.Contains(dataEndByte)) {
                            byte[] tmp = ReadBytes(serialPort.BytesToRead);
                            Array.Resize(ref _rcvData, _rcvData.Length + tmp.Length);
                            Array.Copy(tmp, 0, _rcvData, _rcvData.Length - tmp.Length, tmp.Length);
                        }                    
                    }

                    // The parser takes the array by ref and may replace it. What gets appended to
                    // _answer is whatever it leaves.
                    ParseData (ref _rcvData);

                    // Byte mode appends, so _answer grows across passes until a send method resets
                    // it.
                    int tmpLen = _answer.Length;
                    Array.Resize(ref _answer, tmpLen + _rcvData.Length);
                    Array.Copy(_rcvData, 0, _answer, tmpLen, _rcvData.Length);

				}

                if (fillAnswer)
                {
                    // _buffer_data gets the same array reference as _answer, not a copy.
                    _buffer_data = _answer;
                        fillAnswer = false;
                }
					Utils.writeToLogFile ("SR:" + System.Text.Encoding.ASCII.GetString( _answer )); 

                    //Loop recv
                    if (serialPort.BytesToRead > 0) {
                        // Recursion drains data that arrived during this pass, and each level adds
                        // a stack frame.
                        ReceiveData();
                    }

			} catch (Exception e) {
				// Read timeouts and parse errors end the pass with only this console line.
				// Anything appended earlier stays in _answer.
				Console.WriteLine (e.Message);
			}

		}

		public override void Disconnect()
		{
			// Closes the port and clears _isConnected. If the port was never opened, serialPort is
			// null and the catch prints the error instead of throwing.
			try {
				serialPort.Close ();

				if (_isConnected) {
					serialPort.Close ();
					_isConnected = false;
				}

			} catch(Exception e){
				Console.WriteLine (e.Message);
			}
		}

		public override bool isConnected()
		{
			// Set by incoming data and by a successful ping. Cleared by a failed ping, a "device
			// is not connected" send error or Disconnect. It does not track whether the port is
			// open.
			return _isConnected;
		}

		public override void Send(string data)
		{
			// Writes without waiting for a reply. WriteTimeout comes from recievieTimeOut, and an
			// error mentioning "device is not connected" marks the link down.
			if (serialPort.IsOpen) {
				try {
					 Console.WriteLine ("W:" + data);
					
					serialPort.WriteTimeout = serialParams.recievieTimeOut;
					serialPort.Write (data);
    
					Utils.writeToLogFile ("Sending : " + data);

				} catch (Exception error) {
				    if(error.Message.Contains("device is not connected")){
				        _isConnected=false;
			    	}
					Console.WriteLine (error.Message);
				}
			} else {
				Console.WriteLine ("Not connected");
			}
		}



		/**		
     * Sends an array of byte.  Construct the header assigning:
     * packet ID and the text length.
     */
		//  0     1     2     3      //bytes
		// msb - lsb | msb - lsb
		public override string SendEDIDFileWaitResponse(byte[] data){


			// Sends data in packets of PacketSize bytes, each framed as a 2-byte packet id, a
			// 2-byte length, the payload, then a checksum byte and an end byte, both written as 0.
			// Each packet needs an OK reply before the next. For 100 bytes and size 40 it sends
			// payloads of 40, 40 and 20 with length fields 42, 42 and 22. It needs _isConnected
			// and an open port.
			if (_isConnected) {

				if (serialPort.IsOpen) {

					try {


						// The buffer holds a full frame: payload plus 6 framing bytes. Shorter
						// final packets reuse it, and only the first numBytesThisPacket+6 bytes
						// are written.
						int SEND_BUFFER_MAXSIZE = _packetSize + 6;

						int lastSentByteIdx = 0;
						int numDataBytesToSend = data.Length;
						byte[] buffer = new byte[SEND_BUFFER_MAXSIZE];


						serialPort.WriteTimeout = (int)(serialParams.ResponseWaitInSeconds * 1000);

						DateTime timeOutReceived = DateTime.Now.AddSeconds(serialParams.ResponseWaitInSeconds);


						int packetCounter = 0;
						while (lastSentByteIdx < numDataBytesToSend)
						{

							// Both are reset per packet so the polling below sees only this
							// packet's reply.
							fillAnswer = true;
							_answer = new byte[0];
							if (cancelFileSend)
							{
								break;
							}

							timeOutReceived = DateTime.Now.AddSeconds(serialParams.ResponseWaitInSeconds);

							packetCounter++;
							int numBytesThisPacket = Math.Min(_packetSize, numDataBytesToSend - lastSentByteIdx);

							// set packetID
							buffer[0] = (byte)(packetCounter / 256);
							// Big-endian 16-bit packet id. For example, packet 300 gives bytes 1
							// and 44.
							buffer[1] = (byte)(packetCounter % 256);

							// set data length
							buffer[2] = (byte)((numBytesThisPacket + 2) / 256);
							// The length covers the payload plus the 2 trailing bytes, big-endian.
							// A 40-byte payload gives 0 and 42.
							buffer[3] = (byte)((numBytesThisPacket + 2) % 256);

							// copy actual packet_data
							Array.Copy(data, lastSentByteIdx, buffer, 4, numBytesThisPacket);

							//  set packet_cs
							buffer[4 + numBytesThisPacket] = 0;

							//set packet_end_of_data
							buffer[5 + numBytesThisPacket] = 0;


							serialPort.Write(buffer, 0, numBytesThisPacket + 6);
							lastSentByteIdx += numBytesThisPacket;

							// Polls in 100 ms steps for ReceiveData to put anything into _answer.
							// The deadline restarts for each packet.
							while ((_answer.Length == 0) && (timeOutReceived > DateTime.Now))
							{
								System.Threading.Thread.Sleep(100);
							}


							// An empty reply ends the whole upload with "Time Out". Earlier
							// packets stay sent.
							if (_answer.Length == 0) {
								//No response
								Console.WriteLine ("Serial Response Time Out");
								return "Time Out";

							}
							String response = System.Text.Encoding.ASCII.GetString(_answer);
							_answer = new byte[0];
							// Any reply without OK aborts the upload, makes an empty progress call
							// and returns the device's text.
							if (!response.Contains("OK"))
							{
								//No response
								Console.WriteLine("Serial Response Time Out");
								callFilePacketWasSend(0, 0, "");
								return response;
							}

							// Progress is the packet number out of ceil(total/size), for example
							// packet 2 of ceil(100/40)=3.
							callFilePacketWasSend(packetCounter, (int)Math.Ceiling((double)numDataBytesToSend / _packetSize), null);
						}

						// After the last packet, waits up to 2 seconds for a closing " OK" or an
						// ERR line.
						timeOutReceived = DateTime.Now.AddSeconds(2);
						_answer = new byte[0];
						while (timeOutReceived > DateTime.Now)
						{
							System.Threading.Thread.Sleep(3);

							if (_answer.Length > 0)
							{
							String response = System.Text.Encoding.ASCII.GetString(_answer);
							if (response.Contains("ERR"))
							{
								//The string contains error warnings
								string response_err = "";
								// Returns the whole reply, but passes only the text from the first
								// ERR onward to the progress callback.
								response_err = response.Substring(response.IndexOf("ERR"));
								Console.WriteLine(response_err);
								callFilePacketWasSend(0, 0, response_err);
								fillAnswer = false;
								return response;
							}

							if (response.Contains(" OK"))
							{
							break;						}
						}
					}

					fillAnswer = false;


					// Returns whatever accumulated in that window, which is empty if the device
					// sent nothing.
					return System.Text.Encoding.ASCII.GetString(_answer);

				} catch (Exception e) {
					fillAnswer = false;
					Console.WriteLine (e.ToString ());
				}
					return string.Empty;
				} else {
					Console.WriteLine ("Not connected");
				}
			} else {
				//not connected
				Console.WriteLine ("Not connected");
			}
			return string.Empty;

		}

        public override string SendWaitResponse(string data) {
           // Defaults to "OK" as the expected reply and ResponseWaitInSeconds as the deadline.
           return SendWaitResponse(data, serialParams.ResponseWaitInSeconds);
        }

        public override string SendWaitResponse(byte[] data)
        {
            // Byte form of the same defaults.
            return SendWaitResponse(data, "OK", serialParams.ResponseWaitInSeconds);
        }


        public override string SendWaitResponse(string data, long waitForResponseSeconds)
        {
            return SendWaitResponse(data, "OK", waitForResponseSeconds);
        }

        public override string SendWaitResponse(string data, string responseString) {
            // Custom reply text uses ResponseBufferWaitInSeconds rather than
            // ResponseWaitInSeconds.
            return SendWaitResponse(data, responseString, serialParams.ResponseBufferWaitInSeconds);
        }

		public override string SendWaitResponse(string data, string responseString, long waitForResponseSeconds){

			// Writes the text and, while activeListening is on, polls the buffers filled by
			// ReceiveData until the expected reply, READY, ERR or "OK\r" appears or the deadline
			// passes. With listening off, it discards pending input first and then reads one line
			// itself after half a second, with a 5 s read timeout.
			String tmp_data="";

            try {

                // Removing before adding keeps exactly one DataReceivedWithID subscription however
                // often this runs, since delegate removal matches on target and method.
                if (protocol is Protocol3000) {
                    ((Protocol3000)protocol).dataReceivedWithID -= new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(DataReceivedWithID);
                    ((Protocol3000)protocol).dataReceivedWithID += new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(DataReceivedWithID);
                }

                if (!activeListening) {
                    cleanBuffer();
                }
                // Both reply buffers and fillAnswer are reset before the write, so a reply
                // arriving right after it is kept.
                _recP3Kdata = string.Empty;
                _answer = new byte[0];
                fillAnswer = true;


                Console.WriteLine("W:" + data);

                serialPort.WriteTimeout = (int)(waitForResponseSeconds * 1000);
				serialPort.Write (data);

				Utils.writeToLogFile ("Sending : " + data);

                if (activeListening)
                {//Read only if the listening mode is active
                    DateTime timeOutReceived = DateTime.Now.AddSeconds(waitForResponseSeconds);

                    // Polls continuously, with no sleep, until a match or the deadline. The loop
                    // also ends on time with no match.
                    while (timeOutReceived > DateTime.Now)
                    {

                        if (IsCheckOnlyDataReceivedWithId)
                        {
                            if (!string.IsNullOrEmpty(_recP3Kdata) && (_recP3Kdata.Contains(responseString) || _recP3Kdata.Contains("READY")
                                                     || _recP3Kdata.Contains("ERR") || _recP3Kdata.Contains("OK\r")))
                            {
                                Console.WriteLine("Found READY");
                                break;
                            }
                        }
                        else
                        {
                            if (_answer.Length > 0) {
                                String s_resp = Encoding.ASCII.GetString(_answer);

                                if (s_resp.Contains(responseString) || s_resp.Contains("READY")
                                                     || s_resp.Contains("ERR") || s_resp.Contains("OK\r"))
                                {
                                   Console.WriteLine("Found READY");
                                    break;
                                }
                            }
                        }
                    }
                    // Timeout is judged by _answer being empty, even in _recP3Kdata mode. A
                    // partial reply without a match is still returned below.
                    if (_answer.Length == 0) {
                        Console.WriteLine("Serial Response Time Out");
                        tmp_data = "ERROR Time out";
                        return tmp_data;
                    }
                    
                    fillAnswer = false ;
                    
                    if (IsCheckOnlyDataReceivedWithId)
                    {
                        tmp_data = _recP3Kdata;

                    }
                    else {
                        tmp_data = Encoding.ASCII.GetString(_answer);
                    }
 
                }
                else { 
                    //Read directly
                    try {
                        Thread.Sleep(500);
                        serialPort.ReadTimeout = 5000;
                        // Throws TimeoutException after 5 s with no line ending, which is reported
                        // as "TIME OUT".
                        tmp_data = serialPort.ReadLine();
                    } catch {
                        tmp_data = "TIME OUT";
                    }
                    
                }

                return tmp_data;

            } catch (Exception e) {
				Console.WriteLine (e.ToString ());
				// Write failures and other errors return an empty string rather than throwing.
				return string.Empty;
			}

		}

		public override string SendWaitResponse(byte[] data, string responseString, long waitForResponseSeconds){

			// Byte variant of the wait above: it empties _answer, writes, and polls for the same
			// set of replies. It does not set fillAnswer or check activeListening or _recP3Kdata,
			// and it returns "ERROR Time out" when nothing arrived.
			String tmp_data="";

			try {
				_answer = new byte[0];

				serialPort.WriteTimeout = (int)(waitForResponseSeconds * 1000);
				serialPort.Write (data, 0, data.Length);

				DateTime timeOutReceived = DateTime.Now.AddSeconds (waitForResponseSeconds);

				//Wait for dataReceived event to take place before returning a value
				while (timeOutReceived > DateTime.Now)
				{
					if (_answer.Length > 0) {
						String s_resp = Encoding.ASCII.GetString (_answer);

						if (s_resp.Contains (responseString) || s_resp.Contains ("READY")
						    || s_resp.Contains ("ERR") || s_resp.Contains ("OK\r")) {
							break;
						}
					}
				}

				if (_answer.Length == 0) {
					//No response
					Console.WriteLine ("serial Response Time Out");
					tmp_data = "ERROR Time out";
                    return tmp_data;
				}

				fillAnswer = false ;

                tmp_data = Encoding.ASCII.GetString (_answer);

                return tmp_data;

			} catch (Exception e) {
				Console.WriteLine (e.ToString ());
				fillAnswer = false;
				return string.Empty;
			}

		}

		public override string SendFileWaitResponse(byte[] data)
		{
            // Upload with retries. Listening is switched on for the call if it was off, and
            // restored on every exit. Packets are framed as in SendEDIDFileWaitResponse, and each
            // waits up to 20 s for " OK" or ERR. A timeout is retried up to 3 times when
            // protocol_ver_mayor is 2 or more, and ends the upload otherwise.
            bool changelisteningtorecord = false;

            if (!activeListening)
            {
                activeListening = true;
                changelisteningtorecord = true;
            }



			try {

                if (protocol is Protocol3000) {
                    ((Protocol3000)protocol).dataReceivedWithID -= new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(DataReceivedWithID);
                    ((Protocol3000)protocol).dataReceivedWithID += new EventHandler<Protocol3000.DataRecievedWithIDEventArgs>(DataReceivedWithID);
                } 
              

				int SEND_BUFFER_MAXSIZE = _packetSize + 6;

                int lastSentByteIdx = 0;
                int numDataBytesToSend = data.Length;

                DateTime waitForResponse = DateTime.Now.AddSeconds(serialParams.ResponseWaitInSeconds);

                int packetCounter = 0;

                // Packet ids wrap at 65536 when compared with acknowledged ids.
                ulong COUNT_LIMIT = (ulong)Math.Pow(2, 16);
                int TRY_AGAIN_COUNT = 3;

                while (lastSentByteIdx < numDataBytesToSend)
                {
                    if (cancelFileSend)
                    {
                        break;
                    }

                    fillAnswer = true;
                    _answer = new byte[0];

                    packetCounter++;
                    int numBytesThisPacket = Math.Min(SEND_BUFFER_MAXSIZE - 6, numDataBytesToSend - lastSentByteIdx);


                    byte[] buffer = new byte[numBytesThisPacket + 6];


                    // set packetID
                    buffer[0] = (byte)(packetCounter / 256);
                    buffer[1] = (byte)(packetCounter % 256);

                    // BitConverter uses the host byte order. Taking index 1 then 0 yields
                    // big-endian on little-endian hosts, so 42 gives 0 and 42.
                    Byte[] bytepacketlen = BitConverter.GetBytes(numBytesThisPacket + 2);
                    // set data length
                    buffer[2] = bytepacketlen[1];
                    buffer[3] = bytepacketlen[0];


                    // copy actual packet_data
                    Array.Copy(data, lastSentByteIdx, buffer, 4, numBytesThisPacket);

                    //  set packet_cs
                    buffer[4 + numBytesThisPacket] = 0;

                    //set packet_end_of_data
                    buffer[5 + numBytesThisPacket] = 0;

                    // Each packet gets three timeout attempts. The do loop is left only by break
                    // after a reply or by return.
                    TRY_AGAIN_COUNT = 3;
                    do
                    {
                        _recP3Kdata = string.Empty;
                        // Send swallows write errors, so a failed write shows up only as a missing
                        // reply.
                        Send(buffer);

                        Console.WriteLine("packetId = " + packetCounter);
                        Utils.writeToLogFile("Sending Packet : " + packetCounter);


                        DateTime timeOutReceived = DateTime.Now;
                        timeOutReceived = timeOutReceived.AddSeconds(20);
                        while (timeOutReceived > DateTime.Now)
                        {
                            Thread.Sleep(3);
                            if (_answer.Length > 0)
                            {
                                String response = Encoding.ASCII.GetString(_answer);
                                if (response.Contains("ERR"))
                                {
                                    //The string contains error warnings
                                    string response_err = "";
                                    response_err = response.Substring(response.IndexOf("ERR"));
                                    Console.WriteLine(response_err);
                                    callFilePacketWasSend(0, 0, response_err);
                                    if (changelisteningtorecord) {
                                        activeListening = false;
                                    }
                                    return response;
                                }

                                // A " OK" counts from _answer unless only ID-tagged data is
                                // checked, and from _recP3Kdata in either mode.
                                if ((!IsCheckOnlyDataReceivedWithId && response.Contains(" OK")) ||
                                     (!string.IsNullOrEmpty(_recP3Kdata) && _recP3Kdata.Contains(" OK")))
                                {
                                    break;
                                }
                            }
                        }

                        // No reply at all triggers a retry or an abort. Any reply, even one
                        // without " OK", ends the attempts for this packet.
                        if (_answer.Length == 0)
                        {
                            Utils.writeToLogFile("Time out - Protocol Version " + protocol.protocol_ver_mayor + "." + protocol.protocol_ver_minor);
                            if (protocol.protocol_ver_mayor >= 2)
                            {
                                Utils.writeToLogFile("Serial Response Time Out (Retry)- Try Again : " + packetCounter);
                                TRY_AGAIN_COUNT--;
                                if (TRY_AGAIN_COUNT == 0)
                                {//Cancel here
                                    Utils.writeToLogFile("Serial Response Time Out - STOP SENDING");
                                    callFilePacketWasSend(0, 0, "Serial Response Time Out");
                                    if (changelisteningtorecord)
                                    {
                                        activeListening = false;
                                    }
                                    return "Time Out";
                                }
                            }
                            else
                            { //Cancel here
                                Utils.writeToLogFile("Serial Response Time Out (NO Retry)- STOP SENDING");
                                callFilePacketWasSend(0, 0, "Serial Response Time Out");
                                if (changelisteningtorecord)
                                {
                                    activeListening = false;
                                }
                                return "Time Out";
                            }
                        }
                        else {
                            Console.WriteLine(Encoding.ASCII.GetString(_answer));
                            if (protocol is Protocol3000)
                            {
                                // If the device acknowledged a different id, the counter is
                                // rewound. An ack of 5 while sending 7 sets packetCounter to 5, so
                                // the offset below makes packet 6 go next. A higher ack steps back
                                // one, so the same packet is sent again.
                                int? cmdIdAcked = ((Protocol3000)this.protocol).GetSentPacketAcknowledgedId(_answer);
                                int packetIdMod = packetCounter % (int)COUNT_LIMIT;
                                if (
                                    cmdIdAcked.HasValue
                                    &&
                                    cmdIdAcked.Value != packetIdMod)
                                {
                                    if (cmdIdAcked.Value < packetIdMod)
                                    {
                                        packetCounter = (packetCounter / (int)COUNT_LIMIT) * ((int)COUNT_LIMIT) + cmdIdAcked.Value;
                                    }
                                    else
                                    {
                                        --packetCounter;
                                    }
                                    // RETRY

                                }
                            }
                            break;
                        }

                    } while (1 == 1);


                    // The offset is recomputed from packetCounter rather than added to, which lets
                    // a rewound counter resend from an earlier point.
                    lastSentByteIdx = (SEND_BUFFER_MAXSIZE - 6) * packetCounter;

                    callFilePacketWasSend(packetCounter, (int)Math.Ceiling((double)numDataBytesToSend / (SEND_BUFFER_MAXSIZE - 6)), null);
				}
                // After the last packet, waits up to 3 s for a reply where LOAD appears after
                // position 0 and before the last OK.
                DateTime endResponse = DateTime.Now;
                endResponse = endResponse.AddSeconds(3);
                while (endResponse > DateTime.Now)
                {
                    Thread.Sleep(3);
                    if (IsCheckOnlyDataReceivedWithId)
                    {
                        if (!string.IsNullOrEmpty(_recP3Kdata) && _recP3Kdata.IndexOf("LOAD") > 0 && _recP3Kdata.IndexOf("LOAD") < _recP3Kdata.LastIndexOf("OK"))
                        {
                            break;

                        }
                    }
                    else
                    {
                        String tmpresp = Encoding.ASCII.GetString(_answer);
                        if (!string.IsNullOrEmpty(tmpresp) && tmpresp.IndexOf("LOAD") > 0 && tmpresp.IndexOf("LOAD") < tmpresp.LastIndexOf("OK"))
                        {
                            break;
                        }
                    }
                }
     
                fillAnswer = false;
                if (changelisteningtorecord)
                {
                    activeListening = false;
                }
                // Returns the last reply text whether or not that pattern showed up.
                return Encoding.ASCII.GetString(_answer);

			} catch (Exception e) {
				Console.WriteLine ("ERR:" + e.ToString ());
				fillAnswer = false;
	            if (changelisteningtorecord)
	            {
	                activeListening = false;
	            }
	            return string.Empty;
			}
		}

        public override byte[] SendWaitResponseBuffer(string data) {
            // Text is converted with ASCII, so characters outside it become '?'.
            return SendWaitResponseBuffer(Encoding.ASCII.GetBytes(data),10);
        }

        public override byte[] SendWaitResponseBuffer(byte[] data, string checkContain, int waitforseconds = 10) {
            return SendWaitResponseBuffer(data, waitforseconds);
        }

        public override byte[] SendWaitResponseBuffer(byte[] data, int waitforseconds = 10)
        {
			// Switches the protocol to byte mode for the exchange so ReceiveData appends raw
			// chunks. It then waits at least 1 s, and keeps waiting in 1 s steps while nothing has
			// arrived or bytes remain unread, up to waitforseconds. The mode is reset to READ_LINE
			// on the normal path.
			if (_isConnected) {

				if (serialPort.IsOpen) {
					try {

						_answer = new byte[0];

						Console.WriteLine ("W:" + data);

						//this is the current protocol
						protocol.data_type = Protocol.DATA_TYPE.READ_BYTES;

						serialPort.WriteTimeout = serialParams.recievieTimeOut;
						serialPort.Write (data, 0, data.Length);

						DateTime timeOutReceived = DateTime.Now.AddSeconds (waitforseconds);

						Thread.Sleep (1000);
						//Wait for dataReceived event to take place before returning a value
						while (((_answer.Length == 0) || (serialPort.BytesToRead > 0)) && (timeOutReceived > DateTime.Now))
						{
							Thread.Sleep (1000);
						}

						if (_answer.Length == 0) {
							//No response
							Console.WriteLine ("Serial Response Time Out");
						}

						protocol.data_type = Protocol.DATA_TYPE.READ_LINE;
						// Returns the shared _answer array itself, so a later receive or send
						// replaces what the field points to.
						return _answer;

					} catch (Exception e) {

						Console.WriteLine (e.Message);
						return _answer;
					}
				} else {
					Console.WriteLine ("Not connected");
				}
			} else {
				//not connected
				Console.WriteLine ("Not connected");
			}

            return _answer;


	    }

		public override void Send(byte[] data)
		{
			// A null array or a write error is printed and swallowed rather than thrown.
			try {
				if (data==null) {
					Console.WriteLine ("ES NULL");
				}
				serialPort.Write (data, 0, data.Length);
			} catch (Exception e) {
				Console.WriteLine (e.Message);
			}
		}

		public override String Read()
		{
			string tmp_data = null;
			try {
				// ReadLine returns a line or throws, so the loop ends on the first line read. A
				// timeout or closed port exits through the catch and returns null.
				while (true)
				{

					string tmp_data_  = serialPort.ReadLine();
					if (tmp_data_ != null)
					{
						tmp_data=tmp_data_;
						break;
					}
				}
			} catch (Exception e) {
				Console.WriteLine (e.Message);
			}

			return tmp_data;
		}

		public override byte[] ReadBytes(int len)
		{
			// isReadingBytes makes ReceiveData return early while this read runs, and the finally
			// clears it even when Read times out after 3 s. The array is trimmed to the count
			// actually read, so asking for 40 with 12 available returns 12.
			isReadingBytes = true;
			byte[] data = new byte[len];
			serialPort.ReadTimeout = 3000;

			try {
				Array.Resize(ref data, serialPort.Read (data, 0, len));
			} finally {
				isReadingBytes = false;
			}

			return data;
		}

        public override byte[] ReadBytesASCII(int len) {
            // Waits up to 2 s for len bytes to be buffered before reading. A short reply returns
            // whatever arrived by then.
            isReadingBytes = true;
            byte[] data = new byte[len];
            DateTime endTime = DateTime.Now.AddSeconds(2);
            while ((serialPort.BytesToRead < len) && (endTime > DateTime.Now))
            {
                Thread.Sleep(100);
            }
            serialPort.ReadTimeout = 2000;
           
            try
            {
                Array.Resize(ref data, serialPort.Read(data, 0, len));
            }
            finally
            {
                isReadingBytes = false;
            }

            return data;
        }

		public override void ParseData(string data){
			// Both overloads pass straight to the current protocol, which interprets the text or
			// bytes.
			protocol.parseData (data);
		}
		public override void ParseData(ref byte[] data){
			protocol.parseData (ref data);
		}



		public static string[] getPorts(){
			return SerialPort.GetPortNames ();
		}

		//******* HAND SHAKE AND SECURITY CODE *********/
		public override bool ping()
		{

			// Sends the fixed four-byte sequence, then "#\r", expecting OK within 1 s and trying
			// twice. The result sets _isConnected and raises Connected or ConnectionError.
			bool _isReady = false;

			protocol.handShakeReceived = false;

			byte[] handcheck = new byte [] { 0x38, 0x80, 0x83, 0x81 };
		
			Send (handcheck);

			_isReady = SendPing ();
			if (_isReady == false)
				_isReady=SendPing ();
        
       
			if (_isReady) {
				Console.WriteLine ("Handcheck Received");
				_isConnected = true;
				if (Connected != null) {
					Connected ();
				}
			} else {
				Console.WriteLine ("Handcheck NOT Received TIME OUT");
				_isConnected = false;
				if (ConnectionError != null) {
					ConnectionError ();
				}
			}

			return _isReady;

		}

		bool SendPing()
		{
			string resp = SendWaitResponse ("#\r",1);
			// A timeout returns "ERROR Time out" and an error returns an empty string, neither of
			// which contains OK.
			return resp.Contains ("OK");
		}



		public override bool isSecure()
		{

			// Sends the protocol's security query and polls securityReceived up to 5 times at 500
			// ms, about 2.5 s, stopping early once it leaves NONE. Only ON counts as secure.
			bool _isSecure = false;

			Send (protocol.security ());

			int count = 5;
		
			while (count > 0) {
				count--;
				if (protocol.securityReceived != Protocol.SECURITY.NONE) {
                    //Final disponible value
					break;
				}
				Thread.Sleep (500);

			}

            _isSecure = protocol.securityReceived == Protocol.SECURITY.ON ;
			return _isSecure;
		}

        public override void cleanBuffer() {
            // Drops unread bytes from the driver's receive buffer. Bytes already copied into
            // _answer stay.
            serialPort.DiscardInBuffer();
        }

        public void ChangeBaudRate(int newBaudRate)
        {
            // Reopens the existing port at the new rate and stores that rate in serialParams. With
            // no parameters it falls back to Connect, which then throws for lack of them.
            if (serialParams != null)
            {
                serialParams.baud = newBaudRate;
                
                serialPort.Close();
                try
                {
                    serialPort.Encoding = Encoding.UTF8;
                    serialPort.BaudRate = newBaudRate;
                    serialPort.Open();
                }
                catch
                {
                    serialPort.Close();
                    throw new Exception("The port is in use");
                }

                if (serialParams.hasReceiveThread)
                {
                    // Unsubscribing first keeps a single handler, since the one Connect attached
                    // still lives on this SerialPort.
                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                    serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
                }

            }
            else
            {
                Connect();
            }
        }

        private void DataReceivedWithID(object sender, Protocol3000.DataRecievedWithIDEventArgs e)
        {
            // Keeps only the latest ID-tagged command, overwriting earlier ones.
            _recP3Kdata = e.completeCommand;
        }

    }
}
