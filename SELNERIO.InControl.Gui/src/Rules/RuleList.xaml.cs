using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System.Collections.ObjectModel;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for RuleList.xaml
    /// </summary>
    public partial class RuleList : UserControl,
                                    WebServiceProxy.IGetRulesCallBack
    {
        /// <summary>
        /// Handler for a rule selected in the Rule List
        /// </summary>
        /// <param name="rule"></param>
        public delegate void RuleSelectedEventHandler(RulesDTO rule);
        /// <summary>
        /// Rule Selected Event in Rule List Window
        /// </summary>
        public event RuleSelectedEventHandler RuleSelected;

        /// <summary>
        /// Rule List UserControl
        /// </summary>
        public RuleList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Loadin Rule List User Control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reloads the rules each time the control is loaded.
            refresh();
        }
        /// <summary>
        /// Rule List Selected Index Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var rule = lstRules.SelectedItem as RulesDTO;
            // Only raised for a RulesDTO; clearing the selection raises nothing.
            if (rule != null && RuleSelected!=null)
            {
                RuleSelected(rule);
            }
        }
        /// <summary>
        /// Refresh Rule List User Control
        /// </summary>
        public void refresh()
        {
            // The result arrives later through getRulesComplete, so lstRules is not filled when
            // this returns.
            WebServiceProxy.getHaServiceProxy().getRulesAsync(this);
        }
        /// <summary>
        /// Call Back for Rule List Rules.
        /// </summary>
        /// <param name="rules"></param>
        public void getRulesComplete(ObservableCollection<RulesDTO> rules)
        {
            if (rules != null)
            {
                // Set on the UI thread because the callback may come on another; null leaves the
                // current list shown.
                Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        lstRules.ItemsSource = rules;
                    })
                    );
            }
        }
        /// <summary>
        /// Select Rule For Rule List Window
        /// </summary>
        /// <param name="guid"></param>
        public void selectRule(Guid guid)
        {
            // Selects the first matching rule; an unknown id, or a call before the async load
            // finished, leaves the selection unchanged.
            foreach (var item in lstRules.Items)
            {
                var rule = item as RulesDTO;
                if (rule != null && rule.ruleId == guid)
                {
                    lstRules.SelectedItem = rule;
                    break;
                }
            }
        }
        /// <summary>
        /// Gets Selected Rule for Rule List Window
        /// </summary>
        public RulesDTO selectedRule
        {
            get
            {
                return lstRules.SelectedItem as RulesDTO;
            }
        }
    }
}
