/*
 * Small dialog that edits a push id string for a named device through bindings to its own
 * properties; OK and Cancel report the choice as the dialog result.
 */
using System.Windows.Controls;
using System.Windows;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for EditPushId.xaml
    /// </summary>
    public partial class EditPushId : Window
    {
        public string pushId { get; set; }
        public string deviceName { get; set; }

        public EditPushId()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
