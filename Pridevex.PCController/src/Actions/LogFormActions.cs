/*
 * Fills a log form with text messages and packet rows pulled from the controller's log managers on
 * each poll tick, trimming both so the form stays bounded. Packets go into a six-column table
 * whose columns BindData creates on form load. The latest 100 packet rows are also kept in a
 * queue, so the table can be reset to them once it passes 500 rows. Closing the form only hides
 * it, and state changes raised off the UI thread are posted back to the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.Logging;

namespace Pridevex.PCController.Actions
{
  public class LogFormActions : BaseAction
  {
    /// <summary>
    /// Holds the most recent packet rows, at most 100, in arrival order; it is emptied each time
    /// the table is reset from it.
    /// </summary>
    private Queue<object[]> ringBuffer = new Queue<object[]>(100);

    public LogFormActions(ControllerManager controller)
      : base(controller)
    {
    }

    public void OnFormLoad(object sender, EventArgs e)
    {
      BindData();
      OnDocumentModelStateChanged();
    }

    internal void PollTimerTick()
    {
      // Each tick writes the messages first and then drains the packet queue.
      WriteMessage(ControllerManager.LogManager.Get());
      WritePackets(ControllerManager.LogPacketManager.Get());
    }

    private void WriteMessage(string message)
    {
      if (ControllerManager.LogForm == null || ControllerManager.LogForm.IsDisposed)
        return;
      // A message of more than 2000 characters replaces the whole text instead of being appended.
      if (message.Length > 2000)
      {
        ControllerManager.LogForm.txtLog.Text = message;
      }
      else
      {
        // At 10000 characters or more, the oldest 7000 are dropped; for example, 10000 existing
        // characters leave the last 3000 followed by the new message.
        if (ControllerManager.LogForm.txtLog.Text.Length >= 10000)
          ControllerManager.LogForm.txtLog.Text = ControllerManager.LogForm.txtLog.Text.Substring(7000) + message;
        else
          ControllerManager.LogForm.txtLog.AppendText(message);
      }
    }

    public void OnFormClosing(object sender, FormClosingEventArgs e)
    {
      // Closing is cancelled and the form hidden, so the same instance can be shown again.
      ControllerManager.LogForm.Hide();
      e.Cancel = true;
    }

    public void OnDocumentModelStateChanged(object sender, EventArgs e)
    {
      OnDocumentModelStateChanged();
    }

    private void OnDocumentModelStateChanged()
    {
      // Off the UI thread the call posts itself to the form; on the UI thread it returns without
      // further work.
      if (ControllerManager.LogForm == null || ControllerManager.LogForm.IsDisposed || !ControllerManager.LogForm.InvokeRequired)
        return;
      ControllerManager.LogForm.BeginInvoke((Delegate) new LogFormActions.OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
    }

    private void BindData()
    {
      // The column order must match the six-value arrays built in WritePackets, since rows are
      // added by position.
      DataColumn column1 = new DataColumn("IsPut", typeof (bool));
      DataColumn column2 = new DataColumn("IsRequest", typeof (bool));
      DataColumn column3 = new DataColumn("Time", typeof (DateTime));
      DataColumn column4 = new DataColumn("ApplicationString", typeof (string));
      DataColumn column5 = new DataColumn("ParameterString", typeof (string));
      DataColumn column6 = new DataColumn("Payload", typeof (byte[]));
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column1);
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column2);
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column3);
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column4);
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column5);
      ControllerManager.LogForm.logViewControl.DataTable.Columns.Add(column6);
    }

    private void WritePackets(Queue<LogPacket> logPackets)
    {
      if (ControllerManager.LogForm == null || ControllerManager.LogForm.IsDisposed)
        return;
      // Past 500 rows the table is cleared and refilled with up to 100 buffered rows, which also
      // empties the buffer.
      if (ControllerManager.LogForm.logViewControl.DataTable.Rows.Count > 500)
      {
        ControllerManager.LogForm.logViewControl.DataTable.Rows.Clear();
        while (ringBuffer.Count > 0)
          ControllerManager.LogForm.logViewControl.DataTable.Rows.Add(ringBuffer.Dequeue());
      }
      while (logPackets.Count > 0)
      {
        LogPacket logPacket = logPackets.Dequeue();
        object[] objArray = new object[6]
        {
          (object) logPacket.IsPut,
          (object) logPacket.IsRequest,
          (object) logPacket.Time,
          (object) logPacket.ApplicationString,
          (object) logPacket.ParameterString,
          (object) logPacket.Payload
        };
        // The oldest buffered row is dropped first, so the buffer never holds more than 100 rows.
        if (ringBuffer.Count == 100)
          ringBuffer.Dequeue();
        ringBuffer.Enqueue(objArray);
        // Rows are added only when the table has at least the six columns from BindData; the
        // packet is buffered either way.
        if (ControllerManager.LogForm != null && !ControllerManager.LogForm.IsDisposed && (ControllerManager.LogForm.logViewControl.DataTable != null && ControllerManager.LogForm.logViewControl.DataTable.Columns.Count >= 6))
          ControllerManager.LogForm.logViewControl.DataTable.Rows.Add(objArray);
      }
    }

    private delegate void OnDocumentModelStateChangedDelegate();
  }
}
