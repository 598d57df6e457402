/*
 * Lets the user pick a condition template for one rule and saves it through the shared web service
 * proxy. The window is built with a rule id and fills its list with default condition texts on
 * load. It sends a save either when the list selection changes or when a row's button is clicked.
 * The save is asynchronous, with the window passed as the callback: conditionSaved closes it with
 * a true DialogResult on success or shows an error message on failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for AddCondition.xaml
    /// </summary>
    public partial class AddCondition : Window, WebServiceProxy.ISaveConditionCallback
    {
        /// <summary>
        /// Rule the new condition is attached to; sent with every save request.
        /// </summary>
        public Guid ruleId { get; set; }
        public AddCondition(Guid ruleId)
        {
            InitializeComponent();
            this.ruleId = ruleId;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lstConditions.ItemsSource = ConditionText.getDefaultConditions();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; a false DialogResult tells the caller that no condition was
            // added.
            DialogResult = false;
            Close();
        }

        private void lstConditions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ConditionText text = lstConditions.SelectedItem as ConditionText;
            if(text != null){
                // Guid.Empty goes in the first id slot and ruleId in the second; the replaceValue
                // of each field keyed {data1} to {data6} is sent in that order.
                WebServiceProxy.getHaServiceProxy().saveConditionAsync(Guid.Empty, ruleId, text.conditionType,
                    text.getFieldForKey("{data1}").replaceValue, text.getFieldForKey("{data2}").replaceValue, text.getFieldForKey("{data3}").replaceValue,
                    text.getFieldForKey("{data4}").replaceValue, text.getFieldForKey("{data5}").replaceValue, text.getFieldForKey("{data6}").replaceValue,this);
            }
        }

        public void conditionSaved(SELNERIO.HA.DeviceController.Common.CommandResult result)
        {
            if (result.success)
            {
                // The result arrives through the asynchronous callback, and WPF only allows
                // DialogResult and Close on the window's own thread, so Invoke runs the close on
                // that dispatcher thread. Any exception thrown there is swallowed by the empty
                // catch.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            DialogResult = true;
                            Close();
                        }
                        catch
                        {
                        }
                    })
                );
            }
            else
            {
                MessageBox.Show("Unable to add new condition: " + result.message, "Unable to add condition", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnOk_Click_1(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The row is found from the clicked button, not from the selection, so a click saves
            // that row's condition even if another row is selected.
            ListBoxItem itm = lstConditions.ContainerFromElement(btn) as ListBoxItem;
            ConditionText text = itm.Content as ConditionText;
            if (text != null)
            {
                WebServiceProxy.getHaServiceProxy().saveConditionAsync(Guid.Empty, ruleId, text.conditionType,
                    text.getFieldForKey("{data1}").replaceValue, text.getFieldForKey("{data2}").replaceValue, text.getFieldForKey("{data3}").replaceValue,
                    text.getFieldForKey("{data4}").replaceValue, text.getFieldForKey("{data5}").replaceValue, text.getFieldForKey("{data6}").replaceValue,this);
            }
        }
    }

}
