/*
 * Defines the XML document that describes a device's variables and its P3001 commands, and loads
 * and saves it with XmlSerializer. XmlDeviceInfoFile is the root, and its nested types map fields
 * to XML attributes or elements. Fields marked XmlIgnore hold run-time values that are neither
 * written nor read. Both file methods report their status as a string, "OK" or an exception
 * message, instead of throwing, and LoadXml replaces the caller's object only when deserialization
 * succeeds. The lookup methods scan the lists in order and return the first match or null.
 */
using System.Windows.Forms;
using System;
using System.IO;
using System.Collections.Generic;
using SydaLia.XmlDevice;


namespace SydaLia
{
    namespace XmlDevice
    {
        [Serializable()]
        public class XmlDeviceInfoFile
        {

            /// <summary>
            /// A name, type and content triple, serialized as attributes; XmlSerializer uses the
            /// parameterless constructor.
            /// </summary>
            public class DevInfoVar
            {
                [System.Xml.Serialization.XmlAttribute("Name")]
                public string Name = string.Empty;
                [System.Xml.Serialization.XmlAttribute("Type")]
                public string Type = string.Empty;
                [System.Xml.Serialization.XmlAttribute("Content")]
                public string Content = string.Empty;

                public DevInfoVar() { }
                public DevInfoVar(string name, string type, string content)
                {
                    this.Name = name;
                    this.Type = type;
                    this.Content = content;
                }
            }

            #region Command Classes

            [Serializable()]
            public class P3001
            {
                public List<Command> Commands = new List<Command>();

                public class Command
                {
                    public enum CommandType { Send, Reply };

                    public enum SpecialCommands { NONE, HANDSHAKE, ERROR };

                    public Command() { }
                    /// <summary>
                    /// Copies every instance field, public and private, into the new object by
                    /// reflection. Reference fields are copied as references, so the copy shares
                    /// the same SendParameters and ReplyParameters lists and Parameter objects with
                    /// the original. Changing a parameter's Content through one therefore changes
                    /// it for both.
                    /// </summary>
                    public Command(Command command)
                    {
                        System.Reflection.FieldInfo[] fi = this.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        foreach (System.Reflection.FieldInfo f in fi)
                        {
                            f.SetValue(this, f.GetValue(command));
                        }
                    }
                    public Command(string name, string friendly_name, string group, string type, int id)
                    {
                        Name = name;
                        FriendlyName = friendly_name;
                        Group = group;
                        Type = type;
                        ID = id;
                    }

                    [System.Xml.Serialization.XmlAttribute("Name")]
                    public string Name = "";
                    [System.Xml.Serialization.XmlAttribute("FriendlyName")]
                    public string FriendlyName = "";
                    [System.Xml.Serialization.XmlAttribute("Group")]
                    public string Group = "";
                    /// <summary>
                    /// The lookups compare Type with the strings "GET" and "SET", so these values
                    /// in the file decide which lookups find a command.
                    /// </summary>
                    [System.Xml.Serialization.XmlAttribute("Type")]
                    public string Type = "";
                    [System.Xml.Serialization.XmlAttribute("ID")]
                    public int ID = 0;
                    /// <summary>
                    /// KNetID and SpecialCommandType are run-time only: XmlIgnore keeps them out of
                    /// the file, so a loaded command has null and NONE until code sets them.
                    /// </summary>
                    [System.Xml.Serialization.XmlIgnore]
                    public int? KNetID = null;

                    [System.Xml.Serialization.XmlIgnore]
                    public SpecialCommands SpecialCommandType = SpecialCommands.NONE;

                    public List<Parameter> SendParameters = new List<Parameter>();
                    public List<Parameter> ReplyParameters = new List<Parameter>();

                    /// <summary>
                    /// Returns the live list, not a copy; a value outside the two enum members,
                    /// possible through a cast, returns null.
                    /// </summary>
                    public List<Parameter> getParameters(CommandType cmdType)
                    {
                        switch (cmdType)
                        {
                            case CommandType.Send:
                                return SendParameters;
                            case CommandType.Reply:
                                return ReplyParameters;
                        }
                        return null;
                    }

                    public class Parameter
                    {
                        public Parameter() { }
                        public Parameter(string name, int order, bool optional, int repeatCounter)
                        {
                            Name = name;
                            Order = order;
                            Optional = optional;
                            RepeatCounter = repeatCounter;
                        }
                        public Parameter(string name, int order, bool optional, int repeatCounter, string content)
                        {
                            Name = name;
                            Order = order;
                            Optional = optional;
                            RepeatCounter = repeatCounter;
                            Content = content;
                        }

                        [System.Xml.Serialization.XmlAttribute("Name")]
                        public string Name = "";
                        [System.Xml.Serialization.XmlAttribute("Order")]
                        public int Order = 0;
                        [System.Xml.Serialization.XmlAttribute("Optional")]
                        public bool Optional = false;
                        /// <summary>
                        /// The default of 1 equals NO_REPEAT and applies when the attribute is
                        /// missing from the file.
                        /// </summary>
                        [System.Xml.Serialization.XmlAttribute("RepeatCounter")]
                        public int RepeatCounter = 1;

                        /// <summary>
                        /// Run-time value of the parameter and not saved; null until code sets it
                        /// or the five-argument constructor is used.
                        /// </summary>
                        [System.Xml.Serialization.XmlIgnore]
                        public string Content = null;

                        public _Format Format = new _Format();

