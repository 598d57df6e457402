/*
 * Registers the service with Windows during install. It runs as LocalSystem and starts
 * automatically, under the name from Settings.serviceName that ZWaveService also sets as its
 * ServiceName. Before install and before uninstall, it appends the /service switch to the
 * registered executable path.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;
using System.ComponentModel;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Service
{
	[RunInstaller(true)]
	public class ZWaveServiceInstaller : System.Configuration.Install.Installer
	{
		private ServiceInstaller serviceInstaller;
		private System.ServiceProcess.ServiceProcessInstaller processInstaller;
		private System.ComponentModel.IContainer components;

		public ZWaveServiceInstaller()
		{
			string serviceName = SELNERIO.Common.Settings.serviceName;
			this.serviceInstaller = new ServiceInstaller();
			this.processInstaller = new ServiceProcessInstaller();
			this.processInstaller.Account = ServiceAccount.LocalSystem;
			serviceInstaller.StartType = ServiceStartMode.Automatic;
			serviceInstaller.ServiceName = serviceName;
			serviceInstaller.Description = "This application is responsible for communicating with the InControl ZWave network.";

			this.Installers.Add(serviceInstaller);
			this.Installers.Add(processInstaller);
			InitializeComponent();
		}

		protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
		{
			// The path is quoted and given /service; for example, C:\svc\a.exe becomes
			// "C:\svc\a.exe" /service, which Main runs in service mode. The Contains check keeps
			// the switch from being added twice.
			if (!Context.Parameters["assemblypath"].Contains("/service"))
			{
				Context.Parameters["assemblypath"] = string.Format("\"{0}\" /service", Context.Parameters["assemblypath"]);
			}
			base.OnBeforeInstall(savedState);
		}

		protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
		{
			// Uninstall applies the same rewrite, so its parameters match those used at install.
			if (!Context.Parameters["assemblypath"].Contains("/service"))
			{
				Context.Parameters["assemblypath"] = string.Format("\"{0}\" /service", Context.Parameters["assemblypath"]);
			}
			base.OnBeforeUninstall(savedState);
		}
		
		#region Designer Methods
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
