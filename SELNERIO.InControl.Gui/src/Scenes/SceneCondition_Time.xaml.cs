/*
 * Edits a time-based scene condition: before a time, after a time, or between two times. The
 * properties wrap a `SceneConditionTime` created in the constructor, and the three radio flags are
 * views of its single `conditionType`. `setVisibilities` enables each time picker only when its
 * time type is `Time`, and shows the end-time section only when Between is checked. It runs on
 * load and after every radio or combo change. OK and Cancel only set `DialogResult`, and no values
 * are copied back on OK.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System.Windows.Interop;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneCondition_Time.xaml
    /// </summary>
    public partial class SceneCondition_Time : Window, INotifyPropertyChanged
    {
        private void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// `condition` is created before the `DataContext` is set, so the wrapper getters never see
        /// null. Setting `isBefore` makes `TimeBefore` the starting type and notifies all three
        /// radio properties.
        /// </summary>
        public SceneCondition_Time()
        {
            condition = new SceneConditionTime();
            InitializeComponent();
            this.DataContext = this;

            this.isBefore = true;


        }

        public SceneConditionTime condition { get; set; }
        public SceneConditionTimeType conditionTimeType
        {
            get { return condition.timeType; }
            set { condition.timeType = value; }

        }

        public DateTime conditionTime
        {
            get { return condition.conditionTime; }
            set { condition.conditionTime = value; }

        }

        public SceneConditionTimeType conditionEndTimeType
        {
            get { return condition.endTimeType; }
            set { condition.endTimeType = value; }

        }

        public DateTime conditionEndTime
        {
            get { return condition.endTime; }
            set { condition.endTime = value; }

        }


        public int triggerGroupNumber
        {
            get { return condition.groupNumber; }
            set { condition.groupNumber = value; }
        }


        /// <summary>
        /// Each setter selects its own type no matter which value is passed, so setting false still
        /// selects it. Each setter raises change events for all three flags so that the other radio
        /// buttons refresh.
        /// </summary>
        public Boolean isBefore
        {
            get { return condition.conditionType == SceneConditionType.TimeBefore; }
            set { condition.conditionType = SceneConditionType.TimeBefore; onPropertyChanged("isBefore"); onPropertyChanged("isAfter"); onPropertyChanged("isBetween"); }
        }
        public Boolean isAfter
        {
            get { return condition.conditionType == SceneConditionType.TimeAfter; }
            set { condition.conditionType = SceneConditionType.TimeAfter; onPropertyChanged("isBefore"); onPropertyChanged("isAfter"); onPropertyChanged("isBetween"); }
        }
        public Boolean isBetween
        {
            get { return condition.conditionType == SceneConditionType.TimeBetween; }
            set { condition.conditionType = SceneConditionType.TimeBetween; onPropertyChanged("isBefore"); onPropertyChanged("isAfter"); onPropertyChanged("isBetween"); }
        }



        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {

            // Fills both time-type combos with every `SceneConditionTimeType` value, in enum
            // order.
            cboEndTimeTypes.ItemsSource = Enum.GetValues(typeof(SceneConditionTimeType)).Cast<SceneConditionTimeType>();
            cboTimeTypes.ItemsSource = Enum.GetValues(typeof(SceneConditionTimeType)).Cast<SceneConditionTimeType>();

            setVisibilities();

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


        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {

            setVisibilities();
        }

        /// <summary>
        /// Reads the condition's start and end time types and the Between radio button, so the
        /// pickers and labels follow the current selections.
        /// </summary>
        private void setVisibilities()
        {

            // Only the `Time` type has a clock value to edit, and every other type disables its
            // picker.
            if (conditionEndTimeType == SceneConditionTimeType.Time) cEndTime_Time.IsEnabled = true;
            else cEndTime_Time.IsEnabled = false;


            if (conditionTimeType == SceneConditionTimeType.Time) cStartTime.IsEnabled = true;
            else cStartTime.IsEnabled = false;



            // `IsChecked` is a `bool?`, so comparing with true treats null the same as unchecked,
            // which collapses the end-time section and labels the single picker "Time".
            if (rdoBetween.IsChecked == true)
            {
                txtFirstTime.Text = "Start Time";
                cEndTime.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtFirstTime.Text = "Time";
                cEndTime.Visibility = System.Windows.Visibility.Collapsed;

            }
        }

        private void cboTimeTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setVisibilities();
        }

        private void cboEndTimeTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setVisibilities();
        }

        
    }
}
