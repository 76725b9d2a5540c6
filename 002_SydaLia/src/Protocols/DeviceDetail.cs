namespace SydaLia.Protocols
{
    /// <summary>
    /// Class to represent commands loaded in xml files
    /// Created in order to facilitate pannel binding with properties
    /// </summary>
    public class DeviceDetail
    {
        /// <summary>
        /// class handle pannel refresh after mofications
        /// set true when the comand string is get from xml file 
        /// and paramters are setted
        /// used to enable editable controls\pannel items
        /// </summary>
        public bool Editable = false;
        public string GroupId = string.Empty;
        /// <summary>
        /// Type:STR,NUM,BYTES,IN_ ...
        /// </summary>
        public string AnswerType = string.Empty;
        /// <summary>
        /// 'id' att from xml file
        /// </summary>
        public string Id = string.Empty;
        /// <summary>
        /// Command Name from xml file
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// get request from xml file
        /// </summary>
        public string GetRequest = string.Empty;
        /// <summary>
        /// get response from xml file
        /// </summary>
        public string GetResponse = string.Empty;
        /// <summary>
        /// set request from xml file
        /// </summary>
        public string SetRequest = string.Empty;
        /// <summary>
        /// set response from xml file
        /// </summary>
        public string SetResponse = string.Empty;
        /// <summary>
        /// value from device
        /// </summary>
        public string Value = string.Empty;

        public DeviceDetail(string id)
        {
            Id = id;
        }



        /// <summary>
        /// Applies the atributes from the command
        /// </summary>
        /// <param name="command"></param>
        public void DeviceDetailFromXmlCommand(ProtocolXmlFile.Command command) 
        {
            // A null command is ignored and every field keeps its previous value.
            if (command == null) 
            { 
                return; 
            }
            
            // Only a command whose id matches this detail's id is applied, using a case-sensitive
            // ordinal comparison; any other command changes nothing.
            if (command.Id.Equals(Id))
            {
                // Just copy specific fields
                this.GroupId = command.GroupId;
                this.AnswerType = command.AnswerType;
                this.Name = command.Name;
                // Get and Set are dereferenced without a check, so both must be present on the
                // command.
                this.GetRequest = command.Get.Request;
                this.GetResponse = command.Get.Response;
                this.SetRequest = command.Set.Request;
                this.SetResponse = command.Set.Response;
                // for editable controls
                if (SetRequest.Length > 0) { 
                    Editable = true;
                }
            }
        }

    }
}
