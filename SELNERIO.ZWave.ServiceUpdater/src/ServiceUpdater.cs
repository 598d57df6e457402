/*
 * Updates a Windows service from the folder holding this updater. If Settings reports the service
 * as found and it is running, it is stopped first. Then every file and subfolder here is copied
 * into the service directory. If the service was not found, it is installed by running its exe
 * with /install. Finally the service is started and the updater waits for it to run. Any exception
 * is caught and reported on the console instead of being thrown.
 */
using SELNERIO.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace SELNERIO.ZWave.ServiceUpdater
{
	public class ServiceUpdater
	{
		public static void updateService()
		{
			try
			{
				Console.WriteLine("Starting update process...");

				string serviceExe = "SELNERIO.ZWave.Service.exe";
				string serviceDirectory = Settings.applicationServiceDirectory;
				string servicePath = Path.Combine(serviceDirectory, serviceExe);
				// The new service exe is expected beside the running updater assembly.
				string updateDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string updatePath = Path.Combine(updateDirectory, serviceExe);

				if (Settings.serviceFound)
				{
					Console.WriteLine("The service is already installed...");
					ServiceController service = new ServiceController(Settings.serviceName);
					// The service is stopped before copying so that its files are not in use while
					// they are overwritten.
					if (service.Status == ServiceControllerStatus.Running)
					{
						Console.Write("Shutting down the service...");
						service.Stop();
						// If the service has not stopped within one minute, this throws, the catch
						// below runs and no files are copied.
						service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
						Console.WriteLine("Done.");
					}

				}

				if (!Directory.Exists(serviceDirectory)) Directory.CreateDirectory(serviceDirectory);
				Console.WriteLine(string.Format("Copying {0} to {1}.", updatePath, servicePath));
				copyFiles(updateDirectory, serviceDirectory);

				if (!Settings.serviceFound)
				{
					Console.Write("Installing Service...");
					using (Process process = new Process())
					{
						process.StartInfo.FileName = Path.Combine(serviceDirectory, serviceExe);
						// The runas verb asks Windows for elevation to install the service.
						process.StartInfo.Verb = "runas";
						process.StartInfo.Arguments = "/install";
						process.StartInfo.CreateNoWindow = true;
						process.Start();
						process.WaitForExit();
					}
					Console.WriteLine("Done.");
				}

				Console.Write("Starting Service...", updatePath, servicePath);
				ServiceController startService = new ServiceController(Settings.serviceName);
				startService.Start();
				// This call has no timeout, so it blocks until the service reports Running.
				startService.WaitForStatus(ServiceControllerStatus.Running);
				Console.WriteLine("Done");

				// Only the service exe is removed from the update folder; the other copied files
				// stay there.
				File.Delete(updatePath);
				Console.WriteLine("Finished with update.");
				Console.WriteLine("Press any key to exit.");
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error during update: " + ex.Message);
				Console.WriteLine("Press any key to abort update.");
			}
			catch
			{
				Console.WriteLine("Unknown Error during update");
				Console.WriteLine("Press any key to abort update.");
			}

		}

		/// <summary>
		/// Copies subfolders depth-first by recursion, then the files at this level, overwriting
		/// any file that already exists in the target.
		/// </summary>
		private static void copyFiles(string localPath, string targetPath)
		{
			DirectoryInfo localPathInfo = new DirectoryInfo(localPath);
			foreach (var directory in localPathInfo.GetDirectories())
			{
				string targetDirectoryPath = Path.Combine(targetPath, directory.Name);
				copyFiles(directory.FullName, targetDirectoryPath);
			}

			if (!Directory.Exists(targetPath)) Directory.CreateDirectory(targetPath);

			foreach (var file in localPathInfo.GetFiles("*.*"))
			{
				string targetFilePath = Path.Combine(targetPath, file.Name);
				File.Copy(file.FullName, targetFilePath, true);
			}
		}
	}
}
