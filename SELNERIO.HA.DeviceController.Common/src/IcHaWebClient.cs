/*
 * Extends WebClient so that every request it creates carries a configurable timeout.
 */
using System;
using System.Net;

namespace SELNERIO.HA.DeviceController.Common
{
    public class IcHaWebClient : WebClient
    {
        public int timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                // WebRequest.Timeout is in milliseconds, so timeout is too; it is read for each
                // request, so a change applies from the next call onwards.
                request.Timeout = timeout;
            }

            return request;
        }
    }
}
