/*
 * Shows one camera in a large window, either as a still image or as a live MJPEG stream, and sends
 * pan and preset commands to it. A snapshot takes two steps: loadImage asks the service to
 * force-poll the device, forcePollComplete then requests the image, and cameraImageComplete
 * decodes the bytes into a frozen BitmapImage. Live mode hands the camera's liveStreamUrl to the
 * MjpegDecoder created in the constructor, whose FrameReady event sets each frame. Switching to
 * snapshot, pressing Close and closing the window each stop the stream and ignore any error. Pan
 * buttons fetch a URL on press and a stop URL on release; presets go through processCommandAsync.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.InControl.Gui.HaProxy;
using static SELNERIO.InControl.Gui.HaProxy.WebServiceProxy;
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for IpCamLarge.xaml
    /// </summary>
    public partial class IpCamLarge : Window, IGetCameraImageCallback, IProcessCommandComplete, IForcePollCallBack
    {
        /// <summary>
        /// Must be set before the window loads, because Window_Loaded_1 calls loadImage, which
        /// reads device.deviceId.
        /// </summary>
        public HaProxyDevice device { get; set; }

        /// <summary>
        /// Casts with as, so the result is null when haDevice is another device type.
        /// </summary>
        private CameraDevice cameraDevice
        {
            get
            {
                return device.haDevice as CameraDevice;
            }
        }

        public IpCamLarge()
        {
            InitializeComponent();
            // The decoder is created once per window; ParseStream and StopStream are called on
            // this same instance each time the mode changes.
            mjpeg = new MjpegProcessor.MjpegDecoder();
            mjpeg.FrameReady += new EventHandler<MjpegProcessor.FrameReadyEventArgs>(mjpeg_FrameReady);
        }

        void mjpeg_FrameReady(object sender,MjpegProcessor.FrameReadyEventArgs e)
        {
            image.Source = e.BitmapImage;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            loadImage();
        }

        public void loadImage()
        {
            WebServiceProxy.getHaServiceProxy().forcePollAsync(device.deviceId, this);
        }

        /// <summary>
        /// newLevel is not used; the image is requested only after the poll has completed, so the
        /// fetch follows the poll.
        /// </summary>
        public void forcePollComplete(Guid deviceId,byte? newLevel)
        {
  	        this.Dispatcher.Invoke(()=>
	        {
                WebServiceProxy.getHaServiceProxy().getCameraImageAsync(device.deviceId, this);
            });
        }

        public void cameraImageComplete(Byte[] imageData)
        {
            // Null or empty data leaves the current image unchanged.
            if (imageData != null && imageData.Length > 0)
            {
                BitmapImage img = new BitmapImage();
                using (MemoryStream ms = new MemoryStream(imageData))
                {
                    ms.Position = 0;
                    img.BeginInit();
                    img.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad makes EndInit read the whole stream at once, which is needed because
                    // the MemoryStream is disposed at the end of the using block.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.UriSource = null;
                    img.StreamSource = ms;
                    img.EndInit();
                }
                // A frozen bitmap can be handed from the callback's thread to the UI thread
                // through the dispatcher below.
                img.Freeze();
                image.Dispatcher.Invoke(() =>
                {
                    image.Source = img;
                });
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            loadImage();
        }


        private bool isStreaming = false;
        private MjpegProcessor.MjpegDecoder mjpeg;

        private void rdoLive_Checked(object sender, RoutedEventArgs e)
        {
            isStreaming = true;
            startMJpegStream();
        }

        private void rdoSnapShot_Checked(object sender, RoutedEventArgs e)
        {
            isStreaming = false;
            try
            {
                mjpeg.StopStream();
            }
            catch { }
        }

        private void startMJpegStream()
        {
            // This local hides the device property. Nothing starts if the device is not a camera
            // or has no stream URL, and exceptions from the Uri or the decoder are caught and
            // dropped.
            var device = this.device.haDevice as CameraDevice;
            if (device != null && device.liveStreamUrl != null)
            {
                try
                {
                    mjpeg.ParseStream(new Uri(device.liveStreamUrl));
                }
                catch (Exception ex)
                {
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mjpeg.StopStream();
            }
            catch { }
            this.Close();
        }

        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                mjpeg.StopStream();
            }
            catch { }
        }

        /// <summary>
        /// address is a format string whose {0} placeholder receives the camera's ip. The download
        /// is started asynchronously and its result is not read; only exceptions thrown while
        /// starting it are logged.
        /// </summary>
        private void doHtmlGet(string address)
        {
            using (WebClient cln = new WebClient())
            {
                try
                {
                    cln.DownloadStringAsync(new Uri(String.Format(address, cameraDevice.ip)));
                }
                catch (Exception e)
                {
                    Logger.writeLog("Error during camera html command", e);
                }
            }
        }

        private void presetSet(int index)
        {
            // Index 1 to 5 comes from the preset buttons; the command's result is delivered to
            // commandComplete.
            var cmd = CameraDevice.createPresetSetCommand(cameraDevice.deviceId, index);
            WebServiceProxy.getHaServiceProxy().processCommandAsync(cmd, this);
        }

        private void presetGoto(int index)
        {
            // Same flow as presetSet, but builds the command that moves the camera to the stored
            // preset.
            var cmd = CameraDevice.createPresetGotoCommand(cameraDevice.deviceId, index);
            WebServiceProxy.getHaServiceProxy().processCommandAsync(cmd, this);
        }

        private void btnGoto1_Click(object sender, RoutedEventArgs e)
        {
            presetGoto(1);
        }

        private void btnPresetSet1_Click(object sender, RoutedEventArgs e)
        {
            presetSet(1);
        }

        private void btnPresetSet2_Click(object sender, RoutedEventArgs e)
        {
            presetSet(2);
        }

        private void btnGoto2_Click(object sender, RoutedEventArgs e)
        {
            presetGoto(2);
        }

        private void btnPresetSet3_Click(object sender, RoutedEventArgs e)
        {
            presetSet(3);
        }

        private void btnGoto3_Click(object sender, RoutedEventArgs e)
        {
            presetGoto(3);
        }

        private void btnPresetSet4_Click(object sender, RoutedEventArgs e)
        {
            presetSet(4);
        }

        private void btnGoto4_Click(object sender, RoutedEventArgs e)
        {
            presetGoto(4);
        }

        private void btnGoto5_Click(object sender, RoutedEventArgs e)
        {
            presetGoto(5);
        }

        private void btnPresetSet5_Click(object sender, RoutedEventArgs e)
        {
            presetSet(5);
        }

        private void btnUp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A pan runs from mouse down to mouse up: pressing fetches the move URL and releasing
            // fetches the matching stop URL.
            doHtmlGet(cameraDevice.panUpUrl);
        }

        private void btnUp_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panUpStopUrl);
        }

        private void btnLeft_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panLeftUrl);
        }

        private void btnLeft_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panLeftStopUrl);
        }

        private void btnRight_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panRightUrl);
        }

        private void btnRight_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panRightStopUrl);
        }

        private void btnDown_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panDownUrl);
        }

        private void btnDown_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            doHtmlGet(cameraDevice.panDownStopUrl);
        }

        public void commandComplete(HaDeviceCommandResult result)
        {
 	 
        }
    }
}
