/*
 * Shows a still image from the bound IP camera device in a small control. Setting the device
 * property triggers loadImage, which clears the picture and asks the service proxy to poll the
 * device. forcePollComplete then requests the camera image. cameraImageComplete decodes the
 * returned bytes and places them in the image on its dispatcher. Clicking the picture opens a
 * larger popup window, and the refresh button runs the same chain again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.InControl.Gui.HaProxy;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for IPCamera.xaml
    /// </summary>
    public partial class IpCamera : UserControl, WebServiceProxy.IGetCameraImageCallback, WebServiceProxy.IForcePollCallBack
    {
        /// <summary>
        /// Registered with AffectsMeasure and a change callback, so each new device value re-runs
        /// layout and starts a fresh image load.
        /// </summary>
        public static readonly DependencyProperty deviceProperty = DependencyProperty.Register("device", typeof(HaProxyDevice), typeof(IpCamera),
			   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(deviceIdChanged)));
		
		public HaProxyDevice device
		{
			get { return (HaProxyDevice)GetValue(deviceProperty); }
			set { SetValue(deviceProperty, value); }
		}

		static private void deviceIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            IpCamera camera = d as IpCamera;
			if (camera != null)
			{
				camera.loadImage();
			}
		}

        public IpCamera()
        {
            InitializeComponent();
        }

        public void loadImage ()
        {
            // Cleared first so a previous camera's frame does not linger while waiting, or when
            // the device is null or not a camera.
            image.Source = null;
            if (device != null && device.deviceType == SELNERIO.HA.DeviceController.Common.DeviceType.IpCamera)
            {
                // Passing this as the callback is what leads to forcePollComplete being called.
                WebServiceProxy.getHaServiceProxy().forcePollAsync(device.deviceId, this);
                
            }
        }

        public void forcePollComplete(Guid deviceId, byte? newLevel)
        {
            // Runs on the dispatcher because device is a dependency property, which must be read
            // on the thread that owns the control.
            Dispatcher.Invoke(new Action(() =>
                {
                    WebServiceProxy.getHaServiceProxy().getCameraImageAsync(device.deviceId, this);
                }));
        }

        public void cameraImageComplete(byte[] imageData)
        {
            // Null or empty data clears the picture instead of leaving the old frame.
            if (imageData != null && imageData.Length > 0)
            {
                BitmapImage img = new BitmapImage();
            
                using (MemoryStream stream = new MemoryStream(imageData))
                {
                    stream.Position = 0;

                    img.BeginInit();
                    img.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad reads the whole stream during EndInit, so the stream can be disposed
                    // when the using block ends.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.UriSource = null;
                    img.StreamSource = stream;
                    img.EndInit();
                }
                // Freezing makes the bitmap usable from any thread, so it can be handed to the
                // image's dispatcher.
                img.Freeze();
                image.Dispatcher.Invoke(new Action(() =>
                    {
                        image.Source = img;
                    }));
            }
            else
            {
                image.Dispatcher.Invoke(new Action(() =>
                {
                    image.Source = null;
                }));
            }
            

            
            
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // open pop up that shows a larger image
            new IpCamLarge()
            {
                // The popup is centred over the window that hosts this control and shows the same
                // device.
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this),
                device = device
            }.Show();

        }

        private void image_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            loadImage();
        }

    }
}
