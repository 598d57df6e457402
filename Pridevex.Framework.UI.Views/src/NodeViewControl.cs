/*
 * Builds a node management panel with a row of text-only toolbar buttons across the top and a
 * horizontal split below. The split holds a four-column details list in the upper pane and, in the
 * lower pane, a tree view inside a "Node Info" group box. The control attaches no event handlers
 * of its own. Outside code reaches the toolstrip, each button, the list and the tree through
 * vc-prefixed properties, then wires clicks and fills the views. Everything is built by
 * InitializeComponent inside the constructor. Some button images come from a resource manager and
 * others from Properties.Resources, though every button is set to show text only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pridevex.Framework.UI.Controls;
using Pridevex.Framework.UI.Properties;

namespace Pridevex.Framework.UI.Views
{
	/// <summary>
	/// Derives from UserControl so the whole panel can be placed as one unit; its default size is
	/// 612 by 592, of which the toolstrip takes the top 25 pixels.
	/// </summary>
	public class NodeViewControl : UserControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Split horizontally, so Panel1 is the upper pane with nodesListView and Panel2 the lower
		/// with nodeInfoGroupBox; the splitter starts 271 pixels down, and the panes scroll once
		/// shorter than 50 and 100 pixels respectively.
		/// </summary>
		private SplitContainer splitContainer1;
		private GroupBox nodeInfoGroupBox;
		private ToolStripButton removeFailedNodeToolStripButton;
		private ToolStripButton requestNeighborUpdateToolStripButton;
		private ToolStripButton replaceFailedNodeToolStripButton;
		private ToolStripButton removeNodeToolStripButton;
		/// <summary>
		/// Separates the Add/Remove pair from the On, Off, All On and All Off group.
		/// </summary>
		private ToolStripSeparator toolStripSeparator1;
		/// <summary>
		/// Items appear in the order they are added in InitializeComponent; with
		/// HorizontalStackWithOverflow, buttons that do not fit the width move into the overflow
		/// menu.
		/// </summary>
		private ToolStrip mainToolStrip;
		private ToolStripButton addNodeToolStripButton;
		private ToolStripButton setOnToolStripButton;
		private ToolStripButton setOffToolStripButton;
		private ToolStripButton setAllOnToolStripButton;
		private ToolStripButton setAllOffToolStripButton;
		/// <summary>
		/// Separates the switching buttons from the failed-node, neighbor, virtual and tx buttons.
		/// </summary>
		private ToolStripSeparator toolStripSeparator2;
		/// <summary>
		/// Columns in order are node id, device type, listening flag and virtual flag; full-row
		/// select with HideSelection off keeps the chosen row highlighted while the user clicks
		/// toolbar buttons.
		/// </summary>
		private ListDataView nodesListView;
		private ColumnHeader colNodeId;
		private ColumnHeader colDeviceType;
		private ColumnHeader colDeviceStatus;
		/// <summary>
		/// Anchored on all four sides within the group box, so it grows and shrinks with the lower
		/// pane.
		/// </summary>
		private TreeInfoView nodeInfoTreeView;
		private ToolStripButton addVirtualToolStripButton;
		private ToolStripButton removeVirtualToolStripButton;
		private ToolStripButton txInfoToolStripButton;
		private ToolStripButton txResetToolStripButton;
		private ColumnHeader colDeviceVirtual;

		public NodeViewControl()
		{
			// Must run before any vc property is read, since every control field stays null until
			// it has been created here.
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Public view control access.
		/// </summary>
		public ToolStrip vcToolStripMain
		{
			get { return mainToolStrip; }
			// Only replaces the field; the button already added to mainToolStrip stays on the
			// strip, so a new value is not shown unless the caller adds it.
			set { mainToolStrip = value; }
		}
		/// <summary>
		/// Public view control access.
		/// </summary>
		public ToolStripButton vcAddNodeToolStripButton
		{
			get { return addNodeToolStripButton; }
			set { addNodeToolStripButton = value; }
		}

		/// <summary>
		/// Public view control access.
		/// </summary>
		public ToolStripButton vcRemoveNodeToolStripButton
		{
			get { return removeNodeToolStripButton; }
			set { removeNodeToolStripButton = value; }
		}

		/// <summary>
		/// Public view control access.
		/// </summary>		
		public System.Windows.Forms.ToolStripButton vcSetOnToolStripButton
		{
			get { return setOnToolStripButton; }
			set { setOnToolStripButton = value; }
		}

		/// <summary>
		/// Public view control access.
		/// </summary>
		public System.Windows.Forms.ToolStripButton vcSetOffToolStripButton
		{
			get { return setOffToolStripButton; }
			set { setOffToolStripButton = value; }
		}

		/// <summary>
		/// Public view control access.
		/// </summary>
		public System.Windows.Forms.ToolStripButton vcReplaceFailedNodeToolStripButton
		{
			get { return replaceFailedNodeToolStripButton; }
			set { replaceFailedNodeToolStripButton = value; }
		}

		/// <summary>
		/// Public view control access.
		/// </summary>
		public System.Windows.Forms.ToolStripButton vcRemoveFailedNodeToolStripButton
		{
			get { return removeFailedNodeToolStripButton; }
			set { removeFailedNodeToolStripButton = value; }
		}

		public Pridevex.Framework.UI.Controls.TreeInfoView vcNodeInfoTreeView
		{
			get { return nodeInfoTreeView; }
			set { nodeInfoTreeView = value; }
		}

		/// <summary>
		/// List for showing all nodes added to framework
		/// </summary>
		public Pridevex.Framework.UI.Controls.ListDataView vcNodesListView
		{
			get { return nodesListView; }
			set { nodesListView = value; }
		}

		public System.Windows.Forms.ToolStripButton vcSetAllOnToolStripButton
		{
			get { return setAllOnToolStripButton; }
			set { setAllOnToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcSetAllOffToolStripButton
		{
			get { return setAllOffToolStripButton; }
			set { setAllOffToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcAddVirtualToolStripButton
		{
			get { return addVirtualToolStripButton; }
			set { addVirtualToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcRemoveVirtualToolStripButton
		{
			get { return removeVirtualToolStripButton; }
			set { removeVirtualToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcRequestNeighborUpdateToolStripButton
		{
			get { return requestNeighborUpdateToolStripButton; }
			set { requestNeighborUpdateToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcTxResetToolStripButton
		{
			get { return txResetToolStripButton; }
			set { txResetToolStripButton = value; }
		}

		public System.Windows.Forms.ToolStripButton vcTxInfoToolStripButton
		{
			get { return txInfoToolStripButton; }
			set { txInfoToolStripButton = value; }
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The base call still runs when components is null, and base.Dispose releases the
			// child controls held in Controls.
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
			System.ComponentModel.ComponentResourceManager resources = new Pridevex.Framework.UI.Properties.Resources.NodeViewImages();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.nodesListView = new Pridevex.Framework.UI.Controls.ListDataView();
			this.colNodeId = new System.Windows.Forms.ColumnHeader();
			this.colDeviceType = new System.Windows.Forms.ColumnHeader();
			this.colDeviceStatus = new System.Windows.Forms.ColumnHeader();
			this.colDeviceVirtual = new System.Windows.Forms.ColumnHeader();
			this.nodeInfoGroupBox = new System.Windows.Forms.GroupBox();
			this.nodeInfoTreeView = new Pridevex.Framework.UI.Controls.TreeInfoView();
			this.removeFailedNodeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.requestNeighborUpdateToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.replaceFailedNodeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.removeNodeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.addNodeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.setOnToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.setOffToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.setAllOnToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.setAllOffToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.addVirtualToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.removeVirtualToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.txInfoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.txResetToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.nodeInfoGroupBox.SuspendLayout();
			this.mainToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 25);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
			this.splitContainer1.MinimumSize = new System.Drawing.Size(0, 200);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.AutoScroll = true;
			this.splitContainer1.Panel1.AutoScrollMinSize = new System.Drawing.Size(0, 50);
			this.splitContainer1.Panel1.Controls.Add(this.nodesListView);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.AutoScroll = true;
			this.splitContainer1.Panel2.AutoScrollMinSize = new System.Drawing.Size(0, 100);
			this.splitContainer1.Panel2.Controls.Add(this.nodeInfoGroupBox);
			this.splitContainer1.Size = new System.Drawing.Size(612, 567);
			this.splitContainer1.SplitterDistance = 271;
			this.splitContainer1.SplitterWidth = 5;
			this.splitContainer1.TabIndex = 3;
			// 
			// nodesListView
			// 
			this.nodesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.nodesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNodeId,
            this.colDeviceType,
            this.colDeviceStatus,
            this.colDeviceVirtual});
			this.nodesListView.DataSource = null;
			this.nodesListView.FullRowSelect = true;
			this.nodesListView.GridLines = true;
			this.nodesListView.HideSelection = false;
			this.nodesListView.Location = new System.Drawing.Point(3, 3);
			this.nodesListView.Name = "nodesListView";
			this.nodesListView.Size = new System.Drawing.Size(606, 265);
			this.nodesListView.TabIndex = 0;
			this.nodesListView.UseCompatibleStateImageBehavior = false;
			this.nodesListView.View = System.Windows.Forms.View.Details;
			// 
			// colNodeId
			// 
			this.colNodeId.Text = "Node Id";
			// 
			// colDeviceType
			// 
			this.colDeviceType.Text = "Device Type";
			this.colDeviceType.Width = 150;
			// 
			// colDeviceStatus
			// 
			this.colDeviceStatus.Text = "Is Listening";
			this.colDeviceStatus.Width = 81;
			// 
			// colDeviceVirtual
			// 
			this.colDeviceVirtual.Text = "Is Virtual";
			this.colDeviceVirtual.Width = 76;
			// 
			// nodeInfoGroupBox
			// 
			this.nodeInfoGroupBox.Controls.Add(this.nodeInfoTreeView);
			this.nodeInfoGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.nodeInfoGroupBox.Location = new System.Drawing.Point(0, 0);
			this.nodeInfoGroupBox.Margin = new System.Windows.Forms.Padding(4);
			this.nodeInfoGroupBox.Name = "nodeInfoGroupBox";
			this.nodeInfoGroupBox.Padding = new System.Windows.Forms.Padding(4);
			this.nodeInfoGroupBox.Size = new System.Drawing.Size(612, 291);
			this.nodeInfoGroupBox.TabIndex = 0;
			this.nodeInfoGroupBox.TabStop = false;
			this.nodeInfoGroupBox.Text = "Node Info";
			// 
			// nodeInfoTreeView
			// 
			this.nodeInfoTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.nodeInfoTreeView.DataSource = null;
			this.nodeInfoTreeView.Location = new System.Drawing.Point(3, 22);
			this.nodeInfoTreeView.Name = "nodeInfoTreeView";
			this.nodeInfoTreeView.Size = new System.Drawing.Size(606, 266);
			this.nodeInfoTreeView.TabIndex = 0;
			// 
			// removeFailedNodeToolStripButton
			// 
			this.removeFailedNodeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.removeFailedNodeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("removeFailedNodeToolStripButton.Image")));
			this.removeFailedNodeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeFailedNodeToolStripButton.Name = "removeFailedNodeToolStripButton";
			this.removeFailedNodeToolStripButton.Size = new System.Drawing.Size(107, 22);
			this.removeFailedNodeToolStripButton.Text = "Remove Failed";
			// 
			// requestNeighborUpdateToolStripButton
			// 
			this.requestNeighborUpdateToolStripButton.BackColor = System.Drawing.Color.Transparent;
			this.requestNeighborUpdateToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.requestNeighborUpdateToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("requestNeighborUpdateToolStripButton.Image")));
			this.requestNeighborUpdateToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.requestNeighborUpdateToolStripButton.Name = "requestNeighborUpdateToolStripButton";
			this.requestNeighborUpdateToolStripButton.Size = new System.Drawing.Size(175, 22);
			this.requestNeighborUpdateToolStripButton.Text = "Request neighbor update";
			// 
			// replaceFailedNodeToolStripButton
			// 
			this.replaceFailedNodeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.replaceFailedNodeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("replaceFailedNodeToolStripButton.Image")));
			this.replaceFailedNodeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.replaceFailedNodeToolStripButton.Name = "replaceFailedNodeToolStripButton";
			this.replaceFailedNodeToolStripButton.Size = new System.Drawing.Size(103, 22);
			this.replaceFailedNodeToolStripButton.Text = "Replace Failed";
			// 
			// removeNodeToolStripButton
			// 
			this.removeNodeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.removeNodeToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.PreviousPage;
			this.removeNodeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeNodeToolStripButton.Name = "removeNodeToolStripButton";
			this.removeNodeToolStripButton.Size = new System.Drawing.Size(66, 22);
			this.removeNodeToolStripButton.Text = "Remove";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.BackColor = System.Drawing.Color.Transparent;
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNodeToolStripButton,
            this.removeNodeToolStripButton,
            this.toolStripSeparator1,
            this.setOnToolStripButton,
            this.setOffToolStripButton,
            this.setAllOnToolStripButton,
            this.setAllOffToolStripButton,
            this.toolStripSeparator2,
            this.replaceFailedNodeToolStripButton,
            this.removeFailedNodeToolStripButton,
            this.requestNeighborUpdateToolStripButton,
            this.addVirtualToolStripButton,
            this.removeVirtualToolStripButton,
            this.txInfoToolStripButton,
            this.txResetToolStripButton});
			this.mainToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new System.Drawing.Size(612, 25);
			this.mainToolStrip.TabIndex = 2;
			this.mainToolStrip.Text = "toolStrip1";
			// 
			// addNodeToolStripButton
			// 
			this.addNodeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.addNodeToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.NextPage;
			this.addNodeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.addNodeToolStripButton.Name = "addNodeToolStripButton";
			this.addNodeToolStripButton.Size = new System.Drawing.Size(37, 22);
			this.addNodeToolStripButton.Text = "Add";
			this.addNodeToolStripButton.ToolTipText = "Add Node";
			// 
			// setOnToolStripButton
			// 
			this.setOnToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.setOnToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.Play;
			this.setOnToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.setOnToolStripButton.Name = "setOnToolStripButton";
			this.setOnToolStripButton.Size = new System.Drawing.Size(31, 22);
			this.setOnToolStripButton.Text = "On";
			// 
			// setOffToolStripButton
			// 
			this.setOffToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.setOffToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.Stop;
			this.setOffToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.setOffToolStripButton.Name = "setOffToolStripButton";
			this.setOffToolStripButton.Size = new System.Drawing.Size(33, 22);
			this.setOffToolStripButton.Text = "Off";
			// 
			// setAllOnToolStripButton
			// 
			this.setAllOnToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.setAllOnToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("setAllOnToolStripButton.Image")));
			this.setAllOnToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.setAllOnToolStripButton.Name = "setAllOnToolStripButton";
			this.setAllOnToolStripButton.Size = new System.Drawing.Size(49, 22);
			this.setAllOnToolStripButton.Text = "All On";
			// 
			// setAllOffToolStripButton
			// 
			this.setAllOffToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.setAllOffToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("setAllOffToolStripButton.Image")));
			this.setAllOffToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.setAllOffToolStripButton.Name = "setAllOffToolStripButton";
			this.setAllOffToolStripButton.Size = new System.Drawing.Size(51, 22);
			this.setAllOffToolStripButton.Text = "All Off";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// addVirtualToolStripButton
			// 
			this.addVirtualToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.addVirtualToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.DownloadDocument;
			this.addVirtualToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.addVirtualToolStripButton.Name = "addVirtualToolStripButton";
			this.addVirtualToolStripButton.Size = new System.Drawing.Size(81, 22);
			this.addVirtualToolStripButton.Text = "Add Virtual";
			// 
			// removeVirtualToolStripButton
			// 
			this.removeVirtualToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.removeVirtualToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.RightsRestricted;
			this.removeVirtualToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeVirtualToolStripButton.Name = "removeVirtualToolStripButton";
			this.removeVirtualToolStripButton.Size = new System.Drawing.Size(110, 22);
			this.removeVirtualToolStripButton.Text = "Remove Virtual";
			// 
			// txInfoToolStripButton
			// 
			this.txInfoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.txInfoToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.RoutingSlip;
			this.txInfoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.txInfoToolStripButton.Name = "txInfoToolStripButton";
			this.txInfoToolStripButton.Size = new System.Drawing.Size(57, 22);
			this.txInfoToolStripButton.Text = "tx Info";
			// 
			// txResetToolStripButton
			// 
			this.txResetToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.txResetToolStripButton.Image = Pridevex.Framework.UI.Properties.Resources.Cut;
			this.txResetToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.txResetToolStripButton.Name = "txResetToolStripButton";
			this.txResetToolStripButton.Size = new System.Drawing.Size(67, 22);
			this.txResetToolStripButton.Text = "tx Reset";
			// 
			// NodeViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.mainToolStrip);
			this.Name = "NodeViewControl";
			this.Size = new System.Drawing.Size(612, 592);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.nodeInfoGroupBox.ResumeLayout(false);
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
