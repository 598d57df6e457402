/*
 * Lays out a small panel with Scan and Toggle buttons side by side at the top and a four-column
 * details list beneath them. The list shows name, type, version and URL, and its four-side anchor
 * stretches it with the control. Outside code reaches the buttons and the list through read-only
 * properties and attaches its own handlers, because the control subscribes to no events itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Views
{
    public class UPnPBinaryLightDeviceViewControl : UserControl
    {
        /// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;
        private Button buttonScan;
        private Button buttonToggle;
        private Pridevex.Framework.UI.Controls.ListDataView listViewUPnPBinaryLight;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderVersion;
        private ColumnHeader columnHeaderUrl;

        public UPnPBinaryLightDeviceViewControl()
        {
            // Creates every control, so the properties return null if read before this call.
            InitializeComponent();

        }

        #region Prperties
        public Button ButtonToggle
        {
            // Getter only, so callers can configure or subscribe to the button placed at 109,3 but
            // cannot swap it out.
            get { return buttonToggle; }
        }

        public Button ButtonScan
        {
            get { return buttonScan; }
        }

		public Pridevex.Framework.UI.Controls.ListDataView ListViewUPnPBinaryLight
        {
			// The list starts with DataSource null and stays empty until outside code supplies
			// data.
			get { return listViewUPnPBinaryLight; }
        }
        #endregion
        

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.buttonScan = new System.Windows.Forms.Button();
            this.buttonToggle = new System.Windows.Forms.Button();
            this.listViewUPnPBinaryLight = new Pridevex.Framework.UI.Controls.ListDataView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderUrl = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // buttonScan
            // 
            this.buttonScan.Location = new System.Drawing.Point(3, 3);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(100, 27);
            this.buttonScan.TabIndex = 7;
            this.buttonScan.Text = "Scan";
            // 
            // buttonToggle
            // 
            this.buttonToggle.Location = new System.Drawing.Point(109, 3);
            this.buttonToggle.Name = "buttonToggle";
            this.buttonToggle.Size = new System.Drawing.Size(100, 27);
            this.buttonToggle.TabIndex = 8;
            this.buttonToggle.Text = "Toggle";
            // 
            // listViewUPnPBinaryLight
            // 
            this.listViewUPnPBinaryLight.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewUPnPBinaryLight.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderType,
            this.columnHeaderVersion,
            this.columnHeaderUrl});
            this.listViewUPnPBinaryLight.DataSource = null;
            this.listViewUPnPBinaryLight.FullRowSelect = true;
            this.listViewUPnPBinaryLight.GridLines = true;
            this.listViewUPnPBinaryLight.HideSelection = false;
            this.listViewUPnPBinaryLight.Location = new System.Drawing.Point(3, 36);
            this.listViewUPnPBinaryLight.Name = "listViewUPnPBinaryLight";
            this.listViewUPnPBinaryLight.Size = new System.Drawing.Size(306, 188);
            this.listViewUPnPBinaryLight.TabIndex = 6;
            this.listViewUPnPBinaryLight.UseCompatibleStateImageBehavior = false;
            this.listViewUPnPBinaryLight.View = System.Windows.Forms.View.Details;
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
            // UPnPBinaryLightDeviceViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonScan);
            this.Controls.Add(this.buttonToggle);
            this.Controls.Add(this.listViewUPnPBinaryLight);
            this.Name = "UPnPBinaryLightDeviceViewControl";
            this.Size = new System.Drawing.Size(312, 227);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
