// Stand-in for WebEye's StreamPlayerControl, a video stream renderer that is not rebuilt here:
// Play shows which stream was asked for and Stop clears it, so CameraViewer's Play/Stop buttons run.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WebEye
{
    public class StreamPlayerControl : UserControl
    {
        private readonly TextBlock status = new TextBlock();

        public StreamPlayerControl()
        {
            Background = Brushes.Black;
            status.Foreground = Brushes.White;
            status.HorizontalAlignment = HorizontalAlignment.Center;
            status.VerticalAlignment = VerticalAlignment.Center;
            Content = status;
        }

        /// <summary>
        /// The stream last asked for, or null when stopped.
        /// </summary>
        public string url { get; private set; }

        public void Play(string url)
        {
            this.url = url;
            status.Text = "Stream: " + url;
        }

        public void Stop()
        {
            url = null;
            status.Text = "";
        }
    }
}
