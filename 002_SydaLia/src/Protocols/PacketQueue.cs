/*
 * Keeps a fixed ring of 100000 preallocated byte slots, each width*2+30 bytes long, shared by one
 * producer and one consumer. AddPacket copies into the insert slot and GetNextPacket copies the
 * remove slot out into the caller's buffer. The difference between the received and sent counters
 * decides whether anything is pending.
 */
using System;

namespace SydaLia.Protocols
{
    public class PacketQueue
    {
        /// <summary>
        /// Slot count; both indices wrap back to 0 when they reach this value.
        /// </summary>
        const int arraysize = 100000;

        byte[][] packetsQueue;

        int indexToInsert;
        int indexToRemove;

        int numPacketsReceived;
        int numPacketsSent;
        /// <summary>
        /// The constructor always replaces this default.
        /// </summary>
        int packetSize = 1000;

        public int getPacketSize()
        {
            return packetSize;
        }

        public PacketQueue(int width)
        {
            // Slot length from the width, e.g. width 640 gives 640*2+30 = 1310 bytes per slot.
            packetSize = width * 2 + 30;
            packetsQueue = new byte[arraysize][];
            for (int k = 0; k < packetsQueue.Length; k++)
            {
                packetsQueue[k] = new byte[packetSize];
            }
        }

        public void AddPacket(byte[] data)
        {
            try
            {
                // Data longer than the slot (or null) makes Array.Copy throw; the empty catch then
                // drops the packet without moving the index or counters.
                Array.Copy(data, packetsQueue[indexToInsert], data.Length);

                indexToInsert++;
                numPacketsReceived++;

                // Rebases both counters before they overflow: the pending count received-sent is
                // kept, and sent restarts at 0.
                if (numPacketsReceived >= int.MaxValue - 1000)
                {
                    numPacketsReceived = numPacketsReceived - numPacketsSent;
                    numPacketsSent = 0;
                }

                if (indexToInsert >= arraysize)
                {
                    indexToInsert = 0;
                }
            }
            catch
            {
            }
        }

        public void GetNextPacket(ref byte[] newPacket)
        {
            // With nothing pending, newPacket is left as it was.
            if (numPacketsSent >= numPacketsReceived)
            {
                return;
            }

            try
            {
                // Copies the whole slot regardless of how many bytes AddPacket wrote, so newPacket
                // must hold at least packetSize bytes, and bytes past a short packet are whatever
                // that slot held before.
                Array.Copy(packetsQueue[indexToRemove], newPacket, packetSize);

                indexToRemove++;
                numPacketsSent++;
                if (indexToRemove >= arraysize)
                {
                    indexToRemove = 0;
                }
            }
            catch
            {
            }
        }
    }
}
