using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using WeifenLuo.WinFormsUI.Docking;
using System.Xml;
using Pridevex.PCController.Properties;
using Pridevex.PCController.Models;
using Pridevex.PCController.Controllers;

namespace Pridevex.PCController.Layout
{
    /// <summary>
    /// LayOut manager class is responsable for handling the Dtock layout.
    /// </summary>
    public static class LayoutManager
    {
        /// <summary>
        /// Call this function when the form is loaded to handle the dock layout.
        /// </summary>
        /// <param name="Controller"></param>
        /// <param name="DeserializeDockContent"></param>
        internal static void OnLoad (ControllerManager Controller, DeserializeDockContent DeserializeDockContent)
        {
            // use user layout as default
            try
            {
                // Size and state are restored before the dock layout is loaded. If settings are
                // unavailable, the form keeps its designer size.
                Controller.MainForm.Height = Settings.Default.FormHeight;
                Controller.MainForm.Width = Settings.Default.FormWidth;
                Controller.MainForm.WindowState = Settings.Default.FormState;
            }
            catch (System.NullReferenceException e)
            {
                // if Settings is null - do nothing as there now isn't settings
            }
            // Declared outside the try so the finally block can close whichever reader was last
            // created.
            TextReader t = null;
            try
            {
                t = new StringReader(Settings.Default.UserLayout);
                // A user layout that is not valid XML, or that the dock panel rejects with
                // ArgumentException, falls back to the stored default layout. An error in the
                // default layout itself is not caught here.
                Controller.MainForm.DockPanelMain.LoadFromXml(t, DeserializeDockContent, true);
            }
            catch (XmlException e)
            {
                // if user layout gave an Exception use default layout
                t = new StringReader(Settings.Default.DefaultLayout);
                Controller.MainForm.DockPanelMain.LoadFromXml(t, DeserializeDockContent, true);
            }
            catch (ArgumentException e)
            {
                t = new StringReader(Settings.Default.DefaultLayout);
                Controller.MainForm.DockPanelMain.LoadFromXml(t, DeserializeDockContent, true);
            }
            finally
            {
                // After a fallback, t refers to the default layout reader, so only that reader is
                // closed here. StringReader holds no unmanaged resources.
                if (t != null)
                {
                    // close StringReader
                    t.Close();
                }
            }
        }

        /// <summary>
        /// Call this function when the form is close to handle the dock layout settings.
        /// </summary>
        /// <param name="Controller"></param>
        internal static void OnClose (ControllerManager Controller)
        {
            // stores current layout in user settings
            try
            {
                // The layout XML is written to memory first, so a failed write leaves the saved
                // user layout unchanged.
                System.Text.StringBuilder sbuild = new System.Text.StringBuilder();
                using (System.IO.TextWriter tw = new StringWriter(sbuild))
                {
                    Controller.MainForm.DockPanelMain.SaveAsXml(tw);
                    tw.Close();
                }

                Settings.Default.UserLayout = sbuild.ToString();
                // Save runs here, before the size and state below are assigned, so those values
                // are written only by a later Save call.
                Settings.Default.Save();
            }
            catch (IOException)
            {
            }

            // stores frame size and window state of the main form
            Settings.Default.FormHeight = Controller.MainForm.Height;
            Settings.Default.FormWidth = Controller.MainForm.Width;
            Settings.Default.FormState = Controller.MainForm.WindowState;
        }
    }
}