                        public class _Format
                        {
                            /// <summary>
                            /// Has no default, so it is null when the attribute is absent, unlike
                            /// the other string attributes, which start empty.
                            /// </summary>
                            [System.Xml.Serialization.XmlAttribute("FormatType")]
                            public string FormatType;
                            [System.Xml.Serialization.XmlAttribute("Regex")]
                            public string Regex = "";
                            [System.Xml.Serialization.XmlAttribute("NotAllowedChars")]
                            public string NotAllowedChars = "";
                            [System.Xml.Serialization.XmlAttribute("MinChars")]
                            public int MinChars = 0;
                            [System.Xml.Serialization.XmlAttribute("MaxChars")]
                            public int MaxChars = 0;
                            [System.Xml.Serialization.XmlAttribute("Max")]
                            public int Max = 0;
                            [System.Xml.Serialization.XmlAttribute("Min")]
                            public int Min = 0;
                            [System.Xml.Serialization.XmlAttribute("ConstValue")]
                            public string ConstValue = "";

                            /// <summary>
                            /// Both lists start as null rather than empty, so code reading them
                            /// must check for null.
                            /// </summary>
                            public List<OptionsListItem> OptionsList = null;
                            public List<ComplexTypeListItem> ComplexTypeList = null;


                            public class OptionsListItem
                            {
                                [System.Xml.Serialization.XmlAttribute("Name")]
                                public string Name { get; set; }
                                [System.Xml.Serialization.XmlAttribute("Value")]
                                public string Value { get; set; }
                                public OptionsListItem() { }
                                public OptionsListItem(string name, string value)
                                {
                                    Name = name;
                                    Value = value;
                                }
                            }

                            public class ComplexTypeListItem
                            {
                                [System.Xml.Serialization.XmlAttribute("Index")]
                                public int Index { get; set; }
                                [System.Xml.Serialization.XmlAttribute("Name")]
                                public string Name { get; set; }
                                [System.Xml.Serialization.XmlAttribute("Type")]
                                public string Type { get; set; }
                                /// <summary>
                                /// Run-time only and not serialized.
                                /// </summary>
                                [System.Xml.Serialization.XmlIgnore]
                                public string Value { get; set; }

                                public ComplexTypeListItem() { }
                                public ComplexTypeListItem(int index, string name, string type)
                                {
                                    Index = index;
                                    Name = name;
                                    Type = type;
                                }
                            }
                        }

                    }
                }
            }

            #endregion

            /// <summary>
            /// Value meaning a parameter is not repeated; as a const it is not written to the XML.
            /// </summary>
            public const int NO_REPEAT = 1;

            /// <summary>
            /// Written as an attribute of the root element. On load, XmlSerializer first runs the
            /// parameterless constructor, so a file without the attribute keeps "1.0".
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("FormatVersion")]
            public string FormatVersion = "1.0";

            public List<DevInfoVar> devInfoVarList = new List<DevInfoVar>();

            public P3001 Protocol3001 = new P3001();

            #region Methods

            public XmlDeviceInfoFile() { }

            /// <summary>
            /// Case-sensitive linear search returning the first variable with that name, or null.
            /// </summary>
            public DevInfoVar getDevInfoVar(string devInfoVarName)
            {
                foreach (DevInfoVar var in devInfoVarList)
                    if (var.Name == devInfoVarName)
                        return var;
                return null;
            }


            /// <summary>
            /// Returns the first command matching both name and ID, whatever its Type; when a GET
            /// and a SET share a name and ID, list order decides which is returned.
            /// </summary>
            public P3001.Command getCommand(string commandName, int commandId)
            {
                foreach (P3001.Command cmd in Protocol3001.Commands)
                    if (cmd.Name == commandName && cmd.ID == commandId)
                        return cmd;
                return null;
            }

            /// <summary>
            /// Adds the Type string to the match, so getCommand("X", "SET", 0) skips a GET command
            /// with the same name and ID.
            /// </summary>
            public P3001.Command getCommand(string commandName, string commandType, int commandId)
            {
                foreach (P3001.Command cmd in Protocol3001.Commands)
                    if (cmd.Name == commandName && cmd.Type == commandType && cmd.ID == commandId)
                        return cmd;
                return null;
            }

            /// <summary>
            /// Collects the names of GET commands in the group in list order, duplicates included.
            /// An empty result becomes null, so callers must check for null rather than for an
            /// empty list.
            /// </summary>
            public List<string> getQueryCommandsNamesByGroup(string groupName)
            {
                List<string> result = new List<string>();
                foreach (P3001.Command cmd in Protocol3001.Commands)
                    if (cmd.Group == groupName && cmd.Type == "GET")
                        result.Add(cmd.Name);

                return (result.Count > 0) ? result : null;
            }
            #endregion

            #region method  saveXml, loadXml
            /// <summary>
            /// Serializes into a memory buffer through a StreamWriter, then writes the buffer to
            /// filename, replacing any existing file. Returns "OK" on success or the exception
            /// message; nothing is thrown to the caller.
            /// </summary>
            public static string SaveXml(string filename, XmlDeviceInfoFile xml)
            {
                try
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(XmlDeviceInfoFile));
                    MemoryStream ms = new MemoryStream();
                    StreamWriter writer = new StreamWriter(ms);
                    serializer.Serialize(writer, xml);
                    File.WriteAllBytes(filename, ms.ToArray());
                    writer.Close();
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }

                return "OK";
            }

            /// <summary>
            /// Opens the file read-only and assigns device only after Deserialize returns. On any
            /// failure, such as a missing file or malformed XML, the caller's object is left
            /// unchanged and the exception message is returned instead of "OK".
            /// </summary>
            public static string LoadXml(string filename, ref XmlDeviceInfoFile device)
            {
                try
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(XmlDeviceInfoFile));
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        device = (XmlDeviceInfoFile)serializer.Deserialize(fs);
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                return "OK";
            }
            #endregion
        }
    }
}
