/*
 * Holds the state for one pending exchange: a manual-reset event, a reply text buffer and a
 * reception timestamp.
 */
using System;
using System.Text;
using System.Threading;

namespace SydaLia.KMessage
{
    public class KMsgReceiverSenderHelper
    {
        public ManualResetEvent _mrEvnt = new ManualResetEvent(false);
        public DateTime lastReceptionTime = new DateTime();
        public StringBuilder strbuilder = null;
        public KMsgReceiverSenderHelper()
        {
        }
    }
}
