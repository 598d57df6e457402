/*
 * Window that requests the event log of one rule when it loads and shows the entries in a data
 * grid once the asynchronous callback returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for RuleLogs.xaml
    /// </summary>
    public partial class RuleLogs : Window, HaProxy.WebServiceProxy.IGetRuleLogsCallBack
    {
        /// <summary>
        /// Set once in the constructor and used for the log request.
        /// </summary>
        Guid ruleId;
        public RuleLogs(Guid ruleId)
        {
            InitializeComponent();
            this.ruleId = ruleId;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window itself is the callback that receives the logs.
            HaProxy.WebServiceProxy.getHaServiceProxy().getRuleLogsAsync(ruleId,this);
        }

        public void getRuleLogsComplete(RuleEventLogDto[] ruleLogs)
        {
            // Marshalled to the UI thread; each call replaces the grid's whole item source.
            this.Dispatcher.Invoke(new Action(()=>
            {
                dgLogs.ItemsSource = ruleLogs;
            }));
        }
    }
}
