// Properties.Resources of Pridevex.Framework.UI.Views: the strings and toolbar images that the views
// use, in plain code (the first commit has no .resx). The images are blank 16x16 icons.
using System.Collections.Generic;
using System.Drawing;

namespace Pridevex.Framework.UI.Properties
{
    internal class Resources
    {
        /// <summary>
        /// One bitmap per name is created on first request and kept for the life of the process.
        /// Every later request for that name returns the same instance, so callers must neither
        /// dispose nor draw on it.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

        /// <summary>
        /// Any name is accepted and an unknown name never fails; it just gets a new blank 16x16
        /// entry. Names are compared exactly, so "Clear" and "clear" are separate entries.
        /// </summary>
        private static Bitmap image(string name)
        {
            // The lookup and the insert happen under one lock. Two threads asking for the same new
            // name therefore get one shared bitmap, not two.
            lock (images)
            {
                Bitmap bitmap;
                if (!images.TryGetValue(name, out bitmap))
                {
                    bitmap = new Bitmap(16, 16);
                    images[name] = bitmap;
                }
                return bitmap;
            }
        }

        /// <summary>
        /// The images that NodeViewControl's designer code reads from its own .resx (not in the first
        /// commit either), by their resx names.
        /// </summary>
        internal class NodeViewImages : System.ComponentModel.ComponentResourceManager
        {
            /// <summary>
            /// Only the single-argument GetObject is replaced, and it ignores culture. A resx name
            /// returns the same bitmap as the static property of that name; other lookups keep the
            /// base behaviour.
            /// </summary>
            public override object GetObject(string name) { return image(name); }
        }

        /// <summary>
        /// The strings are fixed English text with no culture lookup, so every UI culture shows
        /// them unchanged.
        /// </summary>
        internal static string captionLogView { get { return "Log"; } }
        internal static string menuLogView { get { return "Log"; } }
        internal static string msgLogViewClear { get { return "Clear all log items?"; } }
        internal static string msgLogViewRemoveSelected { get { return "Remove the selected log items?"; } }
        internal static string msgLogViewTooManyItems { get { return "The log holds too many items. Clear it?"; } }

        /// <summary>
        /// Each property passes its own name to the cache. Keep the property name and the string
        /// equal, or a NodeViewImages lookup by that name gets a different bitmap.
        /// </summary>
        internal static Bitmap ActionRequired_03 { get { return image("ActionRequired_03"); } }
        internal static Bitmap AddTable { get { return image("AddTable"); } }
        internal static Bitmap BuilderDialog_delete { get { return image("BuilderDialog_delete"); } }
        internal static Bitmap Clear { get { return image("Clear"); } }
        internal static Bitmap Control_BackgroundWorker { get { return image("Control_BackgroundWorker"); } }
        internal static Bitmap Control_DataConnector { get { return image("Control_DataConnector"); } }
        internal static Bitmap Copy { get { return image("Copy"); } }
        internal static Bitmap Cut { get { return image("Cut"); } }
        internal static Bitmap Disconnected { get { return image("Disconnected"); } }
        internal static Bitmap DownloadDocument { get { return image("DownloadDocument"); } }
        internal static Bitmap Filter2 { get { return image("Filter2"); } }
        internal static Bitmap Help { get { return image("Help"); } }
        internal static Bitmap Hyperlink { get { return image("Hyperlink"); } }
        internal static Bitmap Information { get { return image("Information"); } }
        internal static Bitmap Input { get { return image("Input"); } }
        internal static Bitmap IsFailed { get { return image("IsFailed"); } }
        internal static Bitmap Listening { get { return image("Listening"); } }
        internal static Bitmap NextPage { get { return image("NextPage"); } }
        internal static Bitmap OnlineRed { get { return image("OnlineRed"); } }
        internal static Bitmap Output { get { return image("Output"); } }
        internal static Bitmap Play { get { return image("Play"); } }
        internal static Bitmap PreviousPage { get { return image("PreviousPage"); } }
        internal static Bitmap RemoveFailed { get { return image("RemoveFailed"); } }
        internal static Bitmap RemoveFromTable { get { return image("RemoveFromTable"); } }
        internal static Bitmap ReplaceFailed { get { return image("ReplaceFailed"); } }
        internal static Bitmap RightsRestricted { get { return image("RightsRestricted"); } }
        internal static Bitmap RoutingSlip { get { return image("RoutingSlip"); } }
        internal static Bitmap Serious { get { return image("Serious"); } }
        internal static Bitmap Sort { get { return image("Sort"); } }
        internal static Bitmap Stop { get { return image("Stop"); } }
        internal static Bitmap VSObject_Assembly { get { return image("VSObject_Assembly"); } }
        internal static Bitmap VSObject_Properties { get { return image("VSObject_Properties"); } }
        internal static Bitmap VSProject_xsl { get { return image("VSProject_xsl"); } }
        internal static Bitmap VirtualAdd1 { get { return image("VirtualAdd1"); } }
        internal static Bitmap VirtualInfo { get { return image("VirtualInfo"); } }
        internal static Bitmap VirtualInfoNew { get { return image("VirtualInfoNew"); } }
        internal static Bitmap VirtualRemove { get { return image("VirtualRemove"); } }
        internal static Bitmap Webcontrol_FormView { get { return image("Webcontrol_FormView"); } }
        internal static Bitmap Webcontrol_Gridview { get { return image("Webcontrol_Gridview"); } }
        internal static Bitmap Webcontrol_Hiddenfield { get { return image("Webcontrol_Hiddenfield"); } }
        internal static Bitmap appwindow_info_annotation_16 { get { return image("appwindow_info_annotation_16"); } }
        internal static Bitmap clock { get { return image("clock"); } }
        internal static Bitmap databases { get { return image("databases"); } }
        internal static Bitmap databases_read_only { get { return image("databases_read_only"); } }
        internal static Bitmap delete { get { return image("delete"); } }
    }
}
