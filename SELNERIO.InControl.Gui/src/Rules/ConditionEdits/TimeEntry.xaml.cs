/*
 * Dialog for choosing a rule's time condition: sunset, sunrise, dark, or a specific clock time.
 * The constructor maps the stored raw string onto one of four mutually exclusive flags plus an
 * optional DateTime, then binds the window to itself. The flags and selectedTimeValue stay public
 * for reading once OK sets DialogResult to true.
 */
using System;
using System.Windows;

namespace SELNERIO.InControl.Gui.Rules.ConditionEdits
{
    public partial class TimeEntry : Window
    {
        private bool _isSunset = false;
        private bool _isSunrise = false;
        private bool _isOther = false;
        private bool _isDark = false;

        /// <summary>
        /// Left at default(DateTime) unless the constructor's raw string parses as a date or time.
        /// </summary>
        public DateTime selectedTimeValue { get; set; }

        /// <summary>
        /// Each of the four flag setters clears the other three when set to true. Clearing a flag
        /// only stores false, so the calls between setters stop after one level instead of
        /// recursing.
        /// </summary>
        public bool isSunset
        {
            get { return _isSunset; }
            set
            {
                _isSunset = value;
                if (value)
                {
                    this.isSunrise = false;
                    this.isOtherTime = false;
                    this.isDark = false;
                }
            }
        }

        public bool isSunrise
        {
            get { return _isSunrise; }
            set
            {
                _isSunrise = value;
                if (value)
                {
                    this.isSunset = false;
                    this.isOtherTime = false;
                    this.isDark = false;
                }
            }
        }

        public bool isDark
        {
            get { return _isDark; }
            set
            {
                _isDark = value;
                if (value)
                {
                    this.isSunrise = false;
                    this.isSunset = false;
                    this.isOtherTime = false;
                }
            }
        }

        public bool isOtherTime
        {
            get { return _isOther; }
            set
            {
                _isOther = value;
                if (value)
                {
                    this.isSunrise = false;
                    this.isSunset = false;
                    this.isDark = false;
                }
            }
        }

        public TimeEntry(string currentTimeValueRaw)
        {
            this.InitializeComponent();

            // Keywords are matched case-insensitively. A null argument throws at this ToLower
            // call.
            if (currentTimeValueRaw.ToLower() == "sunset")
            {
                this.isSunset = true;
                this.isSunrise = false;
                this.isOtherTime = false;
                this.isDark = false;
            }
            else if (currentTimeValueRaw.ToLower() == "sunrise")
            {
                this.isSunset = false;
                this.isSunrise = true;
                this.isOtherTime = false;
                this.isDark = false;
            }
            else if (currentTimeValueRaw.ToLower() == "dark")
            {
                this.isSunset = false;
                this.isSunrise = false;
                this.isOtherTime = false;
                this.isDark = true;
            }
            else
            {
                // Any string that is not one of the three keywords counts as a specific time, even
                // if it fails to parse. For example, "abc" sets isOtherTime while
                // selectedTimeValue keeps its default.
                DateTime dt;
                if (DateTime.TryParse(currentTimeValueRaw, out dt))
                {
                    this.selectedTimeValue = dt;
                }

                this.isSunset = false;
                this.isSunrise = false;
                this.isOtherTime = true;
                this.isDark = false;
            }

            // Assigned after the flags and time are set, so the bindings read the initial values
            // when the context is attached.
            this.DataContext = this;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult makes that call return true
            // here, and false from Cancel.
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
