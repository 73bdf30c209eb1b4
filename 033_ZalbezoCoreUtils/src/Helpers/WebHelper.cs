/*
 * Reports internet availability by requesting a configured address and treating any response as
 * success.
 */
using System;
using System.Configuration;
using System.Net;

namespace Zalbezo.CoreUtils.Helpers
{
        public static class WebHelper
        {
            public static bool InternetAvailable()
            {
                // https://stackoverflow.com/questions/2031824/what-is-the-best-way-to-check-for-internet-connectivity-using-net
                try
                {
                    // The host is a setting; with none, the machine counts as offline.
                    var request = WebRequest.Create(ConfigurationManager.AppSettings["InternetCheckUrl"]);
                    // Five-second timeout. A timeout, an HTTP error status or any other exception
                    // makes the method return false.
                    request.Timeout = 5000;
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
