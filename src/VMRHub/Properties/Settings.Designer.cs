namespace VMRHub.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8080")]
        public string VLCPort
        {
            get
            {
                return ((string)(this["VLCPort"]));
            }
            set
            {
                this["VLCPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1234")]
        public string VLCPassword
        {
            get
            {
                return ((string)(this["VLCPassword"]));
            }
            set
            {
                this["VLCPassword"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool hasAppInstalled
        {
            get
            {
                return ((bool)(this["hasAppInstalled"]));
            }
            set
            {
                this["hasAppInstalled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool isAuthenticationEnabled
        {
            get
            {
                return ((bool)(this["isAuthenticationEnabled"]));
            }
            set
            {
                this["isAuthenticationEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string serverAuthenticationPassword
        {
            get
            {
                return ((string)(this["serverAuthenticationPassword"]));
            }
            set
            {
                this["serverAuthenticationPassword"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5916")]
        public string serverUDPPort
        {
            get
            {
                return ((string)(this["serverUDPPort"]));
            }
            set
            {
                this["serverUDPPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5916")]
        public string serverTCPPort
        {
            get
            {
                return ((string)(this["serverTCPPort"]));
            }
            set
            {
                this["serverTCPPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool autoStartWithSystem
        {
            get
            {
                return ((bool)(this["autoStartWithSystem"]));
            }
            set
            {
                this["autoStartWithSystem"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool checkForUpdatesAtLaunch
        {
            get
            {
                return ((bool)(this["checkForUpdatesAtLaunch"]));
            }
            set
            {
                this["checkForUpdatesAtLaunch"] = value;
            }
        }
    }
}
