/*
 * Sets up the WPF application at construction: unhandled exceptions open an ErrorReport dialog,
 * controls format with the user's culture, the database health check runs synchronously, and
 * cleanup runs in the background.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Markup;

using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;
using System.Threading.Tasks;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // WPF controls default to en-US formatting; overriding the default language makes
            // bindings format dates and numbers by the current culture, and this must run before
            // any element is created.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                 typeof(FrameworkElement),
                 new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            try
            {
                // A failed check is logged and startup continues.
                DBHealth.checkHealth();
            } catch (Exception ex)
            {
                Logger.writeLog("Error during DB checkHealth in App()", ex);
            }

            try
            {
                // The catch covers only starting the task; exceptions thrown inside cleanup stay
                // in the unobserved task.
                Task.Factory.StartNew(() =>
                {
                    DBHealth.cleanup();
                } );
            } catch (Exception ex)
            {
                Logger.writeLog("Cleanup task exception", ex);
            }
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The dialog shows the exception that is ending the process.
            ErrorReport errorReport = new ErrorReport((Exception)e.ExceptionObject);
            errorReport.ShowDialog();
        }
    }
}
