using System.Windows;

namespace SELNERIO.InControl.Gui.Rules.ConditionEdits
{
    /// <summary>
    /// Interaction logic for Rule Condition Integer Entry
    /// </summary>
    public partial class IntegerEntry : Window
    {
        /// <summary>
        /// Gets or sets Numeric Values for user input.
        /// </summary>
        public int numericValue { get; set; }

        /// <summary>
        /// Rule Condition Integer Entry.
        /// </summary>
        /// <param name="selectedValue"></param>
        public IntegerEntry(int selectedValue)
        {
            InitializeComponent();

            // Set before DataContext so the binding picks up the starting value; read numericValue
            // after ShowDialog returns true.
            numericValue = selectedValue;
            this.DataContext = this;
        }
        /// <summary>
        /// OK Button Click for Integer Entry.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>       
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Cancel Button Click for Integer Entry.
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
