/*
 * Installer found through RunInstaller(true) alongside ZWaveServiceInstaller. Its install and
 * uninstall hooks only defer to the base Installer and add no steps of their own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace SELNERIO.ZWave.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
        }

        protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
        }

        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);
        }
    }
}
