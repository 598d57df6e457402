/*
 * Window that lists and edits the conditions of one rule. On load it checks the license and closes
 * if deviceAssociations is zero. Otherwise it requests the conditions asynchronously, with this
 * window as the callback. The callbacks switch to the UI thread through Dispatcher.Invoke before
 * touching controls. Clicking a field in a condition's text opens an editor chosen by the field's
 * edit type, writes the result into the condition with setData, saves the condition and redraws
 * the text. Add and delete both end by reloading the whole list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;using System.Windows.Input;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.Rules.ConditionEdits;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for RuleConditions.xaml
    /// </summary>
    public partial class RuleConditions : Window, WebServiceProxy.IGetRuleConditions,WebServiceProxy.IDeleteConditionCallBack
    {
        public RuleConditions(Guid ruleId)
        {
            this.ruleId = ruleId;
            InitializeComponent();            
        }
        public Guid ruleId{get;set;}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The license is read before anything is loaded, so the conditions are never requested
            // for an unsupported edition.
            License lic = License.readKey();
            if (lic.deviceAssociations==0) // basic does not support this
            {
                if (MessageBox.Show("This feature is only available in InControl Standard and Pro editions. Would you like to see upgrade information?", "Not Supported", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // If the browser launch throws, a message asks the user to open the page by
                    // hand instead.
                    try
                    {
                        System.Diagnostics.Process.Start("http://store.example/p/77/software-download");
                    }
                    catch
                    {
                        MessageBox.Show("Please open a broser to: http://store.example/p/77/software-download");
                    }
                    // Both answers close the window, so loadRuleConditions is reached only when
                    // deviceAssociations is nonzero.
                    this.Close();
                    return;
                }
                else
                {
                    this.Close();
                    return;
                }
            }
            loadRuleConditions();
        }

        private void loadRuleConditions()
        {
            // Stays visible until getRuleConditionsComplete hides it.
            pbPleaseWait.Visibility = Visibility.Visible;
            // Returns before any data arrives; the list is filled later in
            // getRuleConditionsComplete.
            WebServiceProxy.getHaServiceProxy().getRuleConditionsAsync(ruleId, this);
            
        }
        public void getRuleConditionsComplete(RuleConditionDto[] ruleConditions)
        {
            // WPF controls may be used only on their own thread, so the list update is marshalled
            // through the window's Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {

                    pbPleaseWait.Visibility = Visibility.Hidden;
                    lstConditions.ItemsSource = ruleConditions;
                    // A rule with no conditions opens the add dialog at once. If the user cancels,
                    // the empty list stays. If a condition is added, the reload runs this callback
                    // again with at least one item.
                    if (ruleConditions.Length == 0)
                    {
                        showAddConditionDialog();
                    }

            }));
        }
        private void btnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            showAddConditionDialog();
        }
        /// <summary>
        /// Modal and owned by this window. The list is reloaded only when the dialog returns true.
        /// </summary>
        private void showAddConditionDialog()
        {
            AddCondition aC = new AddCondition(ruleId);
            aC.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            aC.Owner = this;
            aC.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            aC.ShowInTaskbar = false;

            if (aC.ShowDialog() == true)
            {
                loadRuleConditions();
            }
        }

        private void lstConditions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The clicked condition is found by hit-testing lstConditions at the mouse position. The
        /// field's edit type then picks which dialog opens, and each dialog is titled with the
        /// field's editHint.
        /// </summary>
        private void ConditionalTextDisplayControl_onEditStart(object sender, string dataKey, ConditionText conditionText, System.Windows.Input.MouseButtonEventArgs e)
        {
            RuleConditionDto selCon = lstConditions.getObjectAtPoint<ListBoxItem>(e.GetPosition(lstConditions)) as RuleConditionDto;
            var textData = conditionText.getFieldForKey(dataKey);
            switch (textData.editType)
            {
                case RuleConditionTextEditType.DeviceSelection:
                    Guid currentDataDevice;
                    // If the stored text is not a GUID, the picker starts from Guid.Empty.
                    Guid.TryParse(textData.replaceValue, out currentDataDevice);
                    var deviceSelection = new DeviceSelection(currentDataDevice);
                    deviceSelection.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    deviceSelection.ShowInTaskbar = false;
                    deviceSelection.Owner = this;
                    deviceSelection.Title = textData.editHint;
                    deviceSelection.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    if (deviceSelection.ShowDialog() == true)
                    {
                        selCon.setData(dataKey, deviceSelection.selectedDeviceId.ToString());
                    }                    
                    break;
                case RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise:
                    var timeEntry = new TimeEntry(textData.replaceValue);
                    timeEntry.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    timeEntry.ShowInTaskbar = false;
                    timeEntry.Owner = this;
                    timeEntry.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    timeEntry.Title = textData.editHint;
                    if (timeEntry.ShowDialog() == true)
                    {
                        // The flags are checked in order: sunrise, then sunset, then dark. Only
                        // when none is set is the chosen time formatted with the "t" format
                        // string.
                        string timeValue = "";
                        if (timeEntry.isSunrise)
                        {
                            timeValue = "sunrise";
                        }else if (timeEntry.isSunset)
                        {
                            timeValue = "sunset";
                        }
                        else if (timeEntry.isDark)
                        {
                            timeValue = "dark";
                        }
                        else
                        {
                            timeValue = timeEntry.selectedTimeValue.ToString("t");
                        }
                        selCon.setData(dataKey, timeValue);
                    }
                    break;
                case RuleConditionTextEditType.PositiveIntegerSelection:
                    int currentValue = 0;
                    // A non-numeric stored value opens the editor at 0.
                    int.TryParse(textData.replaceValue, out currentValue);
                    var integerEntry = new IntegerEntry(currentValue);
                    integerEntry.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    integerEntry.ShowInTaskbar = false;
                    integerEntry.Owner = this;
                    integerEntry.Title = textData.editHint;
                    integerEntry.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    if (integerEntry.ShowDialog() == true)
                    {
                        selCon.setData(dataKey, integerEntry.numericValue.ToString());
                    }
                    break;
                case RuleConditionTextEditType.SelectList:
                    // The dialog gets the allowed values plus the current one, which presumably
                    // becomes its initial selection.
                    var dropDownSelection = new DropDownSelection(textData.editSelectionValues, textData.replaceValue);
                    dropDownSelection.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    dropDownSelection.ShowInTaskbar = false;
                    dropDownSelection.Owner = this;
                    dropDownSelection.Title = textData.editHint;
                    dropDownSelection.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    if (dropDownSelection.ShowDialog() == true)
                    {
                        selCon.setData(dataKey, dropDownSelection.selectedItem);
                    }
                    break;
                default:
                    break;
            }
            // Runs after the switch whatever happened, so the condition is saved even when the
            // dialog was cancelled or the edit type had no editor. The last argument is null,
            // where the other proxy calls here pass this window.
            HaProxy.WebServiceProxy.getHaServiceProxy().saveConditionAsync(selCon.conditionId, ruleId, selCon.conditionType, selCon.data1, selCon.data2, selCon.data3, selCon.data4, selCon.data5, selCon.data6, null);
            try
            {//need try here to capture the odd execption that says it's not associated with the text control
                (sender as ConditionalTextDisplayControl).updateText();
            }
            catch
            {
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // ContainerFromElement walks up from the clicked button to its ListBoxItem, whose
            // Content is the condition bound to that row.
            var listItem = (lstConditions.ContainerFromElement((Button)sender) as ListBoxItem);
            RuleConditionDto relatedCondition = listItem.Content as RuleConditionDto;
            // The list is not changed here; it is reloaded in conditionDeleted when the service
            // answers.
            WebServiceProxy.getHaServiceProxy().deleteConditionAsync(relatedCondition.conditionId,this);            
        }

        /// <summary>
        /// The result is not inspected; the list is reloaded in every case.
        /// </summary>
        public void conditionDeleted(CommandResult result)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                loadRuleConditions();
            }));
        }

        /// <summary>
        /// Closing saves nothing, since each field edit was already sent to the service when it was
        /// made.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
