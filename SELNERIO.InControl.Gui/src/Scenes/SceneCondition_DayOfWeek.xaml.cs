/*
 * Dialog that edits a day-of-week scene condition. Assigning condition loads its days into a
 * Weekdays working value, and each day checkbox property adds or removes one day on that value.
 * The days are written back to the condition only when OK is pressed, so Cancel discards day
 * changes. triggerGroupNumber instead writes straight to the condition and takes effect at once.
 * The caller must assign condition before the group number is used.
 */
using System.Windows.Controls;
using System.Windows;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for SceneCondition_DayOfWeek.xaml
    /// </summary>
    public partial class SceneCondition_DayOfWeek : Window
    {
        private SceneConditionDayOfWeek _condition;
        public SceneConditionDayOfWeek condition
        {
            get { return _condition; }
            set 
            { 
                _condition = value;
                // Replaces the constructor's default value; the getter reads condition, which now
                // holds the new value.
                this.days = new Weekdays(condition.daysOfWeek);
            }
        }
        public int triggerGroupNumber
        {
            get
            {
                // Throws if condition has not been assigned yet.
                return this.condition.groupNumber;
            }
            set
            {
                // Not undone by Cancel.
                this.condition.groupNumber = value;
            }
        }

        /// <summary>
        /// Working copy of the selected days; every isX property reads and writes this rather than
        /// the condition.
        /// </summary>
        Weekdays days;
        /// <summary>
        /// Example: for a condition holding Monday and Friday, isMonday reads true and isSunday
        /// false; clearing the Friday box calls days.remove(Days.Friday), and OK then stores the
        /// result in condition.daysOfWeek.
        /// </summary>
        public bool isSunday 
        { 
            get { return this.days.contains(Days.Sunday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Sunday);
                }
                else
                {
                    this.days.remove(Days.Sunday);
                }
            } 
        }
        public bool isMonday { get { return this.days.contains(Days.Monday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Monday);
                }
                else
                {
                    this.days.remove(Days.Monday);
                }
            }
        }
        public bool isTuesday { get { return this.days.contains(Days.Tuesday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Tuesday);
                }
                else
                {
                    this.days.remove(Days.Tuesday);
                }
            }
        }
        public bool isWednesday { get { return this.days.contains(Days.Wednesday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Wednesday);
                }
                else
                {
                    this.days.remove(Days.Wednesday);
                }
            }
        }
        public bool isThursday { get { return this.days.contains(Days.Thursday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Thursday);
                }
                else
                {
                    this.days.remove(Days.Thursday);
                }
            }
        }
        public bool isFriday { get { return this.days.contains(Days.Friday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Friday);
                }
                else
                {
                    this.days.remove(Days.Friday);
                }
            }
        }
        public bool isSaturday { get { return this.days.contains(Days.Saturday); } 
            set 
            {
                if (value)
                {
                    this.days.add(Days.Saturday);
                }
                else
                {
                    this.days.remove(Days.Saturday);
                }
            }
        }

        public SceneCondition_DayOfWeek()
        {
            InitializeComponent();
            // Starts from the zero value of Days until condition is assigned.
            this.days = new Weekdays(default(Days));
            this.DataContext = this;
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Copies the working days into the condition; this is the only place daysOfWeek is
            // written.
            this.condition.daysOfWeek = this.days.days;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
