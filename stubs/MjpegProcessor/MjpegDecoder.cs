// Stand-in for the MjpegProcessor library: reads a camera's multipart (MJPEG) HTTP stream from its
// Uri on a background thread, cuts it into JPEG images at the start/end markers and raises
// FrameReady once per image, on the thread that started the stream when that thread has a
// synchronisation context (the WPF dispatcher), so a handler may set an Image's Source directly.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Media.Imaging;

namespace MjpegProcessor
{
    public class FrameReadyEventArgs : EventArgs
    {
        public byte[] FrameBuffer { get; set; }
        public BitmapImage BitmapImage { get; set; }
    }

    public class MjpegDecoder
    {
        public event EventHandler<FrameReadyEventArgs> FrameReady;

        private volatile bool streamActive;
        private WebRequest request;

        /// <summary>
        /// Starts reading the stream; a stream already running is stopped first.
        /// </summary>
        public void ParseStream(Uri uri)
        {
            StopStream();
            SynchronizationContext context = SynchronizationContext.Current;
            WebRequest req = WebRequest.Create(uri);
            if (!String.IsNullOrEmpty(uri.UserInfo))
            {
                string[] user = Uri.UnescapeDataString(uri.UserInfo).Split(new[] { ':' }, 2);
                req.Credentials = new NetworkCredential(user[0], user.Length > 1 ? user[1] : "");
            }
            request = req;
            streamActive = true;
            Thread t = new Thread(() => readStream(req, context));
            t.IsBackground = true;
            t.Start();
        }

        public void StopStream()
        {
            streamActive = false;
            WebRequest req = request;
            request = null;
            if (req != null)
            {
                try { req.Abort(); } catch { }
            }
        }

        private void readStream(WebRequest req, SynchronizationContext context)
        {
            try
            {
                using (WebResponse response = req.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    MemoryStream frame = null;
                    int last = -1;
                    int b;
                    while (streamActive && (b = stream.ReadByte()) >= 0)
                    {
                        if (frame == null)
                        {
                            // between images: look for the JPEG start marker FF D8
                            if (last == 0xFF && b == 0xD8)
                            {
                                frame = new MemoryStream();
                                frame.WriteByte(0xFF);
                                frame.WriteByte(0xD8);
                                b = -1;
                            }
                        }
                        else
                        {
                            frame.WriteByte((byte)b);
                            // the end marker FF D9 closes the image
                            if (last == 0xFF && b == 0xD9)
                            {
                                raiseFrame(frame.ToArray(), context);
                                frame = null;
                                b = -1;
                            }
                        }
                        last = b;
                    }
                }
            }
            catch (Exception)
            {
                // a stopped or lost stream ends the reading thread
            }
        }

        private void raiseFrame(byte[] data, SynchronizationContext context)
        {
            if (!streamActive)
                return;
            BitmapImage image = new BitmapImage();
            try
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                image.Freeze();
            }
            catch (Exception)
            {
                return; // a damaged image is skipped
            }
            FrameReadyEventArgs args = new FrameReadyEventArgs { FrameBuffer = data, BitmapImage = image };
            if (context != null)
                context.Post(s => onFrame(args), null);
            else
                onFrame(args);
        }

        private void onFrame(FrameReadyEventArgs args)
        {
            EventHandler<FrameReadyEventArgs> handler = FrameReady;
            if (handler != null && streamActive)
                handler(this, args);
        }
    }
}
