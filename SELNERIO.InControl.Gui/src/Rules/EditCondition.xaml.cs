/*
 * Dialog window that holds a ConditionText, its rule id and an optional condition id, with the
 * ConditionText also set as the DataContext for binding. OK closes with DialogResult true. The
 * edit method acts only on device-selection fields: it writes the chosen device's GUID back into
 * that field in memory and does not save it anywhere. Every other edit type is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.Rules.ConditionEdits;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for EditCondition.xaml
    /// </summary>
    public partial class EditCondition : Window
    {
        public EditCondition(ConditionText conditionText, Guid ruleId, Guid? conditionId)
        {            
            InitializeComponent();
            this.DataContext = conditionText;
            this.conditionText = conditionText;
            this.ruleId = ruleId;
            this.conditionId = conditionId;
        }
        public Guid ruleId { get; set; }
        public Guid? conditionId { get; set; }
        public ConditionText conditionText{ get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void ConditionalTextDisplayControl_onEditStart(string dataKey, ConditionText conditionText)
        {
            var textData = conditionText.getFieldForKey(dataKey);
            switch (textData.editType)
            {
                case RuleConditionTextEditType.SelectList:
                    break;
                case RuleConditionTextEditType.FreeFormTimeSelectionWithSunsetSunrise:
                    break;
                case RuleConditionTextEditType.DeviceSelection:
                    Guid deviceId;
                    // On a parse failure deviceId stays Guid.Empty, so the picker opens with no
                    // current device.
                    Guid.TryParse(textData.replaceValue, out deviceId);
                    var deviceSelection = new DeviceSelection(deviceId);
                    deviceSelection.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    deviceSelection.ShowInTaskbar = false;
                    deviceSelection.Owner = this;
                    if (deviceSelection.ShowDialog()==true)
                        textData.replaceValue = deviceSelection.selectedDeviceId.ToString();
                    break;
                case RuleConditionTextEditType.PositiveIntegerSelection:
                    break;
                default:
                    break;
            }
            
        }
    }
}
