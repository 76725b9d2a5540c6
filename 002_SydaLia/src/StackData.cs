/*
 * Keeps a rolling history of strings in a fixed array. Entries are appended until the array fills;
 * then only the newest bufferLen (at most 10) are moved to the front, and appending continues.
 * getLasts reads back one recent entry, and getEdid joins the entries lying between the two newest
 * lines that contain "@GEDID".
 */
using System;
using System.Linq;

namespace SydaLia
{
    public class StackData
    {
        string[] data;
        int index;
        int len;
        bool arranging;

        int bufferLen = 10;

        public StackData(int length)
        {
            this.len = length;
            data = new string[length];
            // bufferLen is capped at length minus one, so compaction always frees at least one
            // slot for the next add. For length 50 it stays at 10; for length 1 it becomes 0.
            bufferLen = Math.Min(bufferLen, length - 1);
        }

        public void add(string dataToAdd)
        {
            data[index] = dataToAdd;
            
            index++;
            if (index == this.len)
            {
                arrangeData();
            }
        }

        private void arrangeData()
        {
            if (this.index > this.bufferLen)
            {
                // reduce the queue to bufferLen
                for (int i = 0; i < this.bufferLen; i++)
                {
                    // With length 50, the fiftieth add copies slots 40 to 49 into slots 0 to 9 and
                    // sets index to 10.
                    this.data[i] = this.data[this.index - this.bufferLen + i];
                }
                this.index = this.bufferLen;
            }
        
        }

        /// <summary>
        /// lasts counts back from the newest entry, so 1 returns the string added last. Values
        /// above bufferLen are clamped, and asking for more entries than are stored returns an
        /// empty string.
        /// </summary>
        public string getLasts(int lasts)
        {
            if (!this.arranging)
            {
                if (lasts > this.bufferLen)
                {
                    lasts = this.bufferLen;
                }
                if (lasts > this.index)
                {
                    return "";
                }
                return this.data[this.index - lasts];
            }
            return "";
        }

        public string getEdid()
        {
            string rc = "";
            int endEdidIndex = -1;
            int beginIndex = 0;
            for (int i = this.index - 1 ; i > this.index - this.bufferLen && i >= 0 ; i --)
            {
                // find the @GEDID
                if (beginIndex == 0)
                {
                    if (data[i].Contains("@GEDID"))
                    {
                        beginIndex = i;
                    }
                }
                else if (data[i].Contains("@GEDID"))
                {
                    endEdidIndex = i;
                    break;
                }
            }

            if (beginIndex == 0 || endEdidIndex == -1)
            {
                return "";
            }

            for (int i = endEdidIndex + 1; i < beginIndex; i++)
            {
                rc += data[i];
            }
            return rc;
        }

    }



}
