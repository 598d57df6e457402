/*
 * Dialog for editing a time-based scene trigger whose window binds to its own public properties,
 * which the caller reads back after DialogResult is true. The parameterless constructor seeds
 * defaults, while the string constructor only sets selectedTimeValue, and only when the text
 * parses as a date/time and is not sunset, sunrise or dark. Window_Loaded_1 fills both combo boxes
 * with all enum values, and their SelectionChanged handlers enable or show parts of the form from
 * the current property values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneTrigger_Time.xaml
    /// </summary>
    public partial class SceneTrigger_Time : Window
    {
        public DateTime selectedTimeValue { get; set; }
        public SELNERIO.HA.DeviceController.Common.SceneTriggerTimeType triggerTimeType { get; set; }
        public SELNERIO.HA.DeviceController.Common.SceneTriggerRepeatInterval repeatIntervalType { get; set; }
        public int repeatIntervalNumber { get; set; }
        public int offsetMinutes { get; set; }
        public DateTime repeatStartDate { get; set; }
        public Guid sceneTriggerId { get; set; }
        public int triggerGroupNumber { get; set; }
        public bool isDisabled { get; set; }
        public bool randomOffset { get; set; }

        public SceneTrigger_Time()
        {
            InitializeComponent();
            DataContext = this;

            // Defaults for a new trigger: fire at the current time, daily, every 1 interval,
            // starting today.
            selectedTimeValue = DateTime.Now;
            triggerTimeType = HA.DeviceController.Common.SceneTriggerTimeType.ActualTime;
            repeatIntervalType = HA.DeviceController.Common.SceneTriggerRepeatInterval.Daily;
            repeatIntervalNumber = 1;
            repeatStartDate = DateTime.Now;
        }

        /// <summary>
        /// Other properties keep their type defaults here, so repeatIntervalNumber stays 0 and
        /// selectedTimeValue stays DateTime.MinValue when the text is a keyword or does not parse.
        /// </summary>
        public SceneTrigger_Time(string currentTimeValueRaw)
        {
            InitializeComponent();

            DateTime currentTimeValue;
            // ToLower makes the keyword check case-insensitive, so "Sunset" is also skipped;
            // TryParse uses the current culture, and currentTimeValueRaw must be non-null.
            if (currentTimeValueRaw.ToLower() != "sunset" 
                && currentTimeValueRaw.ToLower() != "sunrise"
                && currentTimeValueRaw.ToLower() != "dark"
                && DateTime.TryParse(currentTimeValueRaw, out currentTimeValue))
            {
                this.selectedTimeValue = currentTimeValue;
            }

            DataContext = this;
        }
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Enum.GetValues lists every member sorted by underlying value, so new enum members
            // show up without XAML changes.
            cboTimeTypes.ItemsSource = Enum.GetValues(typeof(HA.DeviceController.Common.SceneTriggerTimeType))
                                                         .Cast<HA.DeviceController.Common.SceneTriggerTimeType>();
            cboRepeat.ItemsSource = Enum.GetValues(typeof(HA.DeviceController.Common.SceneTriggerRepeatInterval))
                                                         .Cast<HA.DeviceController.Common.SceneTriggerRepeatInterval>();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // No validation is done; the caller reads the chosen settings from the properties.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void cboTimeTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the triggerTimeType property, not e.AddedItems, so the grid follows whatever
            // value that property holds when the event is raised; only ActualTime enables the time
            // grid.
            if(triggerTimeType == HA.DeviceController.Common.SceneTriggerTimeType.ActualTime)
            {
                grdActualTime.IsEnabled = true;
            }
            else
            {
                grdActualTime.IsEnabled = false;
            }
        }

        private void cboRepeat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // None disables the interval count, since there is nothing to repeat.
            if (this.repeatIntervalType == HA.DeviceController.Common.SceneTriggerRepeatInterval.None)
            {
                grdIntervalNumber.IsEnabled = false;
            }
            else
            {
                grdIntervalNumber.IsEnabled = true;
            }

            // Start Date
            if (this.repeatIntervalType != HA.DeviceController.Common.SceneTriggerRepeatInterval.WeekDays)
            {
                grdStartDate.Visibility = Visibility.Collapsed;
            }
            else
            {
                grdStartDate.Visibility = Visibility.Visible;
            }
        }

    }
}
