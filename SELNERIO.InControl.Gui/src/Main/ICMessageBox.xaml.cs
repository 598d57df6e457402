/*
 * A window that shows a message text and closes when its button is clicked. The text can be passed
 * to the constructor or set later through message.
 */
using System.Windows;
using System.Windows.Threading;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for ICMessageBox.xaml
    /// </summary>
    public partial class ICMessageBox : Window
    {
        private string _message;

        public string message
        {
            get { return _message; }
            set
            {
                _message = value;
                if (txtMessage != null)
                {
                    txtMessage.Text = _message;
                }
            }
        }

        public ICMessageBox(string message)
        {
            // txtMessage does not exist before InitializeComponent, so the setter only stores the
            // text here and the Loaded handler copies it into the control.
            this.message = message;
            Loaded += ICMessageBox_Loaded;
            InitializeComponent();
        }

        private void ICMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            txtMessage.Text = message;

        }

        /// <summary>
        /// Leaves message null and registers no Loaded handler, so text must be set through message
        /// after construction.
        /// </summary>
        public ICMessageBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
