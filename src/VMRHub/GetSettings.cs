/*
 * Reads and writes the application's persisted user settings from a URI query string or from a
 * JSON body, and reports them back as a hand-built JSON object. ChangeSettings splits a JSON
 * "preferences" object into key/value pairs and feeds each one to ExecuteRequest as a synthetic
 * localhost URI. It holds back the authentication flag and password until every other pair is
 * done, then applies them together through UpdateServerAuthentication. Each entry point answers
 * with the same JSON shape: a "preferences" block from GetPreferences and a "status" block from
 * GetStatus.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using VMRHub.CustomTools;
using VMRHub.PCControls;

namespace VMRHub
{
    class GetSettings
    {
        /// <summary>
        /// Name of the boolean setting that is handled apart from the others, because turning it on
        /// also needs a password from the same request.
        /// </summary>
        private readonly string isServerAuthenticationEnabledSettingsKey = "isAuthenticationEnabled";

        /// <summary>
        /// Only the query string of the URI is read, so the host and path do not matter. Failures
        /// such as a missing value, an unknown key or a non-numeric port are swallowed by the
        /// catch, and the current preferences and status are returned in every case.
        /// </summary>
        public string ExecuteRequest(Uri url)
        {
            try
            {
                // The key must arrive in lowercase, because it is compared against the lowercased
                // setting name.
                var key = HttpUtility.ParseQueryString(url.Query).Get("key");
                var value = HttpUtility.ParseQueryString(url.Query).Get("value");

                
                foreach (SettingsProperty property in Properties.Settings.Default.Properties)
                {
                    // Settings names are unique, so at most one property matches. For example, key
                    // "vlcport" matches the "VLCPort" property.
                    if (key != null && key.Equals(property.Name.ToLower()))
                    {
                       
                        // The type of the setting's current value picks the parsing rule: booleans
                        // come from the text, and everything else is stored as the raw string or
                        // passed to VLC.
                        if (Properties.Settings.Default[property.Name].GetType() == typeof(bool))
                        {
                            if (property.Name.Equals(isServerAuthenticationEnabledSettingsKey))
                            {
                                // The authentication flag is handed off so the password in the
                                // same query can be stored with it.
                                UpdateServerAuthentication( url);
                                break;
                            }
                            // Any casing of "true" gives true, and any other text gives false; a
                            // missing value throws and is swallowed.
                            Properties.Settings.Default[property.Name] = value.ToLower().Equals("true");
                            Properties.Settings.Default.Save();
                            break;
                        }
                        else
                        {
                            switch (property.Name)
                            {
                                // The VLC password is passed to the VLC web interface setup with
                                // an empty port instead of being written to settings here.
                                case "VLCPassword":
                                    new VLC().SetupVLCWebInterface(value, "");
                                    break;
                                case "VLCPort":
                                    // The result is discarded; this only makes non-integer ports
                                    // throw, so the outer catch skips the VLC setup call.
                                    int.Parse(value);
                                    new VLC().SetupVLCWebInterface("", value);
                                    break;
                                default:
                                    // Other non-boolean settings are stored as strings and saved
                                    // at once.
                                    Properties.Settings.Default[property.Name] = value.ToString();
                                    Properties.Settings.Default.Save();
                                    break;
                            }
                            
                        }
                    }
                }
            }
            catch { }

            // The two blocks are joined inside one pair of braces, for example { "preferences" :
            // {...},"status": {...} }.
            return "{ " + GetPreferences() + "," + GetStatus() + " }";
        }

         /// <summary>
         /// Enables authentication only when value is "true" (any casing) and the password is
         /// non-empty; any other value turns it off. Turning it off leaves the stored password in
         /// place. Errors, such as a missing key or value, are swallowed.
         /// </summary>
         private void UpdateServerAuthentication(Uri url)
        {
            try
            {
                var key = HttpUtility.ParseQueryString(url.Query).Get("key");
                var value = HttpUtility.ParseQueryString(url.Query).Get("value");
                var password = HttpUtility.ParseQueryString(url.Query).Get("password");

                if (key.Equals(isServerAuthenticationEnabledSettingsKey.ToLower()))
                {
                    if(value.ToLower().Equals("true") && !string.IsNullOrEmpty(password)) 
                    {
                        Properties.Settings.Default.isAuthenticationEnabled = true;
                        Properties.Settings.Default.serverAuthenticationPassword = password;
                        Properties.Settings.Default.Save();
                    }
                    else
                    {
                        Properties.Settings.Default.isAuthenticationEnabled = false;
                        Properties.Settings.Default.Save();
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// Expects a body like {"preferences":{"VLCPort":"8080",...}}. Each preference is applied
        /// one by one, the discovery servers are restarted even when parsing fails, and the fresh
        /// preferences and status are returned.
        /// </summary>
        public string ChangeSettings(string settings)
        {
            try
            {
                Dictionary<string, object> resultJson = JObject.Parse(settings).ToObject<Dictionary<string,object>>();
                if (resultJson.ContainsKey("preferences")) 
                {
                     resultJson.TryGetValue("preferences", out object data);

                     // The preference object is serialized back to JSON and reparsed so that every
                     // value becomes a string.
                     var dictResult = JObject.Parse(JsonConvert.SerializeObject(data)).ToObject<Dictionary<string, string>>();

                    // These stay empty unless the body supplies them, and empty text counts as
                    // "off" or "no password" in UpdateServerAuthentication.
                    string serverAuth = "";
                    string serverAuthPassword = "";

                    foreach (var item in dictResult)
                    {
                       
                        // Keys here are matched case-sensitively against the setting names, unlike
                        // ExecuteRequest, which lowercases them first.
                        if (item.Key.Equals(isServerAuthenticationEnabledSettingsKey))
                        {
                            serverAuth   = item.Value.ToLower();
                        }
                        else if(item.Key.Equals("serverAuthenticationPassword"))
                        {
                            serverAuthPassword = item.Value.ToString();
                        }
                        else 
                        {
                            // Only a Uri object is built, with no network call. ExecuteRequest
                            // just reads its query, with the key lowercased to fit that method's
                            // comparison.
                            var uri = new Uri($"http://localhost:5915/requests/settings?key={Uri.EscapeDataString(item.Key.ToLower())}&value={Uri.EscapeDataString(item.Value)}");
                            ExecuteRequest(uri);
                        }
                         
                    }
                    var uriForServerAuthentication = new Uri($"http://localhost:5915/requests/settings?key={isServerAuthenticationEnabledSettingsKey.ToLower()}&value={Uri.EscapeDataString(serverAuth)}&password={Uri.EscapeDataString(serverAuthPassword)}");
                    // A password sent without the flag is ignored, because authentication is only
                    // updated when the flag key is present.
                    if (dictResult.ContainsKey(isServerAuthenticationEnabledSettingsKey))
                    {
                        UpdateServerAuthentication(uriForServerAuthentication);
                    }
                }
            }
            catch (Exception)
            {
            }

            VMRHub.CustomTools.DeviceDiscoveryServer.GetInstace.RestartServers();

            return GetStatusNSettings();
        }

        public string GetStatusNSettings()
        {

            return "{ " + GetPreferences() + "," + GetStatus() + " }";
        }
        /// <summary>
        /// Only the two password settings are written as quoted strings. Every other value is
        /// lowercased and written bare, so True becomes true and the port string "5915" becomes the
        /// number 5915.
        /// </summary>
        public string GetPreferences()
        {

            String nSettings = "\"preferences\" : {";
            foreach (SettingsProperty property in Properties.Settings.Default.Properties)
            {
                //Exception on "VLCPassword" an "serverAuthenticationPassword"
                if (property.Name == "VLCPassword" || property.Name == "serverAuthenticationPassword")
                {
                    nSettings = nSettings + "\"" + property.Name + "\":\"" + Properties.Settings.Default[property.Name].ToString() + "\",";
                }
                else
                {
                    //Other properties are written unquoted
                    nSettings = nSettings + "\"" + property.Name + "\":" + Properties.Settings.Default[property.Name].ToString().ToLower() + ",";
                }
            }
            // Strips the trailing comma left by the loop before closing the object.
            nSettings = nSettings.Remove(nSettings.LastIndexOf(",")) + "}";
            return nSettings;
        }

        /// <summary>
        /// Builds the "status" block from the discovery server's running state, the local IP
        /// address and the product version.
        /// </summary>
        public string GetStatus()
        {

            Dictionary<string, bool> boolSettings = new Dictionary<string, bool>();
            boolSettings.Add("isServerRunning", false);

            if (VMRConnectApp.GetInstance.discoveryServer != null && VMRConnectApp.GetInstance.discoveryServer.IsRunning)
            {
                boolSettings["isServerRunning"] = true;
            }

            IEnumerable<string> settings = new Dictionary<string, string>() 
            {
                {"localIPAddress", Utilities.GetInstace.GetLocalIP()},
                {"vmrConnectVersion", Application.ProductVersion}
            }.Select(d => $"\"{d.Key}\": \"{d.Value}\"");

            // The running flag is written as a quoted string, "true" or "false", not as a JSON
            // boolean.
            IEnumerable<string> settinglists = boolSettings.Select(d => $"\"{d.Key}\": \"{d.Value.ToString().ToLower()}\"");

             

            // Gives output such as "status": {"localIPAddress": "...","vmrConnectVersion":
            // "...","isServerRunning": "false"}.
            string nstatus = "\"status\": {" + string.Join(",", settings) + "," + string.Join(",", settinglists) + "}";

            

            return nstatus;
        }

        
    }
}
