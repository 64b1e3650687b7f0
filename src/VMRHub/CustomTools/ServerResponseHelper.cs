using NHttp;
using System;
using System.IO;
using System.Windows.Forms;

namespace VMRHub.CustomTools
{
    class ServerResponseHelper
    {
        /// <summary>
        /// This Routine returns the requested file stream as byte array.
        /// </summary>
        /// <param name="physicalFilePath">The Physical file path that is requested</param>
        /// <returns>
        /// Returns FileStream
        /// </returns>
        public byte[] GetFile(string physicalFilePath)
        {
            // FileShare.Read lets other readers open the same file while it is being read. The
            // buffer is sized from the file length.
            FileStream fileStreamread = new FileStream(physicalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader reader = new BinaryReader(fileStreamread);
            byte[] data = new byte[fileStreamread.Length];
            reader.Read(data, 0, data.Length);
            reader.Close();
            fileStreamread.Close();
            return data;
        }

        public byte[] Get404Message(string resource)
        {
            // The requested path is HTML-encoded so it is shown as text and not parsed as markup.
            var message = "<html lang=\"en\"><head><title> 404 Error </title></head><body> <h1> 404</br> '" + System.Net.WebUtility.HtmlEncode(resource) + "'  ain't exist here buddy </h1> </body></html>";
            return System.Text.Encoding.UTF8.GetBytes(message);
        }

        public byte[] GetUnknownErrorMessage()
        {
            var message = "<html lang=\"en\"><head><title> Unknown Error </title></head><body> <h1> 520 </br> Oops! Something went wrong.</h1> </body></html>";
            return System.Text.Encoding.UTF8.GetBytes(message);
        }


        /// <summary>
        /// This routine return the url of requested directory and reads it from vDirs.Dat on the basis if it's value
        /// it will return a simple site path of the requested directory defined by vDirs.Dat file itself
        /// </summary>
        /// <returns>
        /// Returns Physical Directory Path
        /// </returns>
        /// <param name="siteRootDirectory">
        /// Natural path to root directory
        /// </param>
        /// <param name="directoryName">
        /// Directory name
        /// </param>        
        public string GetLocalPath(string siteRootDirectory, string directoryName)
        {
            // Each vDirs.Dat line is "virtual;mapping", and the first line whose virtual part
            // equals directoryName wins. The mapping is appended to the startup path. Read errors
            // are swallowed and fall through to the site-root mapping.
            StreamReader objStreamReader = null;
            string sLine = "";
            string sVirtualDir = "";
            string sMappingDir = "";
            int iStartPos = 0;
            directoryName = directoryName.Trim();
            siteRootDirectory = siteRootDirectory.ToLower();
            directoryName = directoryName.ToLower();
            //Open vDirs.Dat - To read virtual directories Line by Line
            try
            {
                objStreamReader = new StreamReader(Application.StartupPath + "\\Data\\vDirs.Dat");
                while ((sLine = objStreamReader.ReadLine()) != null)
                {
                    sLine = sLine.Trim();
                    if (sLine.Contains(";"))
                    {
                        iStartPos = sLine.IndexOf(";");
                        //Convert to LowerCase
                        sLine = sLine.ToLower();

                        sVirtualDir = sLine.Substring(0, iStartPos);
                        sMappingDir = Application.StartupPath + sLine.Substring(iStartPos + 1);

                        if (sVirtualDir == directoryName)
                        {
                            // We escape the loop
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                objStreamReader?.Close();
            }

            // This re-check is needed because a loop that ends without a match leaves the last
            // line's values in sVirtualDir and sMappingDir.
            if (sVirtualDir == directoryName)
            {
                return sMappingDir;
            }
            else
            {
                // The caller passes directoryName as "/name/", so no separator is inserted between
                // the two parts.
                var localPath = siteRootDirectory + directoryName;
                try
                {
                    // The root gets exactly one trailing separator so that "C:\app\SiteRoot"
                    // cannot prefix-match "C:\app\SiteRoot2\x". Paths that resolve outside the
                    // root, such as ones with ".." segments, or invalid paths yield "".
                    var rootFullPath = Path.GetFullPath(siteRootDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    var localFullPath = Path.GetFullPath(localPath);
                    if (!localFullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                return localPath;
            }
        }


        /// <summary>
        /// This routine reads the default document name form the Default.Dat file found in the Data directory.
        /// Each line in this file has a default document name. The function tests them one by one and returns
        /// the very first file that is found.
        /// </summary>
        /// <param name="localDirectory">Base path to resolve relative paths.</param> 
        /// <returns>
        /// Returns Local Directory Path
        /// </returns>
        public string GetTheDefaultFileName(string localDirectory)
        {
            // Names are appended to localDirectory directly, so it must end with a separator.
            // Default.Dat lines are tried in order. If none matches, sLine ends as null, the check
            // runs on the directory itself, File.Exists reports false, and "" is returned.
            StreamReader objStreamReader = null;
            string sLine = "";
            // Open Default.Dat - To read Default Files Line by Line
            try
            {
                objStreamReader = new StreamReader(Application.StartupPath + "\\Data\\Default.Dat");
                while ((sLine = objStreamReader.ReadLine()) != null)
                    if (File.Exists(localDirectory + sLine))
                        break;
            }
            catch (Exception)
            {
            }
            finally
            {
                objStreamReader?.Close();
            }
            if (File.Exists(localDirectory + sLine))
                return sLine;
            else return "";
        }

        /// <summary>
        /// It's the main entry point which sets the appropriate MIME type of the requrested resource.
        /// </summary>
        /// <param name="requestedFile">Requested physical file path</param> 
        /// <returns>
        /// Returns appropriate MIME type of the requested file depending on the extension of the requesetd file
        /// </returns>		
        public string GetMimeType(string requestedFile)
        {
            // The extension keeps its dot, e.g. "index.html" gives ".html", to match a Mimes.Dat
            // line like ".html;text/html". A name with no dot gives "", which matches only a line
            // starting with ";".
            StreamReader objStreamReader = null;
            string sLine = "";
            string sMimeType = "";
            string sFileExt = "";
            string sFileExtInConfig = "";
            requestedFile = requestedFile.ToLower();
            int iStartPos = requestedFile.LastIndexOf(".");
            sFileExt = iStartPos < 0 ? "" : requestedFile.Substring(iStartPos);

            //Open Mimes.Dat - To read Mime types Line by Line
            try
            {
                objStreamReader = new StreamReader(Application.StartupPath + "\\Data\\Mimes.Dat");
                while ((sLine = objStreamReader.ReadLine()) != null)
                {
                    sLine = sLine.Trim();
                    if (sLine.Contains(";"))
                    {
                        iStartPos = sLine.IndexOf(";");
                        sLine = sLine.ToLower();
                        sFileExtInConfig = sLine.Substring(0, iStartPos);
                        sMimeType = sLine.Substring(iStartPos + 1);

                        if (sFileExtInConfig == sFileExt)
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                objStreamReader?.Close();
            }

            // This re-check covers the case where the loop ends without a match and leaves the
            // last line's values behind.
            if (sFileExtInConfig == sFileExt)
                return sMimeType;
            else return "";
        }

        public void SendData(string data, HttpResponse response, string MIMEHeader, int statusCode)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(data);
            SendData(bytes, response, MIMEHeader, statusCode);
        }

        public void SendData(byte[] data, HttpResponse response, string MIMEHeader, int statusCode)
        {
            // An empty type falls back to octet-stream. A null type throws.
            if (MIMEHeader.Length == 0)
                MIMEHeader = "application/octet-stream";

            response.Headers.Set("Server", "srv0000001");
            response.Headers.Set("Accept-Ranges", "bytes");
            response.StatusCode = statusCode;
            response.ContentType = MIMEHeader;
            response.Headers.Set("User-Agent", "Windows - Little Web Server " + Utilities.GetInstace.GetOSFriendlyName());
            this.Send(data, response);
        }

        public void SendData(byte[] data, System.Net.WebHeaderCollection headers, HttpResponse response, string MIMEHeader, int statusCode)
        {
            if (MIMEHeader.Length == 0)
                MIMEHeader = "application/octet-stream";
            // The caller's headers are added as given. The Server and User-Agent headers set by
            // the other overload are not added here.
            response.Headers.Add(headers);
            response.StatusCode = statusCode;
            response.ContentType = MIMEHeader;
            this.Send(data, response);
        }

        public void Send(byte[] data, HttpResponse response)
        {
            // The output stream is closed after one write, so no more data can be sent on this
            // response.
            using (var output = response.OutputStream)
            {
                output.Write(data, 0, data.Length);
                output.Close();
            }
        }
    }
}
