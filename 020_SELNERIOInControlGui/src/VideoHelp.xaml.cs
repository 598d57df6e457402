using System;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui
{
	public class VideoHelp : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		private string vidUrl;

		internal System.Windows.Controls.WebBrowser web;

		private bool _contentLoaded;

		/// <summary>
		/// The URL is stored here and loaded later, on Loaded, once the web control exists.
		/// </summary>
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
			// Drops the browser reference when the window closes, so navigation cannot run on a
			// closed window.
			this.web = null;
		}

		[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/SELNERIO.InControl.Gui;component/videohelp.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
		}

		[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				((SELNERIO.InControl.Gui.VideoHelp)target).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
				((SELNERIO.InControl.Gui.VideoHelp)target).Closed += new System.EventHandler(this.Window_Closed);
			}
			else
			{
				if (connectionId == 2)
				{
					this.web = (System.Windows.Controls.WebBrowser)target;
				}
				else
				{
					// Any id other than the window (1) or the browser (2) marks loading as
					// finished.
					this._contentLoaded = true;
				}
			}
		}
	}
}
