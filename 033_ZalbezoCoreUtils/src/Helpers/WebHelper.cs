using System;
using System.Net;

namespace Zalbezo.CoreUtils.Helpers
{
        public static class WebHelper
        {
            public static bool InternetAvailable()
            {
                // https://stackoverflow.com/questions/2031824/what-is-the-best-way-to-check-for-internet-connectivity-using-net
                var request = WebRequest.Create("https://www.google.com/");
                request.Timeout = 5000;
                try
                {
                    using (request.GetResponse())
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }     
    }
}
