/*
 * Defines the JSON shapes of discovery traffic: the reply describing this machine, and the request
 * that UDP discovery messages are deserialized into.
 */
namespace VMRHub.CustomTools
{
    class ResponseMessage
    {
        public string device_name;
        public string dns_host_name;
        public string mac_address;
        public string web_server_port;
        public string tcp_server_port;
        public string is_authentication_enabled;
        public string vlc_port;
        public string vlc_password;
        public string vmr_version;

        public string vmr_running_os = "win";

        public ResponseMessage() { }
    }
    class UDPRequest
    {
        public string app_authentication_key;
        public string vmr_server_password;
        
        public UDPRequest() { }
    }
}
