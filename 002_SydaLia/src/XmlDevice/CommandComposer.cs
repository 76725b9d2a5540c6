/*
 * Builds outgoing command strings from the commands defined in an XmlDeviceInfoFile.
 * beginNewCommand selects a command into p3001Cmd, setParamValue fills its reply parameters by
 * name, and getCommand serialises it. Calling the other two before beginNewCommand dereferences a
 * null p3001Cmd. The remaining methods format strings without touching that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydaLia.XmlDevice
{
    public class CommandComposer         
    {
        private XmlDeviceInfoFile xmlDeviceInfoFile;
        private XmlDeviceInfoFile.P3001.Command p3001Cmd;
        private SydaLia.Connections.Connection connection;

        readonly object beginNewCommandLock = new object();

        public CommandComposer(XmlDeviceInfoFile xmlDeviceInfoFile)
        {           
            this.xmlDeviceInfoFile = xmlDeviceInfoFile;
        }

        public void beginNewCommand(string commandName, int commandId = 0)
        {
            beginNewCommand(commandName, null, commandId);
        }

        public void beginNewCommand(string commandName, int? kNetID, int commandId = 0)
        {
            // The KNetID on the looked-up command is replaced only when an id is given.
            p3001Cmd = this.xmlDeviceInfoFile.getCommand(commandName,commandId);
            if (kNetID.HasValue)
            {
                p3001Cmd.KNetID = kNetID;
            }
        }

        public void setParamValue(string paramName, string value)
        {
            // Only the first parameter with a matching name is set; an unknown name changes
            // nothing.
            for(int i = 0; i < p3001Cmd.ReplyParameters.Count; i++)
            {
                if (p3001Cmd.ReplyParameters[i].Name == paramName)
                {
                    p3001Cmd.ReplyParameters[i].Content = value;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns single command with or without spec. id.
        /// Parameters must be set using setParamValue()
        /// </summary>
        public string getCommand()
        {
            string paramsStr = "";
            for (int i = 0; i < p3001Cmd.ReplyParameters.Count; i++)
            {
                // Parameters with null Content are skipped, so contents "1", null, "3" give "1,3".
                if (p3001Cmd.ReplyParameters[i].Content != null)
                {
                    paramsStr += p3001Cmd.ReplyParameters[i].Content + ",";
                }
            }

            if (paramsStr.Length > 0)
                paramsStr = paramsStr.Substring(0, paramsStr.Length - 1);
            string kid = "";
            if (p3001Cmd.KNetID != null)
            {
                kid = p3001Cmd.KNetID.ToString() + "@";
            }

            // A space always follows the name, even with no parameters ("#X \r"). With KNetID 2
            // and contents "1,3" the result is "#2@X 1,3\r".
            return "#" + kid + p3001Cmd.Name + " " + paramsStr + "\r";
        }


        /// <summary>
        /// Composes full command
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="param"></param>
        public string composeSingleParamCommand(string commandName, string param)
        {
            return "#" + commandName + " " + param + "\r";
        }

        public string composeSingleParamCommand(string commandName, string param, int kid)
        {
            // For example kid 5, name X and param p give "#5@X p\r".
            return "#" + kid + "@" + commandName + " " + param + "\r";
        }


        /// <summary>
        /// Composes group of commands and returns as list of strings containing commands.
        /// </summary>
        public List<string> composeGroupOfQueries(string groupName, int kid = 1)
        {
            // Each command name of the group becomes a query such as "#1@X?\r" for kid 1. An
            // unknown or empty group returns null rather than an empty list.
            List<string> commadsOfGroup = this.xmlDeviceInfoFile.getQueryCommandsNamesByGroup(groupName);
            if (commadsOfGroup != null && commadsOfGroup.Count > 0)
            {
                List<string> queries = new List<string>(commadsOfGroup.Count);

                foreach (string cmd in commadsOfGroup)
                {
                    string query = "#" + kid + "@" + cmd + "?" + "\r";
                    queries.Add(query);
                }
                return queries;
            }
            return null;
        }

    }
}
