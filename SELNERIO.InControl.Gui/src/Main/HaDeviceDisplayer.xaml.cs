/*
 * Displays one HaProxyDevice taken from its DataContext, which is set either by binding or by the
 * second constructor. The device image doubles as an error indicator: while hasError is set it
 * shows a hand cursor, and a click shows errorMessage and offers to clear the error. The lock and
 * unlock buttons send a power request for the device through WebServiceProxy.setDevicePower.
 */
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Main
{
   /// <summary>
   /// Interaction logic for HaDeviceDisplayer.xaml
   /// </summary>
   public partial class HaDeviceDisplayer : UserControl
   {
      /// <summary>
      /// Returns null when DataContext is not an HaProxyDevice; the image and button handlers
      /// assume a device is set.
      /// </summary>
      private HaProxyDevice device
      {
         get
         {
            return this.DataContext as HaProxyDevice;
         }
      }

      public HaDeviceDisplayer()
      {
         this.InitializeComponent();
      }
      public HaDeviceDisplayer(HaProxyDevice device)
      {
         // Set before InitializeComponent, so the device is already in place when the XAML's
         // elements are created.
         this.DataContext = device;
         this.InitializeComponent();
      }

      public void initDisplay()
      {
         var theDevice = this.DataContext;
      }

      private void UserControl_Initialized(object sender, EventArgs e)
      {
         
      }

      private void UserControl_SourceUpdated(object sender, DataTransferEventArgs e)
      {
         this.initDisplay();
      }

      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         this.initDisplay();
      }

      private void Image_MouseEnter(object sender, MouseEventArgs e)
      {
         if (this.device.hasError)
         {
            this.Cursor = Cursors.Hand;
         }
      }

      private void Image_MouseLeave(object sender, MouseEventArgs e)
      {
         if (this.device.hasError)
         {
            this.Cursor = Cursors.Arrow;
         }
      }

      private void Image_MouseDown(object sender, MouseButtonEventArgs e)
      {
         if (this.device.hasError)
         {
            var result = MessageBox.Show(this.device.errorMessage + "\r\n\r\nWould you like to reset this error message?", "Device Error", MessageBoxButton.YesNo, MessageBoxImage.Hand);
            if (result == MessageBoxResult.Yes)
            {
               this.device.hasError = false;
            }                        
         }
      }

      /// <summary>
      /// Lock sends power true, unlock sends false, and both pass null as the third argument.
      /// </summary>
      private void btnLock_Click(object sender, RoutedEventArgs e)
      {
         WebServiceProxy.setDevicePower(device.deviceId, true, null);
      }

      private void btnUnlock_Click(object sender, RoutedEventArgs e)
      {
         WebServiceProxy.setDevicePower(device.deviceId, false, null);
      }

   }
}
