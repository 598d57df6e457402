/*
 * Dialog that collects an email's address, subject and body for a scene command, bound directly to
 * its own public properties. The scene id and command order come from the caller. OK and Cancel
 * set the dialog result and close, and F1 or the help link open documentation pages.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for AddSendEmailCommand.xaml
    /// </summary>
    public partial class AddSendEmailCommand : Window
    {
        public Guid sceneId { get; set; }
        public int commandOrder { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
        public string emailAddress { get; set; }

        public AddSendEmailCommand(Guid sceneId, int commandOrder)
        {
            InitializeComponent();
            this.sceneId = sceneId;
            this.commandOrder = commandOrder;
            // Set in the constructor, so bindings already see the properties when the window first
            // renders; the other command dialogs wait for Loaded.
            this.DataContext = this;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SELNERIO.InControl.Gui.Util.launchBrowser("http://docs.example/home/substitution-text");
            }
            catch
            {
                MessageBox.Show("Please visit http://docs.example/home/substitution-text in your browser!");
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                SELNERIO.InControl.Gui.Util.launchBrowser("http://docs.example/home/scene-send-email-command");
            }
        }

    }
}
