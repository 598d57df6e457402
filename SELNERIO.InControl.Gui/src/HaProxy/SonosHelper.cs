using System;
using System.Xml.Linq;

namespace SELNERIO.InControl.Gui.HaProxy
{
    /// <summary>
    /// Reads the title of what a Sonos player plays from its DIDL-Lite metadata (the dc:title of
    /// the first item); without a readable title the uri itself is shown.
    /// </summary>
    public static class SonosHelper
    {
        private static readonly XNamespace dc = "http://purl.org/dc/elements/1.1/";

        public static string parseTitle(string uri, string metaData)
        {
            if (!String.IsNullOrEmpty(metaData))
            {
                try
                {
                    var title = XDocument.Parse(metaData).Descendants(dc + "title");
                    foreach (var t in title)
                    {
                        if (!String.IsNullOrEmpty(t.Value))
                            return t.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
            return uri;
        }
    }
}
