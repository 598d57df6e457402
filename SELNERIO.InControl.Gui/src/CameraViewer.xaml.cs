/*
 * Plays the stream at playerUrl in its player control. Play and Stop toggle each other's enabled
 * state, so only one of them is clickable at a time.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for CameraViewer.xaml
    /// </summary>
    public partial class CameraViewer : Window
    {

        /// <summary>
        /// Read at each Play click, so it must be set before the user presses Play.
        /// </summary>
        public string playerUrl { get; set; }

        public CameraViewer()
        {
            this.InitializeComponent();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            this.spcMain.Play(this.playerUrl);
            this.btnStop.IsEnabled = true;
            this.btnPlay.IsEnabled = false;
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            this.spcMain.Stop();
            this.btnPlay.IsEnabled = true;
            this.btnStop.IsEnabled = false;
        }
    }
}
