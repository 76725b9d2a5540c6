using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using SydaLia.Parameters;
using SydaLia.Properties;

namespace SydaLia.Protocols
{   
    /// <summary>
    /// Xml file parser for any SydaLia implementation. 
    /// </summary>
    public class ProtocolXmlParser
    {
        /// <summary>
        /// The name of the protocol found on the XML
        /// </summary>
        public string ProtocolName = string.Empty;
        /// <summary>
        /// List of commands found on the selected XML file
        /// </summary>
        public List<ProtocolXmlFile.Command> Commands = new List<ProtocolXmlFile.Command>();

        /// <summary>
        /// Generic constructor with custom XML file. It need to be loaded previously.
        /// </summary>
        /// <param name="xml">XML file loaded.</param>
        public ProtocolXmlParser(ProtocolXmlFile xml)
        {
            // Copies the command references into this parser's own list. A null xml or a null
            // Commands throws here.
            ProtocolName = xml.ProtocolName;
            Commands.AddRange(xml.Commands);
        }

        /// <summary>
        /// Generic constructor with default XML files.
        /// </summary>
        /// <param name="fileName">Enum with the default protocol implemented.</param>
        public ProtocolXmlParser(ProtocolName fileName)
        {
            try
            {
                XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ProtocolXmlFile));

                StringReader rd;
                // Picks the embedded XML resource for the enum value. Any value without a case
                // loads P3K.
                switch (fileName)
                {
                    case SydaLia.Protocols.ProtocolName.P3000:
                        rd = new StringReader(Resources.P3000);
                        break;
                    case SydaLia.Protocols.ProtocolName.P3K:
                        rd = new StringReader(Resources.P3K);
                        break;
                    case SydaLia.Protocols.ProtocolName.PLumens:
                        rd = new StringReader(Resources.PLumen);
                        break;
                    case SydaLia.Protocols.ProtocolName.PLumensVP460:
                        rd = new StringReader(Resources.PLumens_VP460);
                        break;
                    case SydaLia.Protocols.ProtocolName.PLumens747:
                        rd = new StringReader(Resources.PLumens_747);
                        break;
                    case SydaLia.Protocols.ProtocolName.PLumens728:
                        rd = new StringReader(Resources.PLumens_728);
                        break;
                    case SydaLia.Protocols.ProtocolName.MV5:
                        rd = new StringReader(Resources.MV5);
                        break;
                    default:
                        rd = new StringReader(Resources.P3K);
                        break;
                }

                ProtocolXmlFile xmlP = (ProtocolXmlFile)ser.Deserialize(rd);
                ProtocolName = xmlP.ProtocolName;
                Commands.AddRange(xmlP.Commands);
                
            }
            catch (Exception ex)
            {
                // On failure the message is printed and the parser keeps an empty name and no
                // commands. Lookups then return an empty string or null.
                Console.WriteLine(ex.Message);
            }
            
        }

        /// <summary>
        /// Find the Command by Id on the xml file loaded.
        /// </summary>
        /// <param name="id">Command related identifier</param>
        /// <returns>Command found, null if it's not found.</returns>
        public ProtocolXmlFile.Command GetCommandByID(string id)
        {
            // Uses an exact, case-sensitive match, and the first command with that id wins.
            foreach (ProtocolXmlFile.Command c in Commands)
            {
                if (c.Id.Equals(id))
                    return c;
            }

            return null;
        }

        /// <summary>
        /// Returns distinct, non-empty group ids in the order they first appear.
        /// </summary>
        public List<string> GetGroupIds()
        {
            List<string> retList = new List<string>();

            foreach (ProtocolXmlFile.Command c in Commands)
            {
                if (c.GroupId.Length > 0 && !retList.Contains(c.GroupId))
                {
                    retList.Add(c.GroupId);
                }
            }

            return retList;
        }

        /// <summary>
        /// isGet picks the Get or Set pair, and isRequest picks its request or response text. An
        /// unknown id gives an empty string, not null.
        /// </summary>
        public string GetCommand(string commandName, bool isGet, bool isRequest)
        {
            foreach (ProtocolXmlFile.Command c in Commands)
            {
                if (c.Id.Equals(commandName))
                {
                    if (isGet)
                    {
                        if (isRequest)
                            return c.Get.Request;
                        else
                            return c.Get.Response;
                    }
                    else
                    {
                        if (isRequest)
                            return c.Set.Request;
                        else
                            return c.Set.Response;
                    }

                }

            }

            return string.Empty;
        }

        /// <summary>
        /// Returns ids in file order, or an empty list when the group has none.
        /// </summary>
        public List<string> FindCommandsByGroupId(string groupId)
        {
            List<string> retList = new List<string>();
            foreach (ProtocolXmlFile.Command c in Commands)
            {
                if (c.GroupId.Equals(groupId))
                {
                    retList.Add(c.Id);

                }

            }

            return retList;
        }

        /// <summary>
        /// Find the command on the xml list by the response.
        /// </summary>
        /// <param name="response">The response to find the command by</param>
        /// <param name="isGet">Set to true if the command for response is get type command</param>
        /// <returns>The Id of the command found.</returns>
        public string FindCommandByResponse(string response, ref bool isGet)
        {
            //for this search, we will use the response given from the projector
            
            foreach (ProtocolXmlFile.Command c in Commands)
            {
                // Commands are scanned in file order, and each Get response is tested before its
                // Set response. When texts repeat, the first exact, case-sensitive match wins.
                if (c.Get.Response.Equals(response))
                {
                    //this means the command is a get command
                    isGet = true;
                    return c.Id;
                }
                if (c.Set.Response.Equals(response))
                {
                    // isGet is written only on a match; on a miss it keeps the caller's value and
                    // an empty string is returned.
                    isGet = false;
                    return c.Id;
                }
            }

            return string.Empty;
        }

    }
}
