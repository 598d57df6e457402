/*
 * Plugs security into the host application. At Initialize it restores a per-port byte buffer that
 * backs the secure command class store and a per-port network key, then starts the process-wide
 * SecurityManager with that key and saves the key back. The store reads and writes the buffer
 * through two event handlers. Close persists the buffer and the manager's current key per port,
 * and CustomReset zeroes both. InjectUIControl adds two menu items that each open one tool form,
 * and the view-action classes in this namespace reach the store and manager by casting their entry
 * point to this class.
 */
using System;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.SecurityCustomHAL.Tasks;
using System.Windows.Forms;
using Pridevex.Framework;
using WeifenLuo.WinFormsUI.Docking;
using Pridevex.ZWave.SecurityCustomHAL.UI;
using Pridevex.ZWave.SecurityCustomHAL.Properties;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Application;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class EntryPointHAL : BaseEntryPointHAL
    {
        #region Members

        private ToolStripMenuItem securityTestSchemaToolStripMenuItem;
        private ToolStripMenuItem encryptDecryptToolStripMenuItem;
        private SecurityTestSchemaForm securityTestSchemaform;
        private EncryptDecryptForm encryptDecryptForm;
        /// <summary>
        /// Stays null until Initialize runs. The view-action classes dereference it, so they must
        /// not send before initialisation.
        /// </summary>
        public CommandClassesStore CustomCommandClassesStore;

        #endregion

        #region Implement API

        /// <summary>
        /// The null checks make repeated calls add each menu item only once. Insert at positions 9
        /// and 10 requires the menu to already hold at least 9 and 10 items respectively, or the
        /// framework throws.
        /// </summary>
        public override void InjectUIControl(ToolStripMenuItem menuBar, DockPanel parentPanel)
        {
            if(this.securityTestSchemaToolStripMenuItem == null)
            {
                this.securityTestSchemaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                // 
                // securityTestSchemaToolStripMenuItem
                // 
                this.securityTestSchemaToolStripMenuItem.Name = "securityTestSchemaToolStripMenuItem";
                this.securityTestSchemaToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
                this.securityTestSchemaToolStripMenuItem.Text = "Security Test Schema";
                this.securityTestSchemaToolStripMenuItem.Click += delegate
                {
                    // The item's Checked flag marks an open form. Clicks are ignored while it is
                    // set, and form_FormClosed clears it.
                    if (!securityTestSchemaToolStripMenuItem.Checked)
                    {
                        securityTestSchemaToolStripMenuItem.Checked = true;
                        securityTestSchemaform = new SecurityTestSchemaForm();
                        var securityTestSchemaFormActions = new SecurityTestSchemaFormActions(this.SecurityManager);
                        var securityTestSchemaFormDispatcher = new SecurityTestSchemaFormDispatcher();
                        securityTestSchemaFormDispatcher.Bind(securityTestSchemaform, securityTestSchemaFormActions);
                        securityTestSchemaform.FormClosed += new FormClosedEventHandler(form_FormClosed);
                        securityTestSchemaform.Show(parentPanel);
                    }
                };
                menuBar.DropDownItems.Insert(9, this.securityTestSchemaToolStripMenuItem);
            }
            if(this.encryptDecryptToolStripMenuItem == null)
            {
                this.encryptDecryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                // 
                // encryptDecryptToolStripMenuItem
                // 
                this.encryptDecryptToolStripMenuItem.Name = "encryptDecryptToolStripMenuItem";
                this.encryptDecryptToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
                this.encryptDecryptToolStripMenuItem.Text = "Security Encrypt/Decrypt/Send";
                this.encryptDecryptToolStripMenuItem.Click += delegate
                {
                    if (!encryptDecryptToolStripMenuItem.Checked)
                    {
                        encryptDecryptToolStripMenuItem.Checked = true;
                        encryptDecryptForm = new EncryptDecryptForm();
                        var encryptDecryptFormActions = new EncryptDecryptFormActions(this, mLogManager, this.SecurityManager);
                        var encryptDecryptFormDispatcher = new EncryptDecryptFormDispatcher();
                        encryptDecryptFormDispatcher.Bind(encryptDecryptForm, encryptDecryptFormActions);
                        encryptDecryptForm.FormClosed += new FormClosedEventHandler(form_FormClosed);
                        encryptDecryptForm.Show(parentPanel);
                    }
                };
                menuBar.DropDownItems.Insert(10, this.encryptDecryptToolStripMenuItem);
            }
        }

        /// <summary>
        /// Handles FormClosed for both forms, clearing both items' Checked flags and the
        /// SecurityTestEnabled setting. Any exception is only logged to debug diagnostics.
        /// </summary>
        private void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                securityTestSchemaToolStripMenuItem.Checked = false;
                encryptDecryptToolStripMenuItem.Checked = false;
                Settings.Default.SecurityTestEnabled = false;
            }
            catch(Exception exc)
            {
                Tools._writeDebugDiagnosticExceptionMessage(exc.Message);
            }
        }

        /// <summary>
        /// Every control name is reported as visible.
        /// </summary>
        public override bool IsControlVisible(string name)
        {
            return true;
        }

        public override void Initialize(IController connectedDevice, string portName, LogManager logManager,
                                       ExceptionManager exceptionManager, XmlDataManager xmlDataManager, string networkKey)
        {
            base.Initialize(connectedDevice, portName, logManager, exceptionManager, xmlDataManager, networkKey);
            // Key precedence, lowest first: stored per-port key (all zeros when none is stored),
            // then the permanent key if it is exactly 16 bytes, then the networkKey argument.
            var nk = new byte[16];
            // Initialize storage
            if (!StoragePerPort.GetData(Settings.Default.StorageCustomHAL, mPortName, ref ExternalSecuredCommandClassesStorage))
            {
                // 2000 bytes is the same size CustomReset stores. The put and get handlers index
                // into this buffer.
                ExternalSecuredCommandClassesStorage = new byte[2000];
            }
            if (!StoragePerPort.GetData(Settings.Default.NetworkKey, mPortName, ref nk))
            {
                nk = new byte[16];
            }
            // permanent NK
            if (Settings.Default.UsePermanentNK && Settings.Default.PermanentNKValue != null && Settings.Default.PermanentNKValue.Length == 16)
            {
                nk = Settings.Default.PermanentNKValue;
            }
            // When networkKey is not null, its hex text replaces whatever was chosen above. Its
            // length is not checked here.
            if (networkKey != null)
            {
                nk = Tools.FromHexString(networkKey.Replace(" ", ""));
            }
            //Initialize the Stores.
            CustomCommandClassesStore =
                new CommandClassesStore(connectedDevice, true, 100, 32);
            // The handlers are attached before Load so that loading can read from the buffer
            // restored above.
            CustomCommandClassesStore.GetExternalStorageBuffer += CustomCommandClassesStore_GetExternalStorageBuffer;
            CustomCommandClassesStore.PutExternalStorageBuffer += CustomCommandClassesStore_PutExternalStorageBuffer;
            CustomCommandClassesStore.Load();
            // A disabled manager is logged but still initialised.
            if (SecurityManager.IsDisabled)
            {
                mLogManager.LogMessage("SecurityManager: Disabled");
            }
            // nk is passed by reference and is saved after this call, so any value Init writes
            // back is the key that persists for the port.
            SecurityManager.Init(connectedDevice, ref nk, logManager, xmlDataManager);

            //Initialize basic get task
            BasicGetToggleTestTask = new BasicGetToggleTestSecureTask(connectedDevice, mLogManager, mXmlDataManager, SecurityManager);

            // save NK with new value
            Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, mPortName, nk);
            Settings.Default.Save();

        }

        /// <summary>
        /// Advertises the controller as a static PC controller listing four command classes,
        /// including security. Nothing is set when the specific device type is not found.
        /// </summary>
        protected override void SetNodeInformationInternal(IController controller)
        {
            GenericDevice genericDevice = mXmlDataManager.FindGenericDevice("GENERIC_TYPE_STATIC_CONTROLLER");

            SpecificDevice specificDevice = mXmlDataManager.FindSpecificDevice(genericDevice, "SPECIFIC_TYPE_PC_CONTROLLER");
            if (specificDevice != null)
            {
                controller.SetNodeInformation(
                    true,
                    genericDevice.KeyId,
                    specificDevice.KeyId,
                    new byte[]
					{
						mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_CONTROLLER_REPLICATION"),
						mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_BASIC"),
						mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_VERSION"), 
                        mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY"), 
					});
            }
        }

        byte[] ExternalSecuredCommandClassesStorage = new byte[2000];
        /// <summary>
        /// Copies length bytes from buffer into the backing storage starting at offset. For
        /// example, offset 100 and length 4 fill bytes 100..103. Writes past 2000 bytes throw.
        /// </summary>
        void CustomCommandClassesStore_PutExternalStorageBuffer(uint offset, byte[] buffer, uint length)
        {
            for (uint i = offset; i < offset + length; i++)
            {
                ExternalSecuredCommandClassesStorage[i] = buffer[i - offset];
            }
        }

        /// <summary>
        /// Returns a new array holding a copy of length bytes from offset. length is a byte, so at
        /// most 255 bytes are read per call.
        /// </summary>
        byte[] CustomCommandClassesStore_GetExternalStorageBuffer(uint offset, byte length)
        {
            byte[] buffer = new byte[length];
            for (uint i = offset; i < offset + length; i++)
            {
                buffer[i - offset] = ExternalSecuredCommandClassesStorage[i];
            }
            return buffer;
        }

        /// <summary>
        /// Persists only when a controller and port name exist, since the storage is keyed by port.
        /// The forms are closed through BeginInvoke so that Close runs on the thread that owns each
        /// form.
        /// </summary>
        public override void Close()
        {
            if ((Controller != null) && (mPortName != null))
            {
                Settings.Default.StorageCustomHAL = StoragePerPort.StoreData(Settings.Default.StorageCustomHAL, mPortName, this.ExternalSecuredCommandClassesStorage);
                if (SecurityManager != null)
                    Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, mPortName, SecurityManager.NetworkKey);
                Settings.Default.Save();
            }

            if (securityTestSchemaform != null && !securityTestSchemaform.IsDisposed)
            {
                securityTestSchemaform.BeginInvoke(new EventHandler((p, e) => { securityTestSchemaform.Close(); }));
            }
            if (encryptDecryptForm != null && !encryptDecryptForm.IsDisposed)
            {
                encryptDecryptForm.BeginInvoke(new EventHandler((p, e) => { encryptDecryptForm.Close(); }));
            }
        }

        /// <summary>
        /// Zeroes the stored buffer and key for this port and clears the manager's key in memory.
        /// The in-memory buffer field is not touched here.
        /// </summary>
        public override void CustomReset()
        {
            base.CustomReset();
            Settings.Default.StorageCustomHAL = StoragePerPort.StoreData(Settings.Default.StorageCustomHAL, mPortName, new byte[2000]);
            Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, mPortName, new byte[16]);
            if (SecurityManager != null)
                SecurityManager.NetworkKey = new byte[16];
            Settings.Default.Save();
        }

        #endregion

        #region Members

        /// <summary>
        /// Static, so every EntryPointHAL instance in the process shares one manager and one
        /// network key.
        /// </summary>
        private static SecurityManager mSecurityManager = new SecurityManager();
        public SecurityManager SecurityManager
        {
            get
            {
                return mSecurityManager;
            }
        }

        #endregion

        #region Constructors

        public EntryPointHAL()
		{
		}

        #endregion
    }
}
