/*
 * Sends one HTTP request per sendHttpCommand call, with the URL and body expanded by TextParser.
 * Response text is reported through onMessage and failures through onError, not returned. Device
 * placeholders are resolved by raising onRequestDevice, so that event needs a subscriber for them
 * to be filled. GET uses DownloadStringAsync and any other verb uses UploadStringAsync; both
 * completion handlers report results and errors the same way.
 */
using Newtonsoft.Json;
using SELNERIO.HA.DeviceController.Common.Device;
using System;
using System.Net;

namespace SELNERIO.HA.DeviceController.Common
{
    public class WebClientHelper
    {
        public delegate void WebClientMessageEventHandler(string message);

        public event WebClientMessageEventHandler onError;

        public event WebClientMessageEventHandler onMessage;

        /// <summary>
        /// Holds the timer of the most recent request; each sendHttpCommand call assigns a new one.
        /// </summary>
        private System.Threading.Timer timeoutTimer = null;

        public delegate HaDevice RequestHaDeviceEventHandler(int shortId, TriggerMetaData triggerMetaData);

        public event RequestHaDeviceEventHandler onRequestDevice;

        /// <summary>
        /// Passed to TextParser as the lookup function; with no onRequestDevice subscriber it
        /// returns null, which leaves device placeholders in the text.
        /// </summary>
        private HaDevice getDevice(int shortId, TriggerMetaData triggerMetaData)
        {
            if (onRequestDevice != null)
            {
                return onRequestDevice(shortId, triggerMetaData);
            }

            return null;
        }

        /// <summary>
        /// Exceptions never reach the caller: a null httpVerb, or a URL that expands to an empty or
        /// invalid string, is reported through onError and no request is sent.
        /// </summary>
        public void sendHttpCommand(string httpUrl, string httpVerb, string httpHeaders, string httpData, TriggerMetaData triggerMetaData)
        {
            try
            {
                using (IcHaWebClient webClient = new IcHaWebClient())
                {
                    // 30 seconds, which is 30000 ms, the same span as the cancel timer started
                    // below.
                    webClient.timeout = (int)new TimeSpan(0, 0, 0, 30, 0).TotalMilliseconds;

                    webClient.DownloadStringCompleted += webClient_DownloadStringCompleted;
                    webClient.UploadStringCompleted += webClient_UploadStringCompleted;

                    var uri = new Uri(
                        TextParser.parseData(httpUrl, getDevice, triggerMetaData)
                        );

                    if (!string.IsNullOrEmpty(httpHeaders))
                    {
                        try
                        {
                            // One header per line, separated by "\r\n" or "\n", with blank lines
                            // skipped; a line WebHeaderCollection.Add rejects, such as one without
                            // a colon, aborts the whole request with an onError message.
                            var headerItems = httpHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                            foreach (var headerItem in headerItems)
                            {
                                if (!string.IsNullOrEmpty(headerItem))
                                {
                                    webClient.Headers.Add(headerItem);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            raiseError("There was a problem parsing headers: " + ex.Message);
                            return;
                        }
                    }

                    // Verb matching ignores case, and only GET downloads. Every other verb, e.g.
                    // "post" sent as "POST", uploads the expanded httpData as the body, and null
                    // httpData gives an empty body.
                    switch (httpVerb.ToUpper())
                    {
                        case "GET":
                            webClient.DownloadStringAsync(uri);
                            break;

                        default:
                            webClient.UploadStringAsync(uri, httpVerb.ToUpper(), TextParser.parseData(httpData, getDevice, triggerMetaData));
                            break;
                    }

                    // A one-shot timer (period Timeout.Infinite) cancels the request after 30 seconds
                    // if it is still pending.
                    timeoutTimer = new System.Threading.Timer(timeout, webClient, 30 * 1000, System.Threading.Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                raiseError(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread with the client as its state; CancelAsync makes a pending
        /// request complete as cancelled, and any exception here is swallowed.
        /// </summary>
        void timeout(object webClient)
        {
            try
            {
                var wc = webClient as WebClient;
                if (wc != null)
                {
                    wc.CancelAsync();
                }
            }
            catch { }
        }

        private void raiseError(string message)
        {
            if (this.onError != null)
            {
                onError(message);
            }
        }

        private void raiseMessage(string message)
        {
            if (this.onMessage != null)
            {
                onMessage(message);
            }
        }

        /// <summary>
        /// Reading e.Result throws when the request failed or was cancelled; a failure arrives
        /// wrapped, so the inner exception's message is reported, while a cancellation reports the
        /// outer message.
        /// </summary>
        void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                raiseMessage(e.Result);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    raiseError(ex.InnerException.Message);
                }
                else
                {
                    raiseError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Handles GET completions the same way the upload handler handles the other verbs.
        /// </summary>
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                raiseMessage(e.Result);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    raiseError(ex.InnerException.Message);
                }
                else
                {
                    raiseError(ex.Message);
                }
            }
        }
    }
}
