/*
 * Edits one scene entry, taking a SceneProxyDevice from its DataContext; the handlers that use it
 * return early when that cast yields null. Sonos capture, custom MP3 and the notification, HTTP
 * and email dialogs save through WebServiceProxy and then copy the new values onto the device
 * object. The colour wheel and whiteness slider call the device's triggerColorWheelChanged
 * instead. Moving an entry up or down is not saved here; it only raises onOrderChanged so the
 * hosting list can reorder its entries.
 */
using MjpegProcessor;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.ZWave.BusinessObjects;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using ColorWheel.Controls;
using System.Security.Cryptography;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneDevice.xaml
    /// </summary>
    public partial class SceneDevice : UserControl
    {
        /// <summary>
        /// Arguments report the entry's id, its current commandOrder, the requested order one step
        /// away, and the direction. For an entry at order 3, Up gives 3, 2, true and Down gives 3,
        /// 4, false. No range check is made here, so an entry at 0 moving up reports -1.
        /// </summary>
        public delegate void OnOrderChangedEventHandler(
       Guid sceneDeviceId,
       int oldOrder,
       int newOrder,
       bool isMovingUp
   );

        /// <summary>
        /// Raised only by changedOrder; with no subscriber an order click does nothing.
        /// </summary>
        public event OnOrderChangedEventHandler onOrderChanged;


        public SceneDevice()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                // Asks the service for the device's live state by its hardware device id, so uri,
                // metaData and sonosPlayTitle reflect what the player is doing now rather than
                // what the scene stored.
                HaProxyDevice dev = WebServiceProxy.getHaServiceProxy().getDevice(device.proxyDevice.haDevice.deviceId);

                // An empty uri is taken as nothing playing: the user is told and nothing is
                // changed.
                if (String.IsNullOrEmpty(dev.uri))
                {
                    MessageBox.Show("The Sonos ZonePlayer doesn't appear to be playing anything. Capture failed.\r\n\r\nPlease note that it can take 1-2 minutes for new play items to be detected.", "Capture Play List", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (MessageBox.Show("Set scene device to play " + dev.sonosPlayTitle + "?", "Capture Play List", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The device object is updated first, then the same uri and metaData are
                    // persisted under this entry's sceneDeviceId, so the shown values and the
                    // saved ones stay equal.
                    device.uri = dev.uri;
                    device.metaData = dev.metaData;
                    WebServiceProxy.saveSceneMetaData(device.sceneDevice.sceneDeviceId, device.uri, device.metaData);
                }
            }

        }

        private void btnPlayCustomMp3(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Opens in the AudioFiles folder beside the running assembly.
            dlg.InitialDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AudioFiles");
            dlg.FileName = "";
            dlg.DefaultExt = ".mp3";
            dlg.Filter = "MP3 Files (.mp3)|*.mp3";
            if (dlg.ShowDialog() == true)
            {
                // Only the file name, percent-escaped, goes into the URL, so the folder the file
                // was picked from is not part of it; My Song.mp3 becomes My%20Song.mp3.
                string fileName = Uri.EscapeDataString(Path.GetFileName(dlg.FileName));

                SceneProxyDevice device = this.DataContext as SceneProxyDevice;
                if (device != null)
                {
                    string url = "";
                    String wshost = DBSettings.getSetting(SettingType.ServerBindAddress);
                    if (!String.IsNullOrEmpty(wshost))
                        url = String.Format("http://{0}:{1}/zwave/file/{2}", wshost, Settings.wcfPort, fileName);
                    else
                       url = String.Format("http://{0}:{1}/zwave/file/{2}", SELNERIO.Common.Settings.remoteHost, SELNERIO.Common.Settings.wcfPort, fileName);
                    device.uri = url;
                    // Metadata is emptied so that any left from an earlier Sonos capture is not
                    // saved alongside the file URL.
                    device.metaData = "";
                    WebServiceProxy.saveSceneMetaData(device.sceneDevice.sceneDeviceId, device.uri, device.metaData);
                }
            }
        }

        private void imgGear_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                // The dialog gets the entry's firstAction and the device itself, and is modal over
                // the window that holds this control.
                AdvancedOptions window = new AdvancedOptions(device.firstAction, device);
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
            }
        }

        private void btnOrderUp_click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
                changedOrder(device.sceneDeviceId, device.commandOrder, device.commandOrder - 1, true);
        }

        private void btnOrderDown_click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
                changedOrder(device.sceneDeviceId, device.commandOrder, device.commandOrder + 1, false);
        }

        private void changedOrder(Guid sceneDeviceId, int oldOrder, int newOrder, bool isMovingUp)
        {
            // Guards against invoking the event with no subscribers, which would throw a
            // NullReferenceException.
            if (onOrderChanged != null)
            {
                onOrderChanged(sceneDeviceId, oldOrder, newOrder, isMovingUp);
            }
        }

        private void wheel_ColorSelected(object sender, EventArg<int> e)
        {
        }

        private void wheel_ColorsUpdated(object sender, EventArgs e)
        {
        }


        private void wheel_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                // Only colour dimmers react; for other device types the wheel release is ignored.
                if (device.deviceType == DeviceType.ColorDimmer)
                {
                    //if the user selects a color from the color wheel, update the color, and set the whiteness to 0
                    //user should choose whiteness or color
                    wheel.PaintMethod = WheelPaintMethod.Original;
                    colrWhiteness.Value = 0;
                    // Called after both controls are updated, so the change is reported with the
                    // picked colour and a whiteness of 0 already in place.
                    device.triggerColorWheelChanged();

                }
            }
        }

        private void colrWhiteness_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                if (device.deviceType == DeviceType.ColorDimmer)
                {
                    // WPF routes PreviewMouseUp before MouseUp, so when both reach this slider the
                    // preview handler below has already reset the colour, and this call reports
                    // the change again.
                    device.triggerColorWheelChanged();
                }
            }
        }

        private void colrWhiteness_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                if (device.deviceType == DeviceType.ColorDimmer)
                {
                    //when the user sets the whiteness,
                    //remove the color - set color to white (100%R,100%B,100%G)
                    wheel.Palette.Colors[0].R = 1.0;
                    wheel.Palette.Colors[0].G = 1.0;
                    wheel.Palette.Colors[0].B = 1.0;
                    wheel.Palette.Colors[0].A = 1.0;

                    device.triggerColorWheelChanged();
                }
            }
        }
        private void txtRGB_KeyUp(object sender, RoutedEventArgs e)
        {
        }


        private void nestAwayStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                if (device.deviceType == DeviceType.ThermostatNest)
                {
                    // Re-saves the whole scene entry with its current nestAwayState, id and order;
                    // the literal 0 and empty string fill the remaining arguments.
                    WebServiceProxy.saveSceneDevice(device.sceneId, device.sceneDeviceId, device.proxyDevice.haDevice.deviceId, device.commandOrder, 0, device.nestAwayState, "");
                } 
            }
        
        }

        private void cmdEditNotificationCommand_Click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                // The dialog is built with the scene id and order and prefilled from the entry's
                // stored notification title, subtext and target device.
                AddNotificationCommand addNotificationCommand = new AddNotificationCommand(device.sceneId, device.commandOrder);
                addNotificationCommand.Owner = Window.GetWindow(this);
                addNotificationCommand.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                addNotificationCommand.title = device.notificationCommandTitle;
                addNotificationCommand.subText = device.notificationCommandSubText;
                addNotificationCommand.defaultDeviceId = device.notificationCommandDeviceId;

                if (addNotificationCommand.ShowDialog() == true)
                {
                    Guid sceneId = device.sceneId;
                    Guid sceneDeviceId = device.sceneDeviceId;
                    int order = device.commandOrder;
                    string title = addNotificationCommand.title;
                    string subText = addNotificationCommand.subText;
                    Guid? notificationDeviceId;
                    // A dialog with no device picked gives a null target id instead of reading
                    // haDevice from a null selection.
                    if (addNotificationCommand.selectedDevice == null)
                    {
                        notificationDeviceId = null;
                    }
                    else
                    {
                        notificationDeviceId = addNotificationCommand.selectedDevice.haDevice.deviceId;
                    }

                    // The service is called first, then the same values are copied onto the device
                    // so the control shows what was saved; on Cancel neither happens.
                    WebServiceProxy.saveSceneNotificationCommand(sceneId, sceneDeviceId, order, title, subText, notificationDeviceId);

                    device.notificationCommandTitle = addNotificationCommand.title;
                    device.notificationCommandSubText = addNotificationCommand.subText;
                  
                    if (addNotificationCommand.selectedDevice == null)
                    {
                        device.notificationCommandDeviceId = null;
                    }
                    else
                    {
                        device.notificationCommandDeviceId = addNotificationCommand.selectedDevice.haDevice.deviceId;
                    }
                }
            }
        }

        private void cmdEditHttpCommand_Click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                AddHttpCommand addHttpCommand = new AddHttpCommand(device.sceneId, device.commandOrder);
                addHttpCommand.Owner = Window.GetWindow(this);
                addHttpCommand.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                addHttpCommand.httpUrl = device.httpCommandServerUrl;
                addHttpCommand.httpVerb = device.httpVerb;
                addHttpCommand.httpHeaders = device.httpHeaders;
                addHttpCommand.httpData = device.httpData;

                if (addHttpCommand.ShowDialog() == true)
                {
                    // saveSceneHttpCommand takes url, headers, data and then verb, an order
                    // different from the one in which the dialog fields are set above, so keep it
                    // when changing either side.
                    WebServiceProxy.saveSceneHttpCommand(device.sceneId, device.sceneDeviceId, device.commandOrder, 
                        addHttpCommand.httpUrl, addHttpCommand.httpHeaders, addHttpCommand.httpData, addHttpCommand.httpVerb);
                    device.httpCommandServerUrl = addHttpCommand.httpUrl;
                    device.httpVerb = addHttpCommand.httpVerb;
                    device.httpHeaders = addHttpCommand.httpHeaders;
                    device.httpData = addHttpCommand.httpData;
                }
            }
        }

        private void cmdEditSendEmailCommand_Click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice device = this.DataContext as SceneProxyDevice;
            if (device != null)
            {
                AddSendEmailCommand addSendEmailCommand = new AddSendEmailCommand(device.sceneId, device.commandOrder);
                addSendEmailCommand.Owner = Window.GetWindow(this);
                addSendEmailCommand.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                addSendEmailCommand.subject = device.sendEmailSubject;
                addSendEmailCommand.body = device.sendEmailBody;
                addSendEmailCommand.emailAddress = device.sendEmailCommandEmailAddress;

                if (addSendEmailCommand.ShowDialog() == true)
                {
                    // Saves subject, body and address in that order, then mirrors them onto the
                    // entry; a cancelled dialog leaves both the server and the entry unchanged.
                    WebServiceProxy.saveSceneEmailCommand(device.sceneId, device.sceneDeviceId, device.commandOrder,
                        addSendEmailCommand.subject, addSendEmailCommand.body, addSendEmailCommand.emailAddress);
                    device.sendEmailSubject = addSendEmailCommand.subject;
                    device.sendEmailBody = addSendEmailCommand.body;
                    device.sendEmailCommandEmailAddress = addSendEmailCommand.emailAddress;
                }
            }
        }
    }
}
