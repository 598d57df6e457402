/*
 * Dialog that creates a rule through the web service proxy, using the entered name, and returns
 * its id.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for NewRule.xaml
    /// </summary>
    public partial class NewRule : Window
    {
        public NewRule()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Set only by OK; after Cancel it remains null and ShowDialog returns false because
        /// DialogResult is never set.
        /// </summary>
        public Guid? ruleId { get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ruleId=HaProxy.WebServiceProxy.saveRule(null, txtRuleName.Text, "", true, true, "ActivateScene.cs", 1);
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
