/*
 * Builds the text of device requests and parses their replies for a line protocol in which
 * requests start with '#' and end with a carriage return. AbstractKMsg holds what both directions
 * share: the command name list and the Kid number. Request classes override GetCompleteMsg to add
 * their parameters. Response classes call ParseResponseMsg, which records the raw text, any error
 * code and the Kid before subclasses extract data. The two GEDID response classes cut the same
 * middle line out of a reply, but one parses it as hex text and the other maps its characters to
 * Windows-1252 bytes.
 */
namespace SydaLia
{
    namespace KMessage
    {
        public class AbstractKMsg : IKMsg
        {
            public KMsgType MsgType { get; set; }

            /// <summary>
            /// Reading returns the first name ever added, so setting the property again only
            /// appends to the list and does not change what is read back. Reading it before any
            /// name was set throws, because the list is empty.
            /// </summary>
            public string CmdName
            {
                get
                {
                    return this.cmdNameList[0];
                }
                set
                {
                    AddCmdName(value);
                }
            }

            public void AddCmdName(string name)
            {
                this.cmdNameList.Add(name);
            }

            /// <summary>
            /// Returns the list instance itself, so changes a caller makes to it show up in CmdName
            /// and in later calls.
            /// </summary>
            public System.Collections.Generic.List<string> GetCmdNames()
            {
                return this.cmdNameList;
            }

            /// <summary>
            /// Defaults to 1, the same fallback PullKid uses when no Kid can be read from a reply.
            /// </summary>
            protected int kid = 1;
            public int Kid
            {
                get
                {
                    return this.kid;
                }
                set
                {
                    this.kid = value;
                }
            }

            /// <summary>
            /// Always replaces Kid, either with the number GetKid reads from msg or with 1 when it
            /// finds none; an earlier value is never kept.
            /// </summary>
            public void PullKid(string msg)
            {
                int? possibleKid = GetKid(msg);
                this.kid = (possibleKid != null) ? (int)possibleKid : 1;
            }

