using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Pridevex.Framework.UI.Controls;
using Pridevex.Framework.UI.Views;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.Devices;

namespace NodeViews
{
    /// <summary>
    /// One window with 010's NodeViewControl, its node list showing the devices of 014's document
    /// model, and 010's LogViewControl showing 014's log, over the controller at args[0]
    /// (socket:///127.0.0.1:port). The views' toolbar buttons are not wired.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The document model's lists raise their changes on the thread that makes them: this one.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ControllerManager.Start(args);
            ControllerManager manager = ControllerManager.Instance;

            GetTextHandler text = v => v[0].ToString();
            NodeViewControl nodeView = new NodeViewControl { Dock = DockStyle.Fill };
            nodeView.vcNodesListView.ItemColumns.Add(new ItemColumn("Node Id", new[] { "Id" }, text, null, 60));
            nodeView.vcNodesListView.ItemColumns.Add(new ItemColumn("Device Type", new[] { "Type" }, text, null, 300));
            nodeView.vcNodesListView.ItemColumns.Add(new ItemColumn("Is Listening", new[] { "IsListening" }, text, null, 90));
            nodeView.vcNodesListView.DataSource = manager.DocumentModel.Devices;

            DataTable log = new DataTable();
            log.Columns.Add("Time");
            log.Columns.Add("Data");
            LogViewControl logView = new LogViewControl { Dock = DockStyle.Bottom, Height = 260 };
            logView.ItemColumns.Add(new ItemColumn("Time", new[] { "Time" }, text, null, 100));
            logView.ItemColumns.Add(new ItemColumn("Data", new[] { "Data" }, text, null, true));
            logView.DataSource = log.DefaultView;
            // The log holds "hh:mm:ss.fff: message" lines until they are fetched.
            System.Windows.Forms.Timer logTimer = new System.Windows.Forms.Timer { Interval = 500, Enabled = true };
            logTimer.Tick += delegate
            {
                foreach (string line in manager.LogManager.Get().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = line.Split(new[] { ": " }, 2, StringSplitOptions.None);
                    log.Rows.Add(parts.Length > 1 ? parts[0] : "", parts[parts.Length - 1]);
                }
            };

            Form form = new Form { Text = "Nodes: " + args[0], Width = 720, Height = 720 };
            form.Controls.Add(nodeView);
            form.Controls.Add(logView);
            // As 015's connect does: detect the stick, then set up the controller and fill the model.
            form.Shown += delegate
            {
                Task.Run(() =>
                {
                    IController device = manager.Actions.CommonActions.DetectDevice(args[0], true);
                    if (device == null)
                        manager.LogManager.LogMessage("No controller at " + args[0]);
                    else
                    {
                        manager.DocumentModel.SetUpController(device);
                        manager.Actions.CommonActions.SetUpController();
                    }
                });
            };
            form.FormClosed += delegate { manager.stop(); };
            Application.Run(form);
        }
    }
}
