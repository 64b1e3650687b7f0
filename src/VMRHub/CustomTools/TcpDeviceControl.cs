/*
 * Answers device control messages on TCP connections. Each received batch of newline-separated
 * JSON objects is rewritten into a JSON array and deserialized into Request objects. Every request
 * is answered by GetResponse, and the replies are concatenated and written back in one write.
 * GetResponse checks the shared app key and, when authentication is enabled, the password. It
 * rejects any request whose sentTime is not above the last accepted one, and only then passes a
 * URI built from the request path to SystemControlsHelper. The discovery server also calls
 * GetResponse for control requests that arrive over UDP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using VMRHub.PCControls;

namespace VMRHub.CustomTools
{
    class DeviceControlServiceProvider : TcpServiceProvider
    {
        SystemControlsHelper systemControlsHelper = new SystemControlsHelper();


        public override object Clone()
        {
            return new DeviceControlServiceProvider();
        }

        public override void OnAcceptConnection(ConnectionState state)
        {
            // Resets the replay check, so the first request after this connection only needs a
            // sentTime above zero.
            previousRequestTime = 0;
            state.Read();
        }

        public override void OnDropConnection(ConnectionState state)
        {
            
        }

        public override void OnDataAvailable(ConnectionState state)
        {
            
        }


        public override void OnReceivedData(ConnectionState state, string receivedString)
        {
            // A null string ends the connection; otherwise the whole batch is answered with a
            // single write.
            if (receivedString != null)
            {
                Request[] requests = null;

                try
                {
                    // Same array rewriting as the discovery server's control path; a batch whose
                    // last object has no trailing newline fails to parse and gets no reply.
                    receivedString = receivedString.Replace("\n", ",");
                    receivedString = receivedString.Substring(receivedString.IndexOf("{"));
                    receivedString = "[" + receivedString.Remove(receivedString.LastIndexOf("},")) + "}]";
                    JavaScriptSerializer jSerializer = new JavaScriptSerializer();
                    requests = jSerializer.Deserialize<Request[]>(receivedString);
                }
                catch (Exception)
                {
                    return;
                }

                String responseStr = "";

                foreach (Request request in requests)
                {
                    responseStr += GetResponse(request);
                }

                byte[] responseBytes = System.Text.Encoding.UTF8.GetBytes(responseStr);
                state.Write(responseBytes, 0, responseBytes.Length);
            }
            else
            {
                state.EndConnection();
            }
        }

        private long previousRequestTime = 0;

        /// <summary>
        /// Method to validate app authentication and handle request
        /// </summary>
        /// <param name="request">request received from app</param>
        /// <returns>response to the app</returns>
        public string GetResponse(Request request)
        {
            // Requests without the shared app key get UnAuthorized before any password or time
            // check.
            if (request.appAuthenticationKey.Equals(DeviceDiscoveryServer.app_authentication_key))
            {
                if (Properties.Settings.Default.isAuthenticationEnabled 
                    && !request.password.Equals(Properties.Settings.Default.serverAuthenticationPassword))
                {
                    return "UnAuthorized";
                }

                // handle request and sent actual response
                String localPath = "http://localhost:5398" + request.request;
                Uri uri = null;

                try
                {
                    uri = new Uri(localPath);
                }
                catch (Exception)
                {
                }

                try
                {
                    // sentTime must parse as a long greater than the last accepted value; for
                    // example, after 1000 is accepted, 1000 or 999 returns Error. Only accepted
                    // requests advance the value.
                    long newTime = long.Parse(request.sentTime);
                    
                    if (newTime > previousRequestTime)
                    {
                        previousRequestTime = newTime;
                        return systemControlsHelper.Execute(uri);
                    }
                    else
                    {
                        return "Error";
                    }
                }
                catch { return "Error"; }
            }
            else
            {
                return "UnAuthorized";
            }
        }     
    }

    /// <summary>
    /// JavaScriptSerializer fills these fields by name; any field absent from the JSON keeps its
    /// empty-string default.
    /// </summary>
    class Request
    {
        public string appAuthenticationKey = string.Empty;
        public string password = string.Empty;
        public string request = string.Empty;
        public string sentTime = string.Empty;

        public Request()
        {
            
        }
    }
}
