/*
 * Provides static helpers for regex match positions, an optional timestamped log file, byte and
 * string conversion, and binary copying.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SydaLia
{
    public class Utils
    {
      


        /// <summary>
        /// Logging is off until this is set; while it is false, writeToLogFile does nothing.
        /// </summary>
        public static bool _LOG_FILE_ACTIVE = false;
        
        /// <summary>
        /// Returns the start index of the match at the given index, or -1 when there are not that
        /// many matches. For example, text "a1b2" with pattern "\d" and index 1 gives 3.
        /// </summary>
        public static int checkEquals(string text, string param,int index) {
          Regex rx = new Regex(param);
          MatchCollection matches = rx.Matches(text);
          if (matches.Count <= index) return -1;
          return matches[index].Index;
        }

        public static void writeToLogFile(String text) {
            try
            {
                
                if (_LOG_FILE_ACTIVE)
                {
                    // Each entry is hour, minute, second and millisecond, split by " | ", followed
                    // by the text and CRLF. Write errors are only printed to the console.
                    string logText = DateTime.Now.Hour + " | " + DateTime.Now.Minute +  " | " + DateTime.Now.Second + " | " + DateTime.Now.Millisecond + " | " + text + "\r\n";
                    File.AppendAllText(@"c:/log.txt", logText);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
           
        }

        public static void cleanLogFile()
        {
            try
            {
                File.Delete(@"c:/log.txt");
            }
            catch
            {

            }       
        }

        /// <summary>
        /// Keeps only the low byte of each char; U+00E9 gives 0xE9, while U+0100 gives 0x00.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.ToCharArray().Length];
            char[] chars = str.ToCharArray();
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)chars[i];
            }
            return bytes;
        }

        /// <summary>
        /// To convert a System.String type data to array of Type System.Byte
        /// </summary>
        /// <param name="str">String type data</param>
        /// <returns>Returns BYTE array</returns>
        public static byte[] StrToByteArray(string str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Zeros the destination first, so a shorter source leaves trailing zeros; a longer source
        /// stops at the destination length when the index error is caught.
        /// </summary>
        public static void copyBinData(byte[] source, ref byte[] destination)
        {
            for (int i = 0; i < destination.Length; i++)
            {
                destination[i] = 0;
            }
            for (int i = 0; i < source.Length; i++)
            {
                try
                {
                    destination[i] = source[i];
                }
                catch { break; }
            }
        }

        // rebuilds a string of a byte array as comma separated decimal values
        public static string ByteArrayToDecimal(byte[] bytesVector)
        {
            string decimalText = string.Empty;
            string byteText = string.Empty;

            if (bytesVector == null)
                return string.Empty;

            for (int i = 0; i < bytesVector.Length; i++)
            {
                byteText = bytesVector[i].ToString();
                decimalText = decimalText + byteText + " ";
            }

            // For example, {1, 20, 255} becomes "1,20,255", and an empty array gives an empty
            // string.
            decimalText = decimalText.Trim().Replace(" ", ",");

            return decimalText;
        }
    }
}