            /// <summary>
            /// Looks only at the first '~' and needs '~', two digits and '@' there: for "
            /// ~01@GEDID" the slice is "~01@" and the result is 1. Fewer than four characters from
            /// '~' on makes Substring throw, and non-digits make int.Parse throw; the catch turns
            /// both into null.
            /// </summary>
            private static int? GetKid(string data)
            {
                try
                {
                    int kidIndex = data.IndexOf('~');
                    if (kidIndex < 0)
                        return null;
                    string possibleKid = data.Substring(kidIndex, 4);
                    if (possibleKid[0] == '~' && possibleKid[3] == '@')
                    {
                        possibleKid = possibleKid.Substring(1, 2);
                        return int.Parse(possibleKid);
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Filled by the CmdName setter in derived constructors; field initializers run before
            /// any constructor body, so the list already exists by then.
            /// </summary>
            private System.Collections.Generic.List<string> cmdNameList = new System.Collections.Generic.List<string>();
        }

        public abstract class AbstractKMsgRequest : AbstractKMsg, IKMsgRequest
        {
            /// <summary>
            /// Default of 1 for requests that do not set it; the GEDID requests below set 3.
            /// </summary>
            private int? _nbLineInResposnse = 1;
            public int? NbLineInResponse
            {
                get
                {
                    return this._nbLineInResposnse;
                }
                set
                {
                    this._nbLineInResposnse = value;
                }
            }

            /// <summary>
            /// Base form carries no parameters, e.g. "#GEDID\r"; overrides that add parameters keep
            /// the leading '#' and trailing '\r'.
            /// </summary>
            public virtual string GetCompleteMsg()
            {
                string msg = "#" + CmdName + "\r";
                return msg;
            }

            public virtual void InitExample()
            {

            }

            /// <summary>
            /// The trailing '\r' is trimmed so the text fits on one line, e.g.
            /// "SydaLia.KMessage.GedidKMsg: #GEDID 1".
            /// </summary>
            public override string ToString()
            {
                return this.GetType().ToString() + ": " + this.GetCompleteMsg().TrimEnd(new char[] { '\r' });
            }
        }

        public abstract class AbstractKMsgResponse : AbstractKMsg, IKMsgResponse
        {
            public string MsgResponse { get; set; }

            public string ErrorCode { get; set; }

            // xxxx#ERR_XXX
            public virtual void ParseResponseMsg(string msg)
            {
                // Stored before any parsing, so ToString can fall back to the raw text.
                this.MsgResponse = msg;

                // Searches case-sensitively for the first "ERR" anywhere in the reply. ErrorCode
                // runs from there to the next '\r' or the end, so "~01@GEDID ERR_X\r" gives
                // "ERR_X". With no match, ErrorCode keeps its earlier value, null on a fresh
                // object.
                int errIndex = msg.IndexOf("ERR");
                if (errIndex != -1)
                {
                    int lastCharIndex = msg.IndexOf('\r', errIndex);
                    this.ErrorCode = msg.Substring(errIndex, (lastCharIndex < 0 ? msg.Length : lastCharIndex) - errIndex);
                }

                // Runs last, so the Kid is read from the same text for both error and normal
                // replies.
                PullKid(msg);
            }

            /// <summary>
            /// Trims '\r' from both ends, then splits the text after the first '@' at its first
            /// space only. "~01@GEDID 00 FF" gives ["GEDID", "00 FF"], and text without a space
            /// gives one element; null when there is no '@'.
            /// </summary>
            protected static string[] GetCmdDetails(string data)
            {
                data = data.Trim(new char[] { '\r' });
                int startIndex = data.IndexOf('@');
                if (startIndex < 0)
                    return null;
                string param = data.Substring(startIndex + 1);
                string[] paramArry = param.Split(new char[] { ' ' }, 2); //only split at 1st space found
                return paramArry;
            }

            /// <summary>
            /// Returns the word between the first '@' and the first space. For "~01@GEDID 00",
            /// startIndex is 3 and midIndex is 9, so Substring(4, 5) yields "GEDID"; without a
            /// space, everything after '@' is returned.
            /// </summary>
            public static string GetCmdName(string data)
            {
                data = data.Trim(new char[] { '\r', '\n' });
                int startIndex = data.IndexOf('@');
                int midIndex = data.IndexOf(' ');
                if (startIndex < 0) //has no '@' so there is no param
                    return null;
                if (midIndex >= 0)
                    return data.Substring(startIndex + 1, midIndex - startIndex - 1);
                else
                    return data.Substring(startIndex + 1);
            }

            /// <summary>
            /// Responses print as the raw reply text, which is null until ParseResponseMsg has run.
            /// </summary>
            public override string ToString()
            {
                return this.MsgResponse;
            }
        }


        public class GedidKMsg : AbstractKMsgRequest
        {
            public int EepromIdParam { get; set; }

            public GedidKMsg()
                : base()
            {
                // Shares the GEDID name and type with GedidKMsgVer2; this one sends a single
                // parameter, "#GEDID 1\r" by default, and expects three reply lines.
                MsgType = KMsgType.GEDID;
                CmdName = "GEDID";
                EepromIdParam = 1;
                NbLineInResponse = 3;
            }

            public override string GetCompleteMsg()
            {
                string msg = "#" + CmdName + " " + EepromIdParam + "\r";
                return msg;
            }
        }

        public class GedidKMsgVer2 : AbstractKMsgRequest
        {
            public int StageParam { get; set; }
            public int StageIdParam { get; set; }

            public GedidKMsgVer2()
                : base()
            {
                MsgType = KMsgType.GEDID;
                CmdName = "GEDID";
                StageParam = 0;
                StageIdParam = 1;
                NbLineInResponse = 3;
            }

            public override string GetCompleteMsg()
            {
                // Two comma-separated parameters, giving "#GEDID 0,1\r" with the defaults.
                string msg = "#" + CmdName + " " + StageParam + "," + StageIdParam + "\r";
                return msg;
            }
        }

        public class GedidExtKMsg : AbstractKMsgRequest
        {
            public int EepromIdParam { get; set; }

            public GedidExtKMsg() : base()
            {
                MsgType = KMsgType.GEDID_EXT;
                // Same one-parameter layout as GedidKMsg but with its own name and type, giving
                // "#GEDID-EXT 1\r".
                CmdName = "GEDID-EXT";

                EepromIdParam = 1;
                NbLineInResponse = 3;
            }

            public override string GetCompleteMsg()
            {
                string msg = "#" + CmdName + " " + EepromIdParam + "\r";
                return msg;
            }
        }

        public class GedidResponseKMsg : AbstractKMsgResponse
        {
            public byte[] Edid { get; set; }

            public GedidResponseKMsg()
                : base()
            {
                MsgType = KMsgType.GEDID_RESPONSE;
                CmdName = "GEDID";
            }

            /// <summary>
            /// An error code takes precedence, and the raw reply is shown when no bytes were
            /// decoded. Otherwise each byte prints as two upper-case hex digits followed by a
            /// space, so {0x00, 0xFF} becomes "00 FF " with a trailing space.
            /// </summary>
            public override string ToString()
            {
                if (ErrorCode != null)
                    return ErrorCode;
                if (Edid == null)
                    return base.ToString();

                System.Text.StringBuilder edid = new System.Text.StringBuilder();
                for (int i = 0; i < Edid.Length; i++)
                {
                    edid.AppendFormat("{0:x2}", Edid[i]);
                    edid.Append(' ');
                }
                return edid.ToString().ToUpper();
            }

            public override void ParseResponseMsg(string msg)
            {
                // Called first so that ErrorCode is known before deciding whether to extract data,
                // and so that Kid and MsgResponse are filled for every reply.
                base.ParseResponseMsg(msg);
                // '  ~##@GEDID 00 FF FF FF FF FF FF 00 1E 6D 76 65 60 0F 01 00 03 16 01 03 80 70 3C 78 0A 8D 35 A0 57 48 9B 25 12 50 54 00 00 00 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 57 7D 00 38 7E 40 12 40 08 4A 02 30 50 32 00 B6 2C 42 00 00 1C 00 00 00 10 00 00 00 00 00 00 00 00 00 00 00 00 00 000 00 00 00 00 00 00 00 FE 00 42 32 55 0A 20 20 20 20 20 20 20 20 00 00 00 FE 00 4E 31 38 35 45 56 54 0A 20 20 20 20 20 00 86\r'
                // '  ~##byte A0 byte A1 byte A2 byte A3 byte A4 byte A5 byte A6 byte A7 byte A8\r'

                if (ErrorCode == null && msg != "Timeout")
                {
                    // The data is the text between the end of the first line and the last '\r'
                    // once trailing line breaks are trimmed; the +2 skips a "\r\n" pair. For
                    // "L1\r\nX Y \r\nL3\r\n", startIndex is 4, endIndex is 8 and strEdid is "X Y
                    // ".
                    int startIndex = msg.IndexOf('\r') + 2;
                    int endIndex = msg.TrimEnd(new char[] { '\r', '\n' }).LastIndexOf('\r');
                    string strEdid = msg.Substring(startIndex, endIndex - startIndex);

                    Edid = convertAsciiEDIDtoByteArray(strEdid);
                }
            }

            /// <summary>
            /// Splits on single spaces and drops the last token, so the text is expected to end
            /// with a space: "00 FF " gives "00", "FF" and "" and yields two bytes. Any token that
            /// is not hex, including an empty one from a double space, makes the whole result null.
            /// </summary>
            public static byte[] convertAsciiEDIDtoByteArray(string ascciEdid)
            {
                string[] s = ascciEdid.Split(new char[] { ' ' });
                byte[] edid = new byte[s.Length - 1];
                for (int i = 0; i < edid.Length; i++)
                {
                    try
                    {
                        edid[i] = byte.Parse(s[i], System.Globalization.NumberStyles.HexNumber);
                    }
                    catch
                    {
                        return null;
                    }
                }
                return edid;
            }

            /// <summary>
            /// True when the array is not null and its first six bytes are 0x00 followed by five
            /// 0xFF; bytes after the sixth are not checked.
            /// </summary>
            public static bool IsEdidValid(byte[] edidData)
            {
                return ( edidData != null && edidData[0] == 0x00 &&
                    edidData[1] == 0xFF && edidData[2] == 0xFF && edidData[3] == 0xFF &&
                    edidData[4] == 0xFF && edidData[5] == 0xFF);
            }
        }

        /// <summary>
        /// Handles replies the same way as GedidResponseKMsg except for how the extracted text
        /// becomes bytes.
        /// </summary>
        public class GedidResponseKMsg2 : AbstractKMsgResponse
        {
            public byte[] Edid { get; set; }

            public GedidResponseKMsg2()
                : base()
            {
                MsgType = KMsgType.GEDID_RESPONSE;
                CmdName = "GEDID";
            }

            public override string ToString()
            {
                if (ErrorCode != null)
                    return ErrorCode;
                if (Edid == null)
                    return base.ToString();

                System.Text.StringBuilder edid = new System.Text.StringBuilder();
                for (int i = 0; i < Edid.Length; i++)
                {
                    edid.AppendFormat("{0:x2}", Edid[i]);
                    edid.Append(' ');
                }
                return edid.ToString().ToUpper();
            }

            public override void ParseResponseMsg(string msg)
            {
                base.ParseResponseMsg(msg);
                // '  ~##@GEDID 00 FF FF FF FF FF FF 00 1E 6D 76 65 60 0F 01 00 03 16 01 03 80 70 3C 78 0A 8D 35 A0 57 48 9B 25 12 50 54 00 00 00 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 57 7D 00 38 7E 40 12 40 08 4A 02 30 50 32 00 B6 2C 42 00 00 1C 00 00 00 10 00 00 00 00 00 00 00 00 00 00 00 00 00 000 00 00 00 00 00 00 00 FE 00 42 32 55 0A 20 20 20 20 20 20 20 20 00 00 00 FE 00 4E 31 38 35 45 56 54 0A 20 20 20 20 20 00 86\r'

                if (ErrorCode == null && msg != "Timeout")
                {
                    int startIndex = msg.IndexOf('\r') + 2;
                    int endIndex = msg.TrimEnd(new char[] { '\r', '\n' }).LastIndexOf('\r');
                    string strEdid = msg.Substring(startIndex, endIndex - startIndex);

                    // Maps each character of the extracted line to its one-byte Windows-1252 code,
                    // so the line is taken as raw byte data rather than as space-separated hex
                    // text.
                    System.Text.Encoding latin1 = System.Text.Encoding.GetEncoding("Windows-1252");
                    Edid = latin1.GetBytes(strEdid);
                }
            }
        }
    }
}
