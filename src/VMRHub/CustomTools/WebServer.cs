using NHttp;
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace VMRHub.CustomTools
{
    /// <summary>
    /// One shared instance is created on first access of GetInstace.
    /// </summary>
    class WebServer
    {
        private WebServer() { }

        private static WebServer instance;
        public static WebServer GetInstace
        {
            get
            {
                if(instance == null)
                {
                    instance = new WebServer();
                }
                return instance;
            }
        }

        private HttpServer server;

        /// <summary>
        /// These delegates are invoked without null checks, so they must be assigned before Start
        /// or Stop is called.
        /// </summary>
        public ServerEvents.ServerStartedDelegate serverStarted;
        public ServerEvents.ServerStoppedDelegate serverStopped;
        public ServerEvents.ServerErrorDelegate serverError;

        public int listeningPort = 5915;

        // List of custom component pages
        List<DynamicSitePage> dynamicPages = new List<DynamicSitePage>();

        public readonly string SiteRootDirectory = Application.StartupPath + "\\Data\\SiteRoot";

        /// <summary>
        /// This throws if Start has never created a server.
        /// </summary>
        public HttpServerState IsRunning
        {
            get { return server.State; }
        }

        /// <summary>
        /// Routes are matched in registration order, and the first match wins. Register paths with
        /// a trailing "/", because the request path gets one appended before comparison.
        /// </summary>
        public void GET(string absolutePath, Parameters parameters, object responseMessage)
        {
            dynamicPages.Add(new DynamicSitePage() { Path = absolutePath, Params = parameters ,Response = responseMessage});
        }

        public void GET(string absolutePath, object responseMessage )
        {
           // Routes registered without parameters default to MIME "json" and status 200.
           Parameters parameters = new Parameters() { MiMEHeader = "json", statusCode = 200 };
           dynamicPages.Add(new DynamicSitePage() { Path = absolutePath, Params = parameters, Response = responseMessage });
        }

        /// <summary>
        /// It starts the server
        /// </summary>
        public void Start()
        {
            try
            {
                //check if server is already running
                if (server != null)
                {
                    // Start returns early if the server is already started or starting. Otherwise
                    // a new HttpServer replaces the previous one.
                    if (server.State == HttpServerState.Started || server.State == HttpServerState.Starting)
                    {
                        return;
                    }
                }

                server = new HttpServer();
                server.RequestReceived += (s, e) =>
                {
                    GetResponse(e);
                };

                // The port actually used is stored back, so read listeningPort after Start rather
                // than assuming 5915.
                this.listeningPort = Utilities.GetInstace.GetAvailablePort(this.listeningPort);

                // IPAddress.Any listens on every local interface.
                server.EndPoint = new IPEndPoint(IPAddress.Any, this.listeningPort);
                server.Start();
                serverStarted();
            }
            catch (Exception)
            {
                serverError();
            }
        }

        /// <summary>
        /// It stops the server
        /// </summary>
        public void Stop()
        {
            if (server != null)
            {
                if(server.State != HttpServerState.Stopped && server.State != HttpServerState.Stopping)
                {
                    //The stop method actually does nothing but sets the socket accepting loop flag to false. The stop accepting sockets really takes place in the Dispose method of the server object.
                    server.Stop();
                    server.Dispose();
                    serverStopped();
                }
            }
        }

        /// <summary>
        /// It sends the response for the received request.
        /// </summary>
        public void GetResponse(HttpRequestEventArgs e)
        {
            string r_Directory, r_File, physicalFilePath;
            bool isFound = false;
            ServerResponseHelper serverResponse = new ServerResponseHelper();

            HttpRequest request = e.Request;
            HttpResponse response = e.Response;

            // Only the path part is lowercased, so route and file matching ignore case while query
            // values keep theirs.
            Uri url = new Uri(request.Url.GetLeftPart(UriPartial.Path).ToLower() + request.Url.Query);

            if (request.HttpMethod == "POST")
            {
                // Perform POST operation here
                if (url.ToString().Contains("/requests/settings/"))
                {
                    // We extract the Data the user sent
                    var reader = new StreamReader(request.InputStream, System.Text.Encoding.UTF8);
                    string text = reader.ReadToEnd();

                    try
                    {
                        GetSettings settings = new GetSettings();
                        // Status and MIME come from the first registered route. With no routes,
                        // the index throws, is caught, and a 520 page is sent.
                        serverResponse.SendData(settings.ChangeSettings(text), response, this.dynamicPages[0].Params.MiMEHeader, this.dynamicPages[0].Params.statusCode);
                    }
                    catch (Exception)
                    {
                        serverResponse.SendData(serverResponse.GetUnknownErrorMessage(), response, "text/html", (int)StatusCode.UNKNOWNERROR);
                    }
                }
            }
            else if (request.HttpMethod == "GET")
            {
                isFound = false;
                // On Windows, "/docs/a.html" gives "\docs" and "a.html".
                r_Directory = Path.GetDirectoryName(url.AbsolutePath);
                r_File = Path.GetFileName(url.AbsolutePath);

                // This checks the dynamic site paths and invoke their type of nature
                for (int i = 0; i < this.dynamicPages.Count; i++)
                {
                    // We have to end each path with a '/' unless they are equal
                    var uri = "http://localhost:5398" + this.dynamicPages[i].Path;

                    Uri newUri = null;
                    try
                    {
                        newUri = new Uri(uri);
                    }
                    catch(Exception)
                    {
                        // Not a uri
                    }

                    var inputUrl = url.AbsolutePath;
                    // An absolute http URI always has at least "/" as its path, so the last
                    // character exists.
                    if (inputUrl[inputUrl.Length-1] != '/')
                        inputUrl += "/";

                    if (inputUrl == newUri.AbsolutePath) // Means route have matched
                    {
                        try
                        {
                            serverResponse.SendData(this.dynamicPages[i].GetResponseMessage(url), response, this.dynamicPages[i].Params.MiMEHeader, this.dynamicPages[i].Params.statusCode);
                        }
                        catch (Exception)
                        {
                            serverResponse.SendData(serverResponse.GetUnknownErrorMessage(), response, "text/html", (int)StatusCode.UNKNOWNERROR);
                        }

                        isFound = true;
                        // We have invoked the matched page so we break out 
                        // known route dominates over static files
                        break;
                    }
                }

                // If it's dynamic page we stop hare and we don't serve any static file
                if (isFound) return;

                /* 
                Requests like http://localhost:5398/fff/ carry no file name. When r_File has no extension
                it names a folder, so we append it to the r_Directory variable.
                */
                if (r_File.Contains(".") == false)
                {
                    // "/docs" has no dot, so it becomes the folder "\docs" with no file name.
                    r_Directory = Path.Combine(r_Directory ?? "", r_File);
                    r_File = "";
                }

                /*******************************************************/
                // Get u'r physical file Directory do server side mapping
                if (r_Directory == null || r_Directory == @"/")
                {
                    physicalFilePath = SiteRootDirectory;
                }
                else
                {
                    // Windows separators go back to URL form with a trailing "/", e.g. "\docs"
                    // becomes "/docs/". This matches vDirs.Dat keys and lets file names be
                    // appended directly.
                    r_Directory = r_Directory.Replace("\\", "/") + "/";
                    physicalFilePath = serverResponse.GetLocalPath(SiteRootDirectory, r_Directory);
                    if (physicalFilePath.Length == 0)
                    {
                        isFound = false;
                    }
                }

                /*******************************************************/
                /*
                 * If file is not specified
                 * Get The Default File Name
                */
                if (r_File.Length == 0)
                {
                    // A default document is looked up only when the URL names no file.
                    r_File = serverResponse.GetTheDefaultFileName(physicalFilePath);
                    if (r_File.Length == 0)
                        isFound = false;
                    else isFound = true;
                }

                /*
                 * Build the full file path using the file name
                 */
                var r_FilePath = physicalFilePath + r_File;

                // Ensure file exists
                if (physicalFilePath.Length == 0 || File.Exists(r_FilePath) == false || !IsInsideFolder(physicalFilePath, r_FilePath))
                {
                    isFound = false;
                }
                else isFound = true;

                if (isFound == false)
                {
                    //If File Not Found Send 404 Error Page
                    serverResponse.SendData(serverResponse.Get404Message(url.AbsolutePath), response, "text/html", (int)StatusCode.NOTFOUND);
                }
                else
                {
                    /*
                     * Found it,
                     * Now return HTTP response.
                    */

                    //Send response
                    var data = serverResponse.GetFile(r_FilePath);
                    // An unknown extension yields "", which SendData turns into
                    // application/octet-stream.
                    serverResponse.SendData(data, response, serverResponse.GetMimeType(r_File), (int)StatusCode.OK);
                }
            }
        }

        private static bool IsInsideFolder(string folder, string filePath)
        {
            try
            {
                // Both paths are normalised first, then compared by case-insensitive prefix.
                return Path.GetFullPath(filePath).StartsWith(Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 520 is a non-standard code, used here for unexpected errors.
        /// </summary>
        public enum StatusCode { OK = 200, NOTFOUND = 404, UNKNOWNERROR = 520 } ;
    }
}
