/*
 * Answers UDP discovery datagrams from client apps with a JSON description of this machine, and
 * runs the TCP device control server alongside. StartDiscovery starts the control server and
 * caches two prebuilt replies. It then runs StartListening on a new thread, which receives
 * datagrams, ignores any that lack the app key, and sends the reply chosen by GetResponse back to
 * the sender. GetResponse returns the full reply, with ports and VLC details, only when
 * authentication is off or the password matches; it hands control requests to the control server's
 * provider. StopDiscovery closes the socket, waits for the thread and stops the control server, so
 * the single instance can be started again.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using System.Threading;

namespace VMRHub.CustomTools
{
    class DeviceDiscoveryServer
    {
        /// <summary>
        /// Shared key that every discovery datagram must contain; the TCP provider compares control
        /// requests against this same value.
        /// </summary>
        public readonly static string app_authentication_key = "APP_AUTHENTICATION_KEY_PLACEHOLDER";

        private static DeviceDiscoveryServer instance;

        /// <summary>
        /// Initial value only; StartDiscovery replaces it with the port obtained from the
        /// configured setting.
        /// </summary>
        public int listeningPort = 5916; 
        /// <summary>
        /// JSON replies built once per StartDiscovery; the first carries ports and VLC details, the
        /// second leaves them empty.
        /// </summary>
        private string responseMessageToAuthenticatedClients;
        private string responseMessageToNormalClients;

        Thread listenerThread;

        private UdpClient listenerClient;
        
        public ServerEvents.ServerStartedDelegate serverStarted;
        public ServerEvents.ServerStoppedDelegate serverStopped;
        public ServerEvents.ServerErrorDelegate serverError;

        DeviceControlServer deviceControlServer;

        /// <summary>
        /// Set true only after the UDP socket is bound in StartListening, and false again on start
        /// and stop.
        /// </summary>
        public bool IsRunning = false;

        private DeviceDiscoveryServer()
        {

        }

        /// <summary>
        /// Creates the single instance on first access; the private constructor makes this property
        /// the only way to obtain one.
        /// </summary>
        public static DeviceDiscoveryServer GetInstace
        {
            get
            {
                if (instance == null) { instance = new DeviceDiscoveryServer(); }
                return instance;
            }
        }

        public void StartDiscovery()
        {
            IsRunning = false;

            // int.Parse throws on a non-numeric setting, which stops startup before the control
            // server or the listener thread is started.
            listeningPort = Utilities.GetInstace.GetAvailablePort(int.Parse(VMRHub.Properties.Settings.Default.serverUDPPort));

            // Start Device Control server thread
            deviceControlServer = DeviceControlServer.GetInstace;
            deviceControlServer.Start();

            // Built after the control server starts because the full reply reads the control
            // server's listening port; later changes to these details are not sent until
            // StartDiscovery runs again.
            responseMessageToAuthenticatedClients = getResponseForAuthenticatedDevice();
            responseMessageToNormalClients  = getNormalResponse();

            // Start Listening Thread
            listenerThread = new Thread(new ThreadStart(StartListening));
            listenerThread.Start();
        }

        /// <summary>
        /// Method to run in listener thread.
        /// This will listen for DISCOVERY broadcast from client apps, when received it will
        /// respond, back with devices response
        /// </summary>
        private void StartListening()
        {
            try
            {
                // Receive overwrites this endpoint with each sender's address, so the reply below
                // goes back to whoever sent the datagram.
                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                
                listenerClient = new UdpClient(this.listeningPort);
                IsRunning = true;
                // Raised on the listener thread, so handlers run off the thread that called
                // StartDiscovery.
                serverStarted();
                while (true)
                {
                    // Only SocketException is swallowed per datagram, so the loop keeps listening;
                    // any other exception leaves the loop through the outer catches and ends the
                    // thread.
                    try
                    {
                        byte[] data = listenerClient.Receive(ref anyIP);
                        // Datagrams are decoded as ASCII but replies are encoded as UTF-8; a
                        // datagram without the app key gets no reply at all.
                        string strData = Encoding.ASCII.GetString(data);
                        if (strData.Contains(app_authentication_key))
                        {
                            string response = GetResponse(strData);
                            
                            byte[] sendData = Encoding.UTF8.GetBytes(response);
                            listenerClient.Send(sendData, sendData.Length, anyIP);
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            catch (SocketException)
            {
                // Binding failures land here, before IsRunning is set, and are reported through
                // serverError.
                serverError();
            }
            catch
            {
            }
        }

        // Stop device discovery server
        public void StopDiscovery()
        {
            // Closing first makes the blocked Receive call fail, so the thread can leave its loop
            // before Join waits for it.
            listenerClient?.Close();
            if (listenerThread != null)
            {
                // Closing the client ends the listening thread; it is aborted only if it is still
                // running after 2 seconds, since under Mono aborting a thread that is ending can
                // crash the program.
                if (!listenerThread.Join(2000))
                {
                    listenerThread.Abort();
                }
            }

            // Set to null so that we can recreate whole thing again
            listenerThread = null;
            IsRunning = false;

            // stop device control server
            deviceControlServer?.Stop();

            // Raised on the calling thread, after both servers have been stopped.
            serverStopped();
        }

        public void RestartServers()
        {
            // Blocks the calling thread for at least four seconds, plus however long StopDiscovery
            // waits for the listener thread.
            StopDiscovery();
            Thread.Sleep(2000);
            StartDiscovery();
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Method to send appropriate response to the client
        /// </summary>
        /// <param name="request">request string from app</param>
        /// <returns>response from system</returns>
        private string GetResponse(string request)
        {
            try
            {
                // Any message containing the text request is treated as a control message and
                // answered through the control server's provider instead of with a discovery
                // reply.
                if(request.Contains("request"))
                {
                    return getDeviceControlResponse(request);
                    
                }
                if (request.Equals(app_authentication_key))
                {
                    return Properties.Settings.Default.isAuthenticationEnabled ? responseMessageToNormalClients : responseMessageToAuthenticatedClients;
                }
                // Anything else must be a JSON array of UDPRequest; only the first element's
                // password is checked, and bad JSON or an empty array throws into the catch below.
                JavaScriptSerializer jSerializer = new JavaScriptSerializer();
                UDPRequest[] udpRequests = jSerializer.Deserialize<UDPRequest[]>(request);

                if (!Properties.Settings.Default.isAuthenticationEnabled) { return responseMessageToAuthenticatedClients; }
                if (Properties.Settings.Default.isAuthenticationEnabled && (udpRequests[0].vmr_server_password != null && udpRequests[0].vmr_server_password.Equals(Properties.Settings.Default.serverAuthenticationPassword)))
                {
                    return responseMessageToAuthenticatedClients;
                }
                else
                {
                    return responseMessageToNormalClients;
                }
            }
            catch { }
            // Any failure falls back to a freshly built reply without ports or VLC details.
            return getNormalResponse();
        }

        /// <summary>
        /// Method to get response when device authentication is enabled
        /// </summary>
        /// <returns>Response string in JSON Format</returns>
        private string getResponseForAuthenticatedDevice()
        {
            // Carries the details a client needs to connect: the control server's TCP port and the
            // VLC port and password.
            ResponseMessage responseMessage = new ResponseMessage 
                { 
                    device_name = System.Environment.MachineName, 
                    dns_host_name = System.Net.Dns.GetHostName(), 
                    mac_address = Utilities.GetInstace.GetMacAddress(), 
                    is_authentication_enabled = Properties.Settings.Default.isAuthenticationEnabled.ToString(), 
                    vmr_version = System.Windows.Forms.Application.ProductVersion, 
                    web_server_port = "5916",
                    tcp_server_port = deviceControlServer.listeningPort.ToString(),
                    vlc_password = PCControls.VLC.GETVLCPassword,
                    vlc_port = PCControls.VLC.GETVLCPort
                };
            JavaScriptSerializer jSerializer = new JavaScriptSerializer();
            return jSerializer.Serialize(responseMessage);
        }

        /// <summary>
        /// Method to get response when device authentication is disabled
        /// </summary>
        /// <returns>Response string in JSON Format</returns>
        private string getNormalResponse()
        {
            // Same identity fields as the full reply, but every port and VLC field is an empty
            // string.
            ResponseMessage responseMessage = new ResponseMessage { device_name = System.Environment.MachineName, dns_host_name = System.Net.Dns.GetHostName(), mac_address = Utilities.GetInstace.GetMacAddress(), is_authentication_enabled = Properties.Settings.Default.isAuthenticationEnabled.ToString(), vmr_version = System.Windows.Forms.Application.ProductVersion, web_server_port = "", tcp_server_port = "", vlc_password = "", vlc_port = "" };
            JavaScriptSerializer jSerializer = new JavaScriptSerializer();
            return jSerializer.Serialize(responseMessage);
        }

        private String getDeviceControlResponse(String request)
        {
            Request[] requests;
            try
            {
                // Turns newline-separated JSON objects into an array: {"a":1}\n{"b":2}\n becomes
                // {"a":1},{"b":2}, after which the last }, is cut off and }] appended, giving
                // [{"a":1},{"b":2}]. Each object must be followed by a newline; otherwise no }, is
                // found, Remove throws and an empty string is returned.
                request = request.Replace("\n", ",");
                request = request.Substring(request.IndexOf("{"));
                request = "[" + request.Remove(request.LastIndexOf("},")) + "}]";
                JavaScriptSerializer jSerializer = new JavaScriptSerializer();
                requests = jSerializer.Deserialize<Request[]>(request);
            }
            catch (Exception)
            {
                return "";
            }

            String responseStr = "";

            foreach (Request controlRequest in requests)
            {
                // Uses the provider held by the control server, so these requests also advance
                // that instance's last accepted sentTime; replies are joined without a separator.
                responseStr += (deviceControlServer.provider as DeviceControlServiceProvider).GetResponse(controlRequest);
            }

            return responseStr;
        }
    }
}
