using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Window for editing the data of a rule
    /// </summary>
    public partial class RuleData : Window
    {
        /// <summary>
        /// Built once on first read of devices and then reused, so later changes to DataContext or
        /// to the device list do not rebuild it.
        /// </summary>
        private BindingList<RuleDevice> _devices;
        public RuleData()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Close a Rule Data Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Click Button Ok closes the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Load the content of the Rule Data Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (tabData.Items.Count >= 1)
            {
                tabData.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Gets or sets Day 0 value for Rule Data
        /// </summary>
        public bool isDay0Checked
        {
            get { return isDayChecked(0); }
            set { setDayChecked(0, value); }
        }
        /// <summary>
        /// Gets or sets Day 1 value for Rule Data
        /// </summary>
        public bool isDay1Checked
        {
            get { return isDayChecked(1); }
            set { setDayChecked(1, value); }
        }
        /// <summary>
        /// Gets or sets Day 2 value for Rule Data
        /// </summary>
        public bool isDay2Checked
        {
            get { return isDayChecked(2); }
            set { setDayChecked(2, value); }
        }
        /// <summary>
        /// Gets or sets Day 3 value for Rule Data
        /// </summary>
        public bool isDay3Checked
        {
            get { return isDayChecked(3); }
            set { setDayChecked(3, value); }
        }
        /// <summary>
        /// Gets or Sets Day 4 for Rule Data
        /// </summary>
        public bool isDay4Checked
        {
            get { return isDayChecked(4); }
            set { setDayChecked(4, value); }
        }
        /// <summary>
        /// Gets or sets Day 5 Value for Rule Data Window
        /// </summary>
        public bool isDay5Checked
        {
            get { return isDayChecked(5); }
            set { setDayChecked(5, value); }
        }
        /// <summary>
        /// Gets or Sets Day 6 for Rule Data window
        /// </summary>
        public bool isDay6Checked
        {
            get { return isDayChecked(6); }
            set { setDayChecked(6, value); }
        }
        /// <summary>
        /// Gets Rule data Day checked type
        /// </summary>
        /// <param name="dayNumber"></param>
        /// <returns>Return Rule Data chack box if true or false</returns>
        private bool isDayChecked(int dayNumber)
        {
            // Days are stored as a comma-separated list of numbers in the Day entry; e.g. "1,3,5"
            // makes days 1, 3 and 5 checked and all others unchecked.
            RuleUserDataDTO ruleTemplate = getRuleType(RuleTriggerDataTemplateType.DayOfWeek);
            // With no Day entry or a null value, every day reads as unchecked.
            return
                ruleTemplate != null &&
                ruleTemplate.dataValue != null &&
                ruleTemplate.dataValue.Split(',').Contains(dayNumber.ToString());
        }
        /// <summary>
        /// Set the Rule Window Day Check for the Day
        /// </summary>
        /// <param name="dayNumber"></param>
        /// <param name="selected"></param>
        private void setDayChecked(int dayNumber, bool selected)
        {
                // Without a Day entry in the DataContext the change is dropped and nothing is
                // stored.
                RuleUserDataDTO ruleTemplate = getRuleType(RuleTriggerDataTemplateType.DayOfWeek);
                if (ruleTemplate != null)
                {
                    // Splitting an empty string gives one empty item, so clearing every day leaves
                    // "" rather than null.
                    List<string> days = ruleTemplate.dataValue == null
                                            ? new List<string>()
                                            : ruleTemplate.dataValue.Split(',').ToList();
                    // Checking a day already present, or clearing one that is absent, leaves the
                    // list as it is; e.g. "1,3" plus day 5 gives "1,3,5" and minus day 1 gives
                    // "3,5".
                    if (selected && !days.Contains(dayNumber.ToString()))
                    {
                        days.Add(dayNumber.ToString());
                    }
                    else if (!selected && days.Contains(dayNumber.ToString()))
                    {
                        days.Remove(dayNumber.ToString());
                    }
                    // New days are appended at the end, so the stored order follows the order of
                    // clicks rather than the day number.
                    ruleTemplate.dataValue = string.Join(",", days);
                    Logger.writeLog("Data changed to " + ruleTemplate.dataValue);
                }
        }
        /// <summary>
        /// Gets the Scenes collection for the Rule Window
        /// </summary>
        public ObservableCollection<SceneProxy> scenes
        {
            get { return WebServiceProxy.getHaServiceProxy().scenes; }
        }
        /// <summary>
        /// Gets an observable rule device collection
        /// </summary>
        public BindingList<RuleDevice> devices
        {
            get
            {
                // The selection is read from the NodeList entry only on this first build; it must
                // run after DataContext is set or every device starts unchecked.
                if (_devices == null)
                {
                    var selectedDevices = selectedNodes;
                    _devices = new BindingList<RuleDevice>();
                    foreach (var device in WebServiceProxy.getHaServiceProxy().devices)
                    {
                        _devices.Add(new RuleDevice()
                            {
                                deviceId = device.haDevice.deviceId,
                                deviceName = device.deviceName,
                                isChecked = selectedDevices.Contains(device.haDevice.deviceId)
                            });
                    }

                    // Hooked up after filling the list so that the initial Add calls do not write
                    // the NodeList value back.
                    _devices.ListChanged += new System.ComponentModel.ListChangedEventHandler(_devices_ListChanged);
                }
                return _devices;
            }
        }
        /// <summary>
        /// Event Fired when the device list of the rule is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _devices_ListChanged(object sender, ListChangedEventArgs e)
        {
            RuleUserDataDTO dataTemplate = null;
            BindingList<RuleUserDataDTO> userData = this.DataContext as BindingList<RuleUserDataDTO>;
            if (userData != null)
            {
                foreach (var data in userData)
                {
                    // Only the first NodeList entry is updated, the same one selectedNodes reads
                    // from.
                    if (data.triggerTypeDataTemplateId == (int)RuleTriggerDataTemplateType.NodeIdList)
                    {
                        dataTemplate = data;
                        break;
                    }
                }
            }

            // Without a NodeList entry, ticking devices changes only the list on screen.
            if (dataTemplate != null)
            {
                // The whole value is rebuilt from every checked device each time, in device-list
                // order; no checked devices gives an empty string.
                IEnumerable<string> ids = devices.Where(d => d.isChecked).Select(a => a.deviceId.ToString());
                dataTemplate.dataValue = string.Join(",", ids);
            }
        }
        /// <summary>
        /// Collection of Seleced Nodes in Rule Data Window
        /// </summary>
        public ObservableCollection<Guid> selectedNodes
        {
            get
            {
                // Never null; on any failure it returns the ids parsed so far.
                var deviceIds = new ObservableCollection<Guid>();
                try
                {
                    var userDataCollection = this.DataContext as BindingList<RuleUserDataDTO>;

                    if (userDataCollection != null)
                    {
                        // Stays "" when no NodeList entry exists, which then parses to no ids.
                        string nodeList = "";
                        foreach (var userData in userDataCollection)
                        {
                            if (userData.triggerTypeDataTemplateId == (int) RuleTriggerDataTemplateType.NodeIdList)
                            {
                                nodeList = userData.dataValue;
                                break;
                            }
                        }

                        if (nodeList != null)
                        {
                            foreach (var deviceId in nodeList.Split(','))
                            {
                                try
                                {
                                    // Items that are not valid Guids, including the empty item
                                    // from an empty string, are skipped one by one rather than
                                    // ending the parse.
                                    deviceIds.Add(Guid.Parse(deviceId));
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                return deviceIds;
            }
        }
        /// <summary>
        /// Gets Rule Type for data value.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns>Returns Rule Type for specified data-type</returns>
        private RuleUserDataDTO getRuleType(RuleTriggerDataTemplateType dataType)
        {
            // Returns the first entry whose template id matches, or null if the DataContext is not
            // a BindingList<RuleUserDataDTO> or has no such entry.
            RuleUserDataDTO ruleTemplate = null;

            BindingList<RuleUserDataDTO> userData = this.DataContext as BindingList<RuleUserDataDTO>;

            if (userData != null)
            {
                foreach (var data in userData)
                {
                    if (data.triggerTypeDataTemplateId == (int) dataType)
                    {
                        ruleTemplate = data;
                        break;
                    }
                }
            }
            return ruleTemplate;
        }

        private RuleUserDataDTO currentUserData;
        /// <summary>
        /// Data Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            currentUserData = tabData.SelectedItem as RuleUserDataDTO;
            try
            {
                Console.WriteLine("SelectionChanged. Moving focus from {0}. Applies to UserData named {1}",
                                  Keyboard.FocusedElement,
                                  currentUserData == null ? "null" : currentUserData.dataName);
                // Raising LostFocus by hand on the focused element before leaving the tab; any
                // failure here, including no focused element, is shown to the user instead of
                // being thrown.
                Keyboard.FocusedElement.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong: " + ex.Message);
            }
        }
        /// <summary>
        /// Event when mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabData_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
