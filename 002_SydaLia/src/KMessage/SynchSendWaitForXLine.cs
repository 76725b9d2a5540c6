/*
 * Sends a request over a connection and blocks until the reply holds at least as many
 * CRLF-terminated lines as the request expects. All callers share one static helper. SendMsg gives
 * it a new buffer and resets its event before sending. It then waits up to 10 seconds for a first
 * signal and re-counts lines after each later signal. Silence or too few lines returns the string
 * "Timeout".
 */
using SydaLia.Connections;
using System;
using System.Text;
using System.Threading;

namespace SydaLia.KMessage
{
    public class SynchSendWaitForXLine
    {
        private static SynchSendWaitForXLine instance = new SynchSendWaitForXLine();
        public static KMsgReceiverSenderHelper kMsgReceiverSenderHelper = new KMsgReceiverSenderHelper();
        
        private Int32 SECONDARY_TIMEOUT = 10000; // 10 secondes
        private Int32 RECEPTION_TIMEOUT = 10000; // 10 secondes

        public static SynchSendWaitForXLine GetInstance() { return instance; }

        public SynchSendWaitForXLine()
        {


        }
        public string SendMsg(Connection connection, IKMsgRequest msg)
        {
            string answer=string.Empty;

            string str = msg.GetCompleteMsg();
            // A null or empty message sends nothing and returns an empty string.
            if (str != null && str.Length!=0)
            {
               Console.WriteLine("SEND: " + str.TrimEnd('\r'));
               // The buffer and event are prepared before Send, so a quick reply is not missed.
               kMsgReceiverSenderHelper.strbuilder = new StringBuilder();
               kMsgReceiverSenderHelper._mrEvnt.Reset();
                 connection.Send(str);
               Int32 nblines = 0;
               if (!kMsgReceiverSenderHelper._mrEvnt.WaitOne(RECEPTION_TIMEOUT))
               {
                  Console.WriteLine("NO RESPONSE!!!");
                  return "Timeout";
               }
            
               while (true) 
               {
                  lock (kMsgReceiverSenderHelper) 
                  {
                     string tmpStr = kMsgReceiverSenderHelper.strbuilder.ToString();
                     Console.WriteLine("s Length: " + tmpStr.Length);
                     nblines = SubstringCount(tmpStr, "\r\n");
                     if (nblines >= msg.NbLineInResponse)
                     {
                         break;
                     }
                     else
                     {
                        // The reset happens inside the lock, so the next wait returns only on a
                        // signal set after this count.
                        kMsgReceiverSenderHelper._mrEvnt.Reset();
                     }
                  }

                  // A quiet gap longer than SECONDARY_TIMEOUT ends the loop. The check below then
                  // decides the result.
                  if ( !kMsgReceiverSenderHelper._mrEvnt.WaitOne(SECONDARY_TIMEOUT))
                  {
                     break;
                  }
               }
            
               answer = kMsgReceiverSenderHelper.strbuilder.ToString();
               kMsgReceiverSenderHelper.strbuilder = null;
               // If NbLineInResponse is 3 but only two CRLFs arrived, the result is "Timeout" even
               // though text arrived.
               if (nblines < msg.NbLineInResponse)
               {
                   Console.WriteLine("INCOMPLETE RESPONSE: " + answer.Replace("\r", ""));
                    return "Timeout";
               }
               Console.WriteLine("RECEIVED: " + answer.Replace("\r", ""));
            }
            return answer;

        }

        private int SubstringCount(string source, string substring)
        {
            int count = 0;

            // Each search restarts one character past the last match. For example, "a\r\nb\r\n"
            // gives 2 and an empty source gives 0.
            for (int i = source.IndexOf(substring); i != -1; i = source.IndexOf(substring, i + 1))
            {
                ++count;
            }

            return count;
        }
    }
}
