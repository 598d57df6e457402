/*
 * A user control that shows one rule, taken from its DataContext as a RulesDTO, and lets the user
 * rename it inline, pick a trigger and a script file, and open dialogs for its data, logs and
 * conditions. On load it requests the trigger list from the service proxy, which answers through
 * getTriggersComplete. The data dialog is given a BindingList of rows from the proxy. This control
 * listens to that list, so each edited row that has a value is saved through
 * WebServiceProxy.saveRuleData, and the returned id is kept on the row. The handlers that open
 * rule dialogs do nothing when DataContext is not a RulesDTO.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for RuleDetail.xaml
    /// </summary>
    public partial class RuleDetail : UserControl,
                                      WebServiceProxy.IGetTriggersCallBack
    {
        /// <summary>
        /// A Rule Detail for the Rule List window.
        /// </summary>
        public RuleDetail()
        {
            InitializeComponent();
        }

        #region Rule Name Editing
        /// <summary>
        /// Mouse enters the rule name area
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblRuleName_MouseEnter(object sender, MouseEventArgs e)
        {
            // Seeds the text box with the name shown on the label on every hover, then swaps the
            // two so that only the box is visible.
            txtRuleName.Text = lblRuleName.Content.ToString();
            txtRuleName.Visibility = Visibility.Visible;
            lblRuleName.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Fires when mouse leaves the text space and name text does not have focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblRuleName_MouseLeave(object sender, MouseEventArgs e)
        {
            // Moving the mouse away only ends editing when the box lacks focus, so a user who is
            // typing keeps the box until focus is lost or Return is pressed.
            if (!txtRuleName.IsFocused)
            {
                undoRuleNameEdit();
            }
        }
        /// <summary>
        /// Text Rule Name lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtRuleName_LostFocus(object sender, RoutedEventArgs e)
        {
            undoRuleNameEdit();
        }
        /// <summary>
        /// Ends editing of the rule name
        /// </summary>
        private void undoRuleNameEdit()
        {
            // Only toggles visibility back and copies no text between the two controls.
            lblRuleName.Visibility = Visibility.Visible;
            txtRuleName.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Text Rule Name Keyboard Key is Pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtRuleName_KeyUp(object sender, KeyEventArgs e)
        {
            // Return ends editing the same way losing focus does; other keys leave the box open.
            if (e.Key == Key.Return)
            {
                undoRuleNameEdit();
            }
        }
        #endregion Rule name Editing
        /// <summary>
        /// Rule Detail Data Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnData_click(object sender, RoutedEventArgs e)
        {
            var rule = DataContext as RulesDTO;
            if (rule != null)
            {
                RuleData rdw = new RuleData();
                rdw.Owner = Window.GetWindow(this);
                rdw.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Fetches the rule's data rows by rule id and trigger id; a null result goes to
                // the message box in the else branch.
                BindingList<RuleUserDataDTO> userControllerData =
                    WebServiceProxy.getHaServiceProxy().getRuleData(rule.ruleId, rule.ruleTriggerId);

                if (userControllerData != null)
                {
                    // Subscribing before the dialog opens means that any edit the list reports
                    // while RuleData is open, including the rewritten day and device values,
                    // reaches userData_ListChanged.
                    userControllerData.ListChanged += new System.ComponentModel.ListChangedEventHandler(userData_ListChanged);
                    rdw.DataContext = userControllerData;
                    rdw.ShowInTaskbar = false;
                    // Blocks until the window closes; RuleData's buttons only close it, so saving
                    // happens as each edit is made rather than on OK.
                    rdw.ShowDialog();
                }
                else
                {
                    MessageBox.Show("The server could not retrieve information about this rule.", "Unknown Rule Data",
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
        }
        /// <summary>
        /// Event Rule Data is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userData_ListChanged(object sender, ListChangedEventArgs e)
        {
            var rule = DataContext as RulesDTO;
            Console.WriteLine("User Data Changed");
            // Only ItemChanged events lead to a save; added, removed or reset rows are ignored.
            if (rule != null && e.ListChangedType == ListChangedType.ItemChanged)
            {
                var userData = sender as BindingList<RuleUserDataDTO>;
                if (userData != null)
                {
                    // e.NewIndex is the position of the changed row within the sender list.
                    var data = userData[e.NewIndex];
                    // The logging is wrapped so that a null row or value in the console output
                    // cannot stop the save step below.
                    try
                    {
                        Console.WriteLine("\tDataId: {0}", data != null ? data.dataId.ToString() : "");
                        Console.WriteLine("\tDataValue: {0}", data != null ? data.dataValue.ToString() : "");
                    }
                    catch { }
                    // Rows with no value are not sent. The save uses the rule's first trigger, so
                    // rule.triggers must hold at least one entry. The id the server returns is
                    // written back, so a later save of the same row passes that id.
                    if (data.dataValue != null)
                    {
                        data.dataId = WebServiceProxy.saveRuleData(
                            data.dataId, 
                            data.triggerTypeDataTemplateId,
                            rule.triggers.ToList()[0].triggerId,
                            rule.ruleId,
                            data.dataValue);
                    }
                }

            }
        }
        /// <summary>
        /// Rule Event Logs Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRuleLogs_Click(object sender, RoutedEventArgs e)
        {
            var rule = DataContext as RulesDTO;
            if (rule != null)
            {
                RuleLogs rl = new RuleLogs(rule.ruleId);
                rl.Owner = Window.GetWindow(this);
                rl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rl.ShowInTaskbar = false;
                rl.ShowDialog();
            }
        }
        /// <summary>
        /// Rule Script File Browser Opener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Opens in a scripts folder beside the running assembly.
            openFileDialog.InitialDirectory = Path.Combine(
                                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                        "scripts");
            openFileDialog.FileName = "";
            openFileDialog.DefaultExt = ".cs";
            openFileDialog.Filter = "C# Script Files (.cs)|*.cs";

            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                // Only the file name, without its folder, is stored on the rule, and only when a
                // RulesDTO is bound.
                string scriptName = Path.GetFileName(openFileDialog.FileName);
                var rule = DataContext as RulesDTO;
                if (rule != null)
                {
                    rule.scriptName = scriptName;
                }
            }
        }
        /// <summary>
        /// Load Rule Detail User Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any error while starting the request is swallowed, and the trigger list stays
                // empty.
                WebServiceProxy.getHaServiceProxy().getTriggersAsync(this);
            }
            catch { }
        }
        /// <summary>
        /// Call Back for rule triggers
        /// </summary>
        /// <param name="ruleTriggers"></param>
        public void getTriggersComplete(RuleTriggerTypeEventsDTO[] ruleTriggers)
        {
            if (ruleTriggers != null)
            {
                // The callback may arrive off the UI thread, so the combo box is filled through
                // the Dispatcher; a null result leaves the earlier items in place.
                Dispatcher.Invoke(
                    (Action) (() =>
                              {
                                  cboTriggers.ItemsSource = ruleTriggers;
                              })
                    );
            }
        }
        /// <summary>
        /// Rule Condition Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRuleConditions_Click(object sender, RoutedEventArgs e)
        {
            var rule = DataContext as RulesDTO;
            if (rule == null)
            {
                return;
            }
            // The conditions window is built from the rule id alone.
            RuleConditions rsc = new RuleConditions(rule.ruleId);
            rsc.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            rsc.Owner = Window.GetWindow(this);
            rsc.ShowInTaskbar = false;
            rsc.ShowDialog();
        }
    }
}
