/*
 * Edits a scene condition based on a device's state. On load, the `SceneConditionDevice` in
 * `condition` is turned into a `RuleConditionDto` whose data1 to data5 slots are shown as
 * clickable text in `conditionDisplay`. Clicking a field opens a small modal editor that matches
 * the field's edit type and writes the chosen string back into that slot. On OK, the slots are
 * parsed back into `condition` through the wrapper properties, and the dialog returns true only
 * when data1 holds a device Guid. The caller must assign `condition` before the window loads,
 * because the wrappers and the load handler read it directly.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.InControl.Gui.Rules;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using ConditionEdits = SELNERIO.InControl.Gui.Rules.ConditionEdits;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneCondition_Device.xaml
    /// </summary>
    public partial class SceneCondition_Device : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Raises `PropertyChanged` for the named property, but only when a handler is attached.
        /// </summary>
        private void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Working copy that the text display edits. It is built in `Window_Loaded_1` and read back
        /// into `condition` by `btnOk_Click`.
        /// </summary>
        public RuleConditionDto ruleCondition;

        /// <summary>
        /// Every wrapper property below reads and writes through this object, so it must be
        /// non-null before any of them is used.
        /// </summary>
        public SceneConditionDevice condition
        {
            get;
            set;
        }

        /// <summary>
        /// Pass-through wrappers over `condition`'s fields, reachable by bindings because the
        /// `DataContext` is the window itself.
        /// </summary>
        public Guid deviceId
        {
            get { return condition.deviceId; }
            set { condition.deviceId = value; }
        }

        public string op
        {
            get { return condition.op; }
            set { condition.op = value; }
        }

        public Int32 deviceTargetLevel
        {
            get { return condition.deviceTargetLevel; }
            set { condition.deviceTargetLevel = value; }
        }

        public Int32 timeAtState
        {
            get { return condition.timeAtState; }
            set { condition.timeAtState = value; }
        }

        public string timeUnits
        {
            get { return condition.timeUnits; }
            set { condition.timeUnits = value; }
        }

        /// <summary>
        /// Exposes `condition.groupNumber` under a different name.
        /// </summary>
        public Int32 triggerGroupNumber
        {
            get { return condition.groupNumber; }
            set { condition.groupNumber = value; }
        }

        
     


        public SceneCondition_Device()
        {
            InitializeComponent();
            // Bindings resolve against this window, which includes the `devices` view below.
            this.DataContext = this;
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // `CurrentTargetLevel` maps to `StateOfDevice` with three slots, and
            // `CurrentTargetLevelForTime` maps to `TimeAtState`, which adds the duration in data4
            // and the units in data5.
            if (condition.conditionType == SceneConditionType.CurrentTargetLevel)
            {
                // An empty Guid becomes the text "a device", which `Guid.TryParse` in
                // `btnOk_Click` rejects, so OK is refused until a real device is picked. An op of
                // "" becomes "=", but a null op stays null here and is defaulted on OK.
                ruleCondition = new RuleConditionDto()
                {
                    conditionType = RuleConditionTypes.StateOfDevice,
                    data1 = this.deviceId == Guid.Empty ? "a device" : this.deviceId.ToString(),
                    data2 = op == "" ? "=" : op,
                    data3 = deviceTargetLevel.ToString(),
                };
            }
            else if (condition.conditionType == SceneConditionType.CurrentTargetLevelForTime)
            {
                ruleCondition = new RuleConditionDto()
                {
                    conditionType = RuleConditionTypes.TimeAtState,
                    data1 = this.deviceId == Guid.Empty ? "a device" : this.deviceId.ToString(),
                    data2 = op == "" ? "=" : op,
                    data3 = deviceTargetLevel.ToString(),
                    data4 = timeAtState.ToString(),
                    data5 = timeUnits,

                };

            }
            else
            {
                MessageBox.Show("This is bad!");
            }
            // Gives the DTO's text template to the display control, which renders the fields and
            // raises `onEditStart` when one of them is clicked.
            this.conditionDisplay.conditionText = ruleCondition.conditionText;
        }

        /// <summary>
        /// Returns the default view of the proxy's device collection, grouped by `roomName` and
        /// sorted by room and then device name. Because the default view is shared for the same
        /// collection, the Count checks stop repeated reads from stacking duplicate group or sort
        /// descriptions.
        /// </summary>
        public System.ComponentModel.ICollectionView devices
        {
            get
            {

                ICollectionView view = CollectionViewSource.GetDefaultView(WebServiceProxy.getHaServiceProxy().devices);

                if (view.GroupDescriptions.Count == 0)
                {
                    view.GroupDescriptions.Add(new PropertyGroupDescription("roomName"));
                }
                if (view.SortDescriptions.Count == 0)
                {
                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription("roomName", System.ComponentModel.ListSortDirection.Ascending));
                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription("deviceName", System.ComponentModel.ListSortDirection.Ascending));
                }

                return view;
            }

        }



        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            bool allfieldsok = true;
            StringBuilder missing = new StringBuilder();
            Int32 i;
            Guid parsedDeviceId;

            // The device is valid only if data1 parses as a Guid, and the device's name is then
            // looked up through the proxy and stored on `condition`.
            if (Guid.TryParse(ruleCondition.data1, out parsedDeviceId))
            {
                deviceId = parsedDeviceId;
                HaProxyDevice hadevice = WebServiceProxy.getHaServiceProxy().getDevice(this.deviceId);
                condition.deviceName = hadevice.deviceName;
            }
            else
            {
                missing.AppendLine("A valid device");
                allfieldsok = false;
            }
            // These copies into `condition` run before the validity check, so they take effect
            // even when the dialog stays open.
            op = ruleCondition.data2;
            // Slots that are missing or not numeric become 0. For example, data4 is null for a
            // `StateOfDevice` condition, so `TryParse` fails and `timeAtState` becomes 0.
            deviceTargetLevel = Int32.TryParse(ruleCondition.data3, out i) ? Int32.Parse(ruleCondition.data3) : 0;
            timeAtState = Int32.TryParse(ruleCondition.data4, out i) ? Int32.Parse(ruleCondition.data4) : 0;
            timeUnits = ruleCondition.data5;


            // Units default to "minutes" only when the text template contains the {data5}
            // placeholder, so state-only conditions keep null units.
            if (op == null) op = "=";
            if (ruleCondition.conditionText.displayTextRaw.Contains("{data5}") && timeUnits == null)
                timeUnits = "minutes";


            // Setting `DialogResult` to true closes this modal window and makes `ShowDialog`
            // return true to the caller.
            if (allfieldsok)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("You need the following:\r\n\r\n" + missing.ToString(), "Missing values", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return;
        }

        /// <summary>
        /// Returns false, and the edits in `ruleCondition` are never copied into `condition`.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();

        }

        /// <summary>
        /// Looks up the clicked field by `dataKey` and opens the editor for its edit type as a
        /// modal tool window, owned by and centred on this window and titled with the field's hint.
        /// The result is stored as a string through `setData`. Edit types not listed in the switch
        /// open nothing.
        /// </summary>
        private void ConditionalTextDisplayControl_onEditStart(object sender, string dataKey, ConditionText conditionText, MouseButtonEventArgs e)
        {

            RuleConditionTextFields fld = conditionText.getFieldForKey(dataKey);
            Window wnd;
            Nullable<bool> dialogResult;
            Boolean okResult;

            switch (fld.editType)
            {
                case RuleConditionTextEditType.DeviceSelection:
                    Guid sourceId;
                    // If the current value does not parse, `sourceId` stays `Guid.Empty` and is
                    // passed as the initial selection.
                    Guid.TryParse(fld.replaceValue, out sourceId);
                    wnd = new ConditionEdits.DeviceSelection(sourceId);
                    wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd.ShowInTaskbar = false;
                    wnd.Owner = this;
                    wnd.Title = fld.editHint;
                    wnd.WindowStyle = WindowStyle.ToolWindow;
                    dialogResult = wnd.ShowDialog();
                    okResult = true;
                    // `dialogResult` is a `bool?`, so this comparison is false for both false and
                    // null, and only OK writes a value.
                    if (dialogResult == okResult)
                    {
                        ruleCondition.setData(dataKey, ((SELNERIO.InControl.Gui.Rules.ConditionEdits.DeviceSelection)wnd).selectedDeviceId.ToString());
                    }
                    break;
                case RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise:
                    wnd = new ConditionEdits.TimeEntry(fld.replaceValue);
                    wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd.ShowInTaskbar = false;
                    wnd.Owner = this;
                    wnd.WindowStyle = WindowStyle.ToolWindow;
                    wnd.Title = fld.editHint;
                    dialogResult = wnd.ShowDialog();
                    okResult = true;
                    if (dialogResult == okResult)
                    {
                        // The keywords are checked in the order sunrise, sunset, dark. Otherwise
                        // the time is formatted with the culture's short time pattern "t", for
                        // example 18:30 gives "6:30 PM" under en-US.
                        String timeValue = "";
                        if (((ConditionEdits.TimeEntry)wnd).isSunrise) timeValue = "sunrise";
                        else if (((ConditionEdits.TimeEntry)wnd).isSunset) timeValue = "sunset";
                        else if (((ConditionEdits.TimeEntry)wnd).isDark) timeValue = "dark";
                        else
                            timeValue = ((ConditionEdits.TimeEntry)wnd).selectedTimeValue.ToString("t");


                        ruleCondition.setData(dataKey, timeValue);
                    }
                    break;
                case RuleConditionTextEditType.PositiveIntegerSelection:

                    // A current value that is not numeric starts the editor at 0.
                    int currentValue = 0; Int32.TryParse(fld.replaceValue, out currentValue);
                    wnd = new ConditionEdits.IntegerEntry(currentValue);
                    wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd.ShowInTaskbar = false;
                    wnd.Owner = this;
                    wnd.Title = fld.editHint;
                    wnd.WindowStyle = WindowStyle.ToolWindow;
                    dialogResult = wnd.ShowDialog();
                    okResult = true;
                    if (dialogResult == okResult)
                    {
                        ruleCondition.setData(dataKey, ((ConditionEdits.IntegerEntry)wnd).numericValue.ToString());
                    }
                    break;
                case RuleConditionTextEditType.SelectList:
                    wnd = new ConditionEdits.DropDownSelection(fld.editSelectionValues, fld.replaceValue);
                    wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd.ShowInTaskbar = false;
                    wnd.Owner = this;
                    wnd.Title = fld.editHint;
                    wnd.WindowStyle = WindowStyle.ToolWindow;
                    dialogResult = wnd.ShowDialog();
                    okResult = true;
                    if (dialogResult == okResult)
                    {
                        ruleCondition.setData(dataKey, ((ConditionEdits.DropDownSelection)wnd).selectedItem);
                    }

                    break;
            }
            // Redraws the condition text. Any exception is swallowed, and the value already stored
            // by `setData` is kept.
            try
            {
                this.conditionDisplay.updateText();
            }
            catch { }

        }

        

        

    }
}
