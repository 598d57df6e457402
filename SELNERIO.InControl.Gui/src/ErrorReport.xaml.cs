using System;
using System.Windows;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Shown by App for an exception nothing else caught: the error is logged, shown, and sent
    /// through PhoneHome.errorReport when the user asks for it.
    /// </summary>
    public partial class ErrorReport : Window
    {
        private readonly Exception error;

        public ErrorReport(Exception error)
        {
            InitializeComponent();
            this.error = error;
            Logger.writeLog("Unhandled exception", error);
            txtError.Text = error == null ? "" : error.ToString();
        }

        /// <summary>
        /// The report is the user's comment followed by the full exception text.
        /// </summary>
        public string reportText
        {
            get
            {
                return string.Format("{0}\r\n\r\n{1}", txtComments.Text, error == null ? "" : error.ToString());
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            PhoneHome.errorReport(reportText);
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
