using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.Rules.ConditionEdits
{
    /// <summary>
    /// Interaction logic for DropDownSelection.xaml
    /// </summary>
    public partial class DropDownSelection : Window
    {
        /// <summary>
        /// Gets and Sets Selection Items for a collection
        /// </summary>
        public List<string> selectionItems {get; set;}
        /// <summary>
        /// Gets or sets the selected item value.
        /// </summary>
        public string selectedItem { get; set; }
        /// <summary>
        /// Drop-Down Selection for user selections
        /// </summary>
        /// <param name="selectionItems"></param>
        /// <param name="selectedItem"></param>
        public DropDownSelection(List<string> selectionItems, string selectedItem)
        {
            InitializeComponent();

            // These plain properties raise no change notice, so values are set before DataContext
            // and bindings read them only once.
            this.selectedItem = selectedItem;
            this.selectionItems = selectionItems;
            this.DataContext = this;
        }
        /// <summary>
        /// OK Button Pressed for user selection and raises an event when clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>       
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Cancel Button Pressed Event fired when the cancel button is pressed for user selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
