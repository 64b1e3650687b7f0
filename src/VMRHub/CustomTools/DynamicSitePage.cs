/*
 * Pairs a route path with a response value and turns that value into the bytes to send. When a URL
 * is given, Response must be a Func<Uri,byte[]>, which receives that URL. Without a URL, a
 * Func<byte[]> is called, a string is converted through Utilities, and a byte array is returned
 * unchanged.
 */
using System;

namespace VMRHub.CustomTools
{
    public class DynamicSitePage
    {
        private string path;
        public object Response;

        public string Path
        {
            get => path;
            // The path is stored lowercased, and a null value throws here.
            set => path = value.ToLower();
        }

        public byte[] GetResponseMessage(Uri url)
        {
            if(url != null)
            {
                if(Response is Func<Uri,byte[]>)
                {
                    return (Response as Func<Uri,byte[]>)(url);
                }
                else
                {
                    throw new Exception();
                }
            }

            if (Response is Func<byte[]>)
            {
                return (Response as Func<byte[]>)();
            }
            else if (Response is string)
            {
                var mesg = Response as string;
                return Utilities.GetInstace.GetMessage(mesg);
            }
            else if (Response is byte[])
            {
                return Response as byte[];
            }
            else
            {
                // Any other Response type, or a null Response, ends here.
                throw new Exception();
            }
        }

        public Parameters Params = new Parameters();
    }
}
