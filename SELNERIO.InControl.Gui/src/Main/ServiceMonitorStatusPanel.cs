using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Status bar light for the service link. While online it asks the service every
    /// checkSeconds whether it answers (WebServiceProxy.testService) and shows the result;
    /// goOffline stops the checks and shows the service as offline (for example while plugins
    /// are installed or the stick is used directly) until goOnline. Both may be called from any
    /// thread.
    /// </summary>
    public class ServiceMonitorStatusPanel : StackPanel
    {
        public const int checkSeconds = 15;

        private readonly Ellipse light = new Ellipse { Width = 10, Height = 10, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly DispatcherTimer timer;
        private bool checking;

        public ServiceMonitorStatusPanel()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(light);
            Children.Add(text);
            showState(null);
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(checkSeconds) };
            timer.Tick += (s, e) => checkService();
            Loaded += (s, e) => goOnline();
            Unloaded += (s, e) => timer.Stop();
        }

        /// <summary>
        /// True while the checks run.
        /// </summary>
        public bool isMonitoring { get; private set; }

        public void goOffline()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                isMonitoring = false;
                timer.Stop();
                showState(false);
            }));
        }

        public void goOnline()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                isMonitoring = true;
                timer.Start();
                checkService();
            }));
        }

        private void checkService()
        {
            if (checking)
                return;
            checking = true;
            Task.Factory.StartNew(() =>
            {
                bool ok = false;
                try
                {
                    ok = WebServiceProxy.testService();
                }
                catch
                {
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    checking = false;
                    if (isMonitoring)
                        showState(ok);
                }));
            });
        }

        /// <summary>
        /// null: not checked yet.
        /// </summary>
        private void showState(bool? online)
        {
            light.Fill = online == null ? Brushes.Gray : (online.Value ? Brushes.LimeGreen : Brushes.Red);
            text.Text = online == null ? "Service: checking..." : (online.Value ? "Service online" : "Service offline");
        }
    }
}
