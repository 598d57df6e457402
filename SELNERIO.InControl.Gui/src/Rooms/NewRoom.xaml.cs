/*
 * Asks for a room name, saves it as a new room through WebServiceProxy.saveRoom and exposes the
 * returned id through roomId. OK sets DialogResult to true; Cancel closes without setting it, so
 * roomId stays null.
 */
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SELNERIO.InControl.Gui.Rooms
{
    /// <summary>
    /// Interaction logic for NewRoom.xaml
    /// </summary>
    public partial class NewRoom : Window
    {
        public NewRoom()
        {
            InitializeComponent();
        }

        public Guid? roomId { get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before DialogResult is set, so a caller that gets true from
            // ShowDialog can read roomId straight away.
            roomId = WebServiceProxy.saveRoom(null, txtNewName.Text);
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing the box on load lets the user type the name at once.
            txtNewName.Focus();
        }
    }
}
