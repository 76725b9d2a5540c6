/*
 * Turns received or echoed protocol lines into Command objects defined in
 * XmlDeviceInfoFile.Protocol3001. parseData reads the prefix ('#' for Send, '~' for Reply), an
 * optional two-digit id and the name, then splits the comma-separated parameters. An "ERR n" line
 * becomes an ERROR command and an OK name becomes a HANDSHAKE command. Any other line goes through
 * parseCommand to getCommand, which picks the first same-named definition whose parameter formats
 * accept the values according to isCommandMuch. The matched copy is filled with the values and
 * kept in the public Command field. Any exception along the way makes parseData return whatever
 * command it had built so far, usually null.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;


namespace SydaLia.XmlDevice
{
    public class CommandParser 
    {
        private XmlDeviceInfoFile xmlDeviceInfoFile;
        /// <summary>
        /// Holds the last command built by getCommand; a later failed lookup does not clear it.
        /// </summary>
        public XmlDeviceInfoFile.P3001.Command Command;

        public CommandParser(XmlDeviceInfoFile xmlDeviceInfoFile)
        {
            this.xmlDeviceInfoFile = xmlDeviceInfoFile;
        }

        public XmlDeviceInfoFile.P3001.Command parseData(string data)
        {
            if (data == "")
            {
                return null;
            }

            XmlDeviceInfoFile.P3001.Command cmd = null;

            // For several CRLF-separated lines the last one that parses to a command wins, and
            // earlier results remain when later lines yield null.
            string[] datas = System.Text.RegularExpressions.Regex.Split(data, "\r\n");
            if (datas.Length > 1)
            {
                foreach (string dt in datas)
                {
                    cmd = parseData(dt) ?? cmd;
                }
                return cmd;
            }
            Console.WriteLine("P3K["+data+"]");

            try
            {
                int kNetID = 1;
                string commandName = "";                
                {                    
                    // Group 1 is the prefix, group 3 the two digits before '@', and group 4 the
                    // name made of word characters and hyphens. For "~03@X 5,6" this gives "~",
                    // "03" and "X". Lines not starting with '#' or '~' return null.
                    Match m = Regex.Match(data, "^([#~])((\\d\\d)@)?\\s?([\\w\\-]+).*");

                    if (!m.Success)
                    {                        
                        return null;
                    }

                    if (m.Groups[3].Success)
                    {
                        // The id defaults to 1 when absent; exactly two digits are captured, so
                        // parsing them cannot fail.
                        kNetID = int.Parse(m.Groups[3].Value);
                    }

                    commandName = m.Groups[4].Value;

                    XmlDeviceInfoFile.P3001.Command.CommandType cmdType = XmlDeviceInfoFile.P3001.Command.CommandType.Reply;
                    // '#' marks a Send; the '~' branch keeps the Reply default.
                    if (m.Groups[1].Value == "#")
                    {
                        cmdType = XmlDeviceInfoFile.P3001.Command.CommandType.Send;
                    }
                    else if (m.Groups[1].Value == "~")
                    {
                        cmdType = XmlDeviceInfoFile.P3001.Command.CommandType.Reply;
                    }                    

                    data = data.Replace("  ", " ");



                    // '\r' is removed before splitting, so the last parameter carries no carriage
                    // return.
                    data = data.Replace("\r", "");
                    string[] commands = data.Split(' ');
                    int indexOfParams = data.IndexOf(' ');
                    string parameters = data;

                    // With no space the whole line, header included, becomes the single parameter,
                    // e.g. "#X?" gives ["#X?"].
                    if (indexOfParams > 0)
                    {
                        parameters = data.Substring(indexOfParams);
                    }

                    string[] strParams = parameters.Split(',');
                    for (int i = 0; i < strParams.Length; i++)
                    {
                        strParams[i] = strParams[i].Trim();
                    }                    

                    try
                    {
                        // Strips a trailing OK token as in "5 OK" becoming "5"; a parameter that
                        // is only "OK" makes the index -1 throw, and the catch keeps it unchanged.
                        string res = strParams[strParams.Length - 1];
                        string[] buffer = res.Split(' ');
                        if (buffer[buffer.Length - 1] == "OK\r\n" || buffer[buffer.Length - 1] == "OK\r" || buffer[buffer.Length - 1] == "OK")
                        {
                            strParams[strParams.Length - 1] = buffer[buffer.Length - 2];
                        }
                    }
                    catch
                    {
                    }


                    // "ERR n" anywhere in the line takes precedence over the name. For example
                    // "~01@X ERR 12" gives an ERROR command whose "value" parameter holds "12".
                    m = Regex.Match(data, @"ERR (\d+)");

                    if (m.Success)
                    {
                        cmd = new XmlDeviceInfoFile.P3001.Command();
                        cmd.Name = "ERROR";
                        cmd.SpecialCommandType = XmlDeviceInfoFile.P3001.Command.SpecialCommands.ERROR;

                        cmd.ReplyParameters.Add(new XmlDeviceInfoFile.P3001.Command.Parameter("value", 0, false, 1, m.Groups[1].Value));
                    }
                    else if (commandName == "OK")
                        // if it is "OK"
                    {
                        cmd = new XmlDeviceInfoFile.P3001.Command();
                        cmd.Name = "HANDSHAKE";
                        cmd.SpecialCommandType = XmlDeviceInfoFile.P3001.Command.SpecialCommands.HANDSHAKE;
                    }
                    else
                    {
                        // When no definition matches, getCommand returns null. parseCommand then
                        // throws on setting KNetID, and the outer catch leaves cmd null.
                        cmd = parseCommand(commandName, strParams, kNetID, cmdType);
                    }                    
                }                
            }
            catch
            {
            }

            return cmd;
        }        
       
        private XmlDeviceInfoFile.P3001.Command parseCommand(string commandName, string[] data, int kNetID, XmlDeviceInfoFile.P3001.Command.CommandType cmdType)
        {
            // The trailing '?' is trimmed from the name only when the first parameter contains
            // '?'.
            int index = data[0].IndexOf("?");

            if (index >= 0)
            {
                commandName = commandName.TrimEnd('?');
            }           

            // cmdType decides which parameter list of the definition is matched and filled.
            Command = getCommand(commandName, data, cmdType);
            Command.KNetID = kNetID;
            return Command;
        }

        /// <summary>
        /// Returns command from Xml protocol file by command name and data.
        /// </summary>
        /// <param name="commandName">Command name.</param>
        /// <param name="data">Parameters collection to search for command by values.</param>
        public XmlDeviceInfoFile.P3001.Command getCommand(string commandName, string[] data, XmlDeviceInfoFile.P3001.Command.CommandType cmdType)
        {
            // find all commands with the same name
            for (int i = 0; i < this.xmlDeviceInfoFile.Protocol3001.Commands.Count; i++)
            {
                // Stops at the first definition with this name and only tries it and the entries
                // directly after it with the same name. Same-named definitions elsewhere in the
                // list are never reached.
                if (this.xmlDeviceInfoFile.Protocol3001.Commands[i].Name == commandName)
                {
                    // found at least one command wit name = commandName
                    for (int j = i; j < this.xmlDeviceInfoFile.Protocol3001.Commands.Count; j++)
                    {
                        if(this.xmlDeviceInfoFile.Protocol3001.Commands[j].Name != commandName)
                        {
                            break; // not found
                        }
                        if (isCommandMuch(this.xmlDeviceInfoFile.Protocol3001.Commands[j], data, cmdType))
                        {
                            // found command
                            Command = new XmlDeviceInfoFile.P3001.Command(this.xmlDeviceInfoFile.Protocol3001.Commands[j]);

                            // set values
                            for (int k = 0; k < data.Length && k < Command.getParameters(cmdType).Count; k++)
                            {
                                // Values are assigned by position up to the shorter of the data
                                // and the parameter list.
                                Command.getParameters(cmdType)[k].Content = data[k];
                            }

                            return Command;
                        }
                    }
                    // After one run of same-named definitions without a match the search ends and
                    // null is returned.
                    break;
                }
            }
            return null;
        }
        


        /// <summary>
        /// Checks if Command is correct for data by parameters format
        /// </summary>
        private bool isCommandMuch(XmlDeviceInfoFile.P3001.Command command, string[] data, XmlDeviceInfoFile.P3001.Command.CommandType cmdType)
        {
            // Which parameter definition the current data item is checked against; with no
            // repetition it equals dataIndex.
            int indexOfFirstRepeatedParameter = 0;
            // 0 means the definition follows the data index, a positive value holds the current
            // definition for more items, and -1 holds it for the rest of the data.
            int numberOfRepeattedParameters = 0;

            // Fewer values than defined parameters never match.
            if(data.Length < command.getParameters(cmdType).Count)
            {
                return false;
            }
            

            for (int dataIndex = 0; dataIndex < data.Length; dataIndex++)
            {
                if (numberOfRepeattedParameters == 0)
                {
                    indexOfFirstRepeatedParameter = dataIndex;
                }
                else if (numberOfRepeattedParameters > 0)
                {
                    // While a definition is held, more items must remain after this one than the
                    // count still pending.
                    if (data.Length - dataIndex - 1 - numberOfRepeattedParameters <= 0) // if number of parameters to check is more than rest parameters => this is the issue
                    {
                        return false;
                    }
                    numberOfRepeattedParameters--;
                }
                else if (numberOfRepeattedParameters == -1)
                {
                    // An unbounded repeat needs at least two items from its first position on.
                    if (data.Length - indexOfFirstRepeatedParameter < 2)    // if repeat for 1 parameter - it is not supposed to be repeated. Xml file incorrect
                    {
                        return false;
                    }
                }

                // RepeatCounter 0 holds this definition for all remaining items; a value above 1
                // holds it for that many.
                if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].RepeatCounter == 0)
                {
                    numberOfRepeattedParameters = -1; // means infinity
                }
                else if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].RepeatCounter > 1)
                {
                    numberOfRepeattedParameters = command.getParameters(cmdType)[indexOfFirstRepeatedParameter].RepeatCounter;
                }

                // do check depending on data type                
                if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.FormatType == "INT")
                {
                    int intValue = 0;
                    // INT values must parse and lie within Min..Max inclusive, e.g. with Min 0 and
                    // Max 1 the value "2" fails.
                    if (int.TryParse(data[dataIndex], out intValue) == false
                        || intValue < command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.Min
                        || intValue > command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.Max)
                    {
                        return false;
                    }
                }
                else if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.FormatType == "STRING")
                {
                    // A MinChars or MaxChars of 0 means that bound is not checked.
                    if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.MinChars != 0)
                    {
                        if (data[dataIndex].Length < command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.MinChars)
                        {
                            return false;
                        }
                    }

                    if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.MaxChars != 0)
                    {
                        if (data[dataIndex].Length > command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.MaxChars)
                        {
                            return false;
                        }
                    }

                    if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.Regex != "")
                    {
                        string pattern = command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.Regex;
                        
                        // Regex.Match succeeds on a match anywhere in the value unless the pattern
                        // itself is anchored.
                        if (!Regex.Match(data[dataIndex], pattern).Success)
                        {
                            return false;
                        }
                    }
                }
                else if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.FormatType == "LIST")
                {
                    bool foundInList = false;
                    foreach (var item in command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.OptionsList)
                    {
                        // LIST values must equal an option's Value exactly, case included.
                        if (item.Value == data[dataIndex])
                        {
                            foundInList = true;
                            break;
                        }
                    }
                    if (foundInList == false)
                    {
                        return false;
                    }
                }
                else if (command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.FormatType == "CONST")
                {
                    // CONST values must equal ConstValue exactly.
                    if(data[dataIndex] != command.getParameters(cmdType)[indexOfFirstRepeatedParameter].Format.ConstValue)
                    {
                        return false;
                    }
                }
                else
                {
                    // An unknown format type throws instead of returning false; in parseData this
                    // ends in a null result.
                    throw new Exception("Undefined FormatType.");
                }
                
            }
            return true;
        }
    }
}
