/*
 * Shows a device list beneath a single Scan button. The list holds name, type, version and URL
 * columns, and its four-side anchor keeps it filling the space below the button as the control
 * resizes. The button and the list are exposed read-only so outside code can start scanning and
 * fill in the results; the control handles no events itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Views
{
    public class UPnpDeviceScanerViewControl : UserControl
    {

        /// <summary>
		/// Required designer variable.
		/// </summary>

        private System.ComponentModel.IContainer components;
        private Button buttonDeviceScannerReScan;
        private Pridevex.Framework.UI.Controls.ListDataView listViewUPnPDevices;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderVersion;
        private ColumnHeader columnHeaderUrl;

        public UPnpDeviceScanerViewControl()
        {
            // Builds the button and list, so the properties return null before this call.
            InitializeComponent();
        }

        #region Propterties
		public Pridevex.Framework.UI.Controls.ListDataView ListViewUPnPDevices
        {
            // DataSource starts null and the list stays empty until outside code assigns one.
            get { return listViewUPnPDevices; }
        }

        public Button ButtonDeviceScannerReScan
        {
            get { return buttonDeviceScannerReScan; }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs whether or not components exists and releases the button and list
            // added to Controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonDeviceScannerReScan = new System.Windows.Forms.Button();
            this.listViewUPnPDevices = new Pridevex.Framework.UI.Controls.ListDataView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderUrl = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // buttonDeviceScannerReScan
            // 
            this.buttonDeviceScannerReScan.Location = new System.Drawing.Point(3, 3);
            this.buttonDeviceScannerReScan.Name = "buttonDeviceScannerReScan";
            this.buttonDeviceScannerReScan.Size = new System.Drawing.Size(100, 27);
            this.buttonDeviceScannerReScan.TabIndex = 6;
            this.buttonDeviceScannerReScan.Text = "Scan";
            // 
            // listViewUPnPDevices
            // 
            this.listViewUPnPDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewUPnPDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderType,
            this.columnHeaderVersion,
            this.columnHeaderUrl});
            this.listViewUPnPDevices.DataSource = null;
            this.listViewUPnPDevices.FullRowSelect = true;
            this.listViewUPnPDevices.GridLines = true;
            this.listViewUPnPDevices.HideSelection = false;
            this.listViewUPnPDevices.Location = new System.Drawing.Point(3, 36);
            this.listViewUPnPDevices.Name = "listViewUPnPDevices";
            this.listViewUPnPDevices.Size = new System.Drawing.Size(656, 460);
            this.listViewUPnPDevices.TabIndex = 7;
            this.listViewUPnPDevices.UseCompatibleStateImageBehavior = false;
            this.listViewUPnPDevices.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 100;
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 100;
            // 
            // columnHeaderVersion
            // 
            this.columnHeaderVersion.Text = "Version";
            // 
            // columnHeaderUrl
            // 
            this.columnHeaderUrl.Text = "URL";
            this.columnHeaderUrl.Width = 100;
            // 
            // UpnpDeviceScanerViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listViewUPnPDevices);
            this.Controls.Add(this.buttonDeviceScannerReScan);
            this.Name = "UpnpDeviceScanerViewControl";
            this.Size = new System.Drawing.Size(662, 499);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
