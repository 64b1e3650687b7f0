namespace VMRHub.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed partial class InternalSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static InternalSettings defaultInstance = ((InternalSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new InternalSettings())));

        public static InternalSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int randomNumber
        {
            get
            {
                return ((int)(this["randomNumber"]));
            }
            set
            {
                this["randomNumber"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.DateTime appInstalledTimeStamp
        {
            get
            {
                return ((global::System.DateTime)(this["appInstalledTimeStamp"]));
            }
            set
            {
                this["appInstalledTimeStamp"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int appStartedCount
        {
            get
            {
                return ((int)(this["appStartedCount"]));
            }
            set
            {
                this["appStartedCount"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool hasConnectedToPhoneOnce
        {
            get
            {
                return ((bool)(this["hasConnectedToPhoneOnce"]));
            }
            set
            {
                this["hasConnectedToPhoneOnce"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastServerStatusDate
        {
            get
            {
                return ((string)(this["LastServerStatusDate"]));
            }
            set
            {
                this["LastServerStatusDate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string lastSettingsVersion
        {
            get
            {
                return ((string)(this["lastSettingsVersion"]));
            }
            set
            {
                this["lastSettingsVersion"] = value;
            }
        }
    }
}
