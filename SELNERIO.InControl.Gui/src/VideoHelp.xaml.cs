/*
 * Shows a help video by pointing its web control at the URL given to the constructor once the
 * window loads. When the window closes, it drops its reference to that control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui
{
	public partial class VideoHelp : System.Windows.Window
	{
		private string vidUrl;

		public VideoHelp(string vidUrl)
		{
			this.InitializeComponent();
			this.vidUrl = vidUrl;
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.web.Navigate(this.vidUrl);
		}

		private void Window_Closed(object sender, System.EventArgs e)
		{
			this.web = null;
		}
	}
}
