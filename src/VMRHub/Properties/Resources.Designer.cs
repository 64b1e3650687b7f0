namespace VMRHub.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("VMRHub.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Icon icon
        {
            get
            {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("icon", resourceCulture)));
            }
        }

        internal static string stop_server
        {
            get
            {
                return ResourceManager.GetString("stop_server", resourceCulture);
            }
        }

        internal static string start_server
        {
            get
            {
                return ResourceManager.GetString("start_server", resourceCulture);
            }
        }

        internal static string settings
        {
            get
            {
                return ResourceManager.GetString("settings", resourceCulture);
            }
        }

        internal static string about
        {
            get
            {
                return ResourceManager.GetString("about", resourceCulture);
            }
        }

        internal static string check_updates
        {
            get
            {
                return ResourceManager.GetString("check_updates", resourceCulture);
            }
        }

        internal static string exit_app
        {
            get
            {
                return ResourceManager.GetString("exit_app", resourceCulture);
            }
        }

        internal static string balloon_tip_server_started_title
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_started_title", resourceCulture);
            }
        }

        internal static string balloon_tip_server_started_message
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_started_message", resourceCulture);
            }
        }

        internal static string balloon_tip_server_stopped_title
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_stopped_title", resourceCulture);
            }
        }

        internal static string balloon_tip_server_stopped_message
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_stopped_message", resourceCulture);
            }
        }

        internal static string balloon_tip_server_error_title
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_error_title", resourceCulture);
            }
        }

        internal static string balloon_tip_server_error_message
        {
            get
            {
                return ResourceManager.GetString("balloon_tip_server_error_message", resourceCulture);
            }
        }
    }
}
