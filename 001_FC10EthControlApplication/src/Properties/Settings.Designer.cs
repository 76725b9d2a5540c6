namespace FC10Eth_Control_Application.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get{
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int broadcastLocalPortFC10ETHold
        {
            get
            {
                return ((int)(this["broadcastLocalPortFC10ETHold"]));
            }
            set
            {
                this["broadcastLocalPortFC10ETHold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255.255.255.255")]
        public string broadcastAddress
        {
            get
            {
                return ((string)(this["broadcastAddress"]));
            }
            set
            {
                this["broadcastAddress"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int broadcastLocalPortFC10ETHnew {
            get {
                return ((int)(this["broadcastLocalPortFC10ETHnew"]));
            }
            set {
                this["broadcastLocalPortFC10ETHnew"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Auto")]
        public string networkCardAddress {
            get {
                return ((string)(this["networkCardAddress"]));
            }
            set {
                this["networkCardAddress"] = value;
            }
        }
    }
}
