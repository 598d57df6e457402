/*
 * Opens a URL with the system's default handler. If that throws, it shows the user the URL to
 * visit by hand.
 */
using System.Diagnostics;
using System.Windows;

namespace SELNERIO.InControl.Gui
{
	public class Util
	{
		public static void launchBrowser(string url)
		{
			try
			{
				System.Diagnostics.Process.Start(url);
			}
			catch
			{
				System.Windows.MessageBox.Show("There was a problem starting your web browser. Please visit " + url);
			}
		}
	}
}
