/*
 * Hosts a toolstrip of node commands above a horizontal split: a read-only, full-row-select grid
 * of nodes on top, with a tree info view and a thin gradient bar beneath it. The constructor
 * builds the designer layout and then an image list. MarkFailedNode and UnMarkFailedNode recolor
 * grid rows whose bound item is an IDeviceInfo with a matching Id. The controls are public fields
 * and no event handlers are attached here, so code outside this class must wire up the buttons and
 * supply the grid's data.
 */
#pragma warning disable 1591

namespace Pridevex.Framework.UI.Views
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;

    using Pridevex.ZWave;
    using Pridevex.ZWave.Devices;

    public class NodeGridViewControl : UserControl
    {
        /// <summary>
        /// Filled by the constructor with five resource images, with magenta treated as
        /// transparent; the Images setter can replace it.
        /// </summary>
        private ImageList mImages;

        private IContainer components;
        private SplitContainer splitContainer1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;

        public ToolStrip mainStrip;
        public Pridevex.Framework.UI.Controls.TreeInfoView treeInfoView1;
        public ToolStripButton btnNWInclusion;
        public ToolStripButton btnAdd;
        public ToolStripButton btnRemove;
        public ToolStripButton btnOn;
        public ToolStripButton btnOff;
        public ToolStripButton btnAllOn;
        public ToolStripButton btnAllOff;
        public ToolStripButton btnNOP;
        public Pridevex.Framework.UI.Controls.ToolStripNumericTextBox txtNOPId;
        public ToolStripButton btnIsFailed;
        public ToolStripButton btnReplaceFailed;
        public ToolStripButton btnRemoveFailed;
        public Pridevex.Framework.UI.Controls.ToolStripNumericTextBox txtWUIValue;
        public ToolStripButton btnWUISet;
        public DataGridView nodesGridView;
        private Pridevex.Framework.UI.Controls.GradientBar gradientBar1;
        public ToolStripButton btnAddVirtualNode;
        public ToolStripButton btnRemoveVirtualNode;
        public ToolStripButton btnTxInfo;
        public ToolStripButton btnTxReset;
        public ToolStripButton btnNodeInfo;
        public ToolStripButton btnReach;
        public ToolStripButton btnBasicToggle;
        public ToolStripDropDownButton btndSetSUC;
        public ToolStripMenuItem setAsSUCToolStripMenuItem;
        public ToolStripMenuItem setAsSISToolStripMenuItem;

        public NodeGridViewControl()
        {
            InitializeComponent();

            // Built after InitializeComponent, so it is not part of the designer-managed layout.
            mImages = new ImageList();
            mImages.TransparentColor = Color.Magenta;
            mImages.Images.AddRange(new Image[] { Properties.Resources.Listening, 
                                                    Properties.Resources.VSProject_xsl, 
                                                    Properties.Resources.VSObject_Properties,
                                                    Properties.Resources.VSObject_Assembly,
                                                    Properties.Resources.Webcontrol_Hiddenfield });
        }

        /// <summary>
        /// Gets or sets the images.
        /// </summary>
        /// <value>The images.</value>
        public ImageList Images
        {
            get { return mImages; }
            set { mImages = value; }
        }

        /// <summary>
        /// Checks every row without stopping at the first match, so all rows with the same Id turn
        /// red; rows with a null or non-IDeviceInfo bound item are skipped. The color stays in the
        /// row's own style until UnMarkFailedNode runs or the row is recreated.
        /// </summary>
        public void MarkFailedNode(byte nodeId)
        {
            foreach (DataGridViewRow row in this.nodesGridView.Rows)
            {
                if (row.DataBoundItem is IDeviceInfo)
                {
                    IDeviceInfo device = (IDeviceInfo)row.DataBoundItem;
                    if (device.Id == nodeId)
                    {
                        row.DefaultCellStyle.ForeColor = Color.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the text to black rather than to the grid default of ControlText, so an unmarked
        /// row may differ slightly from rows that were never marked.
        /// </summary>
        public void UnMarkFailedNode(byte nodeId)
        {
            foreach (DataGridViewRow row in this.nodesGridView.Rows)
            {
                if (row.DataBoundItem is IDeviceInfo)
                {
                    IDeviceInfo device = (IDeviceInfo)row.DataBoundItem;
                    if (device.Id == nodeId)
                    {
                        row.DefaultCellStyle.ForeColor = Color.Black;
                    }
                }
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes components only when called from Dispose() and only if it was created.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Layout is suspended on the strip, the split container and the control until every child
        /// is set up, then resumed in reverse order. Toolstrip order follows the AddRange list. The
        /// SUC drop-down, Reach, both virtual-node buttons and both Tx buttons start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.mainStrip = new System.Windows.Forms.ToolStrip();
            this.btnNWInclusion = new System.Windows.Forms.ToolStripButton();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnRemove = new System.Windows.Forms.ToolStripButton();
            this.btnNodeInfo = new System.Windows.Forms.ToolStripButton();
            this.btndSetSUC = new System.Windows.Forms.ToolStripDropDownButton();
            this.setAsSUCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setAsSISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnReach = new System.Windows.Forms.ToolStripButton();
            this.btnAddVirtualNode = new System.Windows.Forms.ToolStripButton();
            this.btnRemoveVirtualNode = new System.Windows.Forms.ToolStripButton();
            this.btnTxInfo = new System.Windows.Forms.ToolStripButton();
            this.btnTxReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOn = new System.Windows.Forms.ToolStripButton();
            this.btnOff = new System.Windows.Forms.ToolStripButton();
            this.btnBasicToggle = new System.Windows.Forms.ToolStripButton();
            this.btnAllOn = new System.Windows.Forms.ToolStripButton();
            this.btnAllOff = new System.Windows.Forms.ToolStripButton();
            this.btnNOP = new System.Windows.Forms.ToolStripButton();
            this.txtNOPId = new Pridevex.Framework.UI.Controls.ToolStripNumericTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnIsFailed = new System.Windows.Forms.ToolStripButton();
            this.btnReplaceFailed = new System.Windows.Forms.ToolStripButton();
            this.btnRemoveFailed = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.txtWUIValue = new Pridevex.Framework.UI.Controls.ToolStripNumericTextBox();
            this.btnWUISet = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.nodesGridView = new System.Windows.Forms.DataGridView();
            this.treeInfoView1 = new Pridevex.Framework.UI.Controls.TreeInfoView();
            this.gradientBar1 = new Pridevex.Framework.UI.Controls.GradientBar();
            this.mainStrip.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nodesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mainStrip
            // 
            this.mainStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNWInclusion,
            this.btnAdd,
            this.btnRemove,
            this.btnNodeInfo,
            this.btndSetSUC,
            this.btnReach,
            this.btnAddVirtualNode,
            this.btnRemoveVirtualNode,
            this.btnTxInfo,
            this.btnTxReset,
            this.toolStripSeparator1,
            this.btnOn,
            this.btnOff,
            this.btnBasicToggle,
            this.btnAllOn,
            this.btnAllOff,
            this.btnNOP,
            this.txtNOPId,
            this.toolStripSeparator2,
            this.btnIsFailed,
            this.btnReplaceFailed,
            this.btnRemoveFailed,
            this.toolStripSeparator3,
            this.txtWUIValue,
            this.btnWUISet});
            this.mainStrip.Location = new System.Drawing.Point(0, 0);
            this.mainStrip.Name = "mainStrip";
            this.mainStrip.Size = new System.Drawing.Size(421, 25);
            this.mainStrip.TabIndex = 0;
            this.mainStrip.Text = "toolStrip1";
            // 
            // btnNWInclusion
            // 
            this.btnNWInclusion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNWInclusion.Image = global::Pridevex.Framework.UI.Properties.Resources.ActionRequired_03;
            this.btnNWInclusion.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNWInclusion.Name = "btnNWInclusion";
            this.btnNWInclusion.Size = new System.Drawing.Size(23, 22);
            this.btnNWInclusion.Text = "NW Inclusion";
            // 
            // btnAdd
            // 
            this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAdd.Image = global::Pridevex.Framework.UI.Properties.Resources.AddTable;
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(23, 22);
            this.btnAdd.Text = "Add";
            // 
            // btnRemove
            // 
            this.btnRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRemove.Image = global::Pridevex.Framework.UI.Properties.Resources.RemoveFromTable;
            this.btnRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(23, 22);
            this.btnRemove.Text = "Remove";
            // 
            // btnNodeInfo
            // 
            this.btnNodeInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNodeInfo.Image = global::Pridevex.Framework.UI.Properties.Resources.appwindow_info_annotation_16;
            this.btnNodeInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNodeInfo.Name = "btnNodeInfo";
            this.btnNodeInfo.Size = new System.Drawing.Size(23, 22);
            this.btnNodeInfo.Text = "Node Info";
            // 
            // btndSetSUC
            // 
            this.btndSetSUC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btndSetSUC.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setAsSUCToolStripMenuItem,
            this.setAsSISToolStripMenuItem});
            this.btndSetSUC.Image = global::Pridevex.Framework.UI.Properties.Resources.Control_DataConnector;
            this.btndSetSUC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btndSetSUC.Name = "btndSetSUC";
            this.btndSetSUC.Size = new System.Drawing.Size(29, 22);
            this.btndSetSUC.Text = "toolStripDropDownButton1";
            this.btndSetSUC.Visible = false;
            // 
            // setAsSUCToolStripMenuItem
            // 
            this.setAsSUCToolStripMenuItem.Image = global::Pridevex.Framework.UI.Properties.Resources.Webcontrol_FormView;
            this.setAsSUCToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.setAsSUCToolStripMenuItem.Name = "setAsSUCToolStripMenuItem";
            this.setAsSUCToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.setAsSUCToolStripMenuItem.Text = "Set as SUC";
            // 
            // setAsSISToolStripMenuItem
            // 
            this.setAsSISToolStripMenuItem.Image = global::Pridevex.Framework.UI.Properties.Resources.Webcontrol_Gridview;
            this.setAsSISToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.setAsSISToolStripMenuItem.Name = "setAsSISToolStripMenuItem";
            this.setAsSISToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.setAsSISToolStripMenuItem.Text = "Set as SIS";
            // 
            // btnReach
            // 
            this.btnReach.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReach.Image = global::Pridevex.Framework.UI.Properties.Resources.Hyperlink;
            this.btnReach.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReach.Name = "btnReach";
            this.btnReach.Size = new System.Drawing.Size(23, 22);
            this.btnReach.Text = "Reach Node";
            this.btnReach.Visible = false;
            // 
            // btnAddVirtualNode
            // 
            this.btnAddVirtualNode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddVirtualNode.Image = global::Pridevex.Framework.UI.Properties.Resources.VirtualAdd1;
            this.btnAddVirtualNode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddVirtualNode.Name = "btnAddVirtualNode";
            this.btnAddVirtualNode.Size = new System.Drawing.Size(23, 22);
            this.btnAddVirtualNode.Text = "Add Virtual Node";
            this.btnAddVirtualNode.Visible = false;
            // 
            // btnRemoveVirtualNode
            // 
            this.btnRemoveVirtualNode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRemoveVirtualNode.Image = global::Pridevex.Framework.UI.Properties.Resources.VirtualRemove;
            this.btnRemoveVirtualNode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRemoveVirtualNode.Name = "btnRemoveVirtualNode";
            this.btnRemoveVirtualNode.Size = new System.Drawing.Size(23, 22);
            this.btnRemoveVirtualNode.Text = "Remove Virtual Node";
            this.btnRemoveVirtualNode.Visible = false;
            // 
            // btnTxInfo
            // 
            this.btnTxInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTxInfo.Image = global::Pridevex.Framework.UI.Properties.Resources.VirtualInfo;
            this.btnTxInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTxInfo.Name = "btnTxInfo";
            this.btnTxInfo.Size = new System.Drawing.Size(23, 22);
            this.btnTxInfo.Text = "Tx Info";
            this.btnTxInfo.Visible = false;
            // 
            // btnTxReset
            // 
            this.btnTxReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnTxReset.Image = global::Pridevex.Framework.UI.Properties.Resources.VirtualInfoNew;
            this.btnTxReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTxReset.Name = "btnTxReset";
            this.btnTxReset.Size = new System.Drawing.Size(23, 22);
            this.btnTxReset.Text = "Tx Reset";
            this.btnTxReset.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOn
            // 
            this.btnOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOn.Image = global::Pridevex.Framework.UI.Properties.Resources.OnlineRed;
            this.btnOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOn.Name = "btnOn";
            this.btnOn.Size = new System.Drawing.Size(23, 22);
            this.btnOn.Text = "Basic Set On";
            // 
            // btnOff
            // 
            this.btnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOff.Image = global::Pridevex.Framework.UI.Properties.Resources.Disconnected;
            this.btnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOff.Name = "btnOff";
            this.btnOff.Size = new System.Drawing.Size(23, 22);
            this.btnOff.Text = "Basic Set Off";
            // 
            // btnBasicToggle
            // 
            this.btnBasicToggle.CheckOnClick = true;
            this.btnBasicToggle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBasicToggle.Image = global::Pridevex.Framework.UI.Properties.Resources.Control_BackgroundWorker;
            this.btnBasicToggle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBasicToggle.Name = "btnBasicToggle";
            this.btnBasicToggle.Size = new System.Drawing.Size(23, 22);
            this.btnBasicToggle.Text = "Toggle Basic Get";
            // 
            // btnAllOn
            // 
            this.btnAllOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAllOn.Image = global::Pridevex.Framework.UI.Properties.Resources.databases;
            this.btnAllOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAllOn.Name = "btnAllOn";
            this.btnAllOn.Size = new System.Drawing.Size(23, 22);
            this.btnAllOn.Text = "Switch All On";
            // 
            // btnAllOff
            // 
            this.btnAllOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAllOff.Image = global::Pridevex.Framework.UI.Properties.Resources.databases_read_only;
            this.btnAllOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAllOff.Name = "btnAllOff";
            this.btnAllOff.Size = new System.Drawing.Size(23, 22);
            this.btnAllOff.Text = "Switch All Off";
            // 
            // btnNOP
            // 
            this.btnNOP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNOP.Image = global::Pridevex.Framework.UI.Properties.Resources.Serious;
            this.btnNOP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNOP.Name = "btnNOP";
            this.btnNOP.Size = new System.Drawing.Size(23, 22);
            this.btnNOP.Text = "Send NOP";
            // 
            // txtNOPId
            // 
            this.txtNOPId.AllowNegative = true;
            this.txtNOPId.BackColor = System.Drawing.SystemColors.Info;
            this.txtNOPId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNOPId.Name = "txtNOPId";
            this.txtNOPId.NumericPrecision = 1;
            this.txtNOPId.NumericScaleOnFocus = 0;
            this.txtNOPId.NumericScaleOnLostFocus = 0;
            this.txtNOPId.NumericValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtNOPId.Size = new System.Drawing.Size(23, 23);
            this.txtNOPId.Text = "0";
            this.txtNOPId.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.txtNOPId.ZeroIsValid = false;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnIsFailed
            // 
            this.btnIsFailed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnIsFailed.Image = global::Pridevex.Framework.UI.Properties.Resources.IsFailed;
            this.btnIsFailed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnIsFailed.Name = "btnIsFailed";
            this.btnIsFailed.Size = new System.Drawing.Size(23, 20);
            this.btnIsFailed.Text = "Is Failed";
            // 
            // btnReplaceFailed
            // 
            this.btnReplaceFailed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReplaceFailed.Image = global::Pridevex.Framework.UI.Properties.Resources.ReplaceFailed;
            this.btnReplaceFailed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReplaceFailed.Name = "btnReplaceFailed";
            this.btnReplaceFailed.Size = new System.Drawing.Size(23, 20);
            this.btnReplaceFailed.Text = "Replace Failed";
            // 
            // btnRemoveFailed
            // 
            this.btnRemoveFailed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRemoveFailed.Image = global::Pridevex.Framework.UI.Properties.Resources.RemoveFailed;
            this.btnRemoveFailed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRemoveFailed.Name = "btnRemoveFailed";
            this.btnRemoveFailed.Size = new System.Drawing.Size(23, 20);
            this.btnRemoveFailed.Text = "Remove Failed";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // txtWUIValue
            // 
            this.txtWUIValue.AllowNegative = true;
            this.txtWUIValue.BackColor = System.Drawing.SystemColors.Info;
            this.txtWUIValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtWUIValue.Name = "txtWUIValue";
            this.txtWUIValue.NumericPrecision = 1;
            this.txtWUIValue.NumericScaleOnFocus = 0;
            this.txtWUIValue.NumericScaleOnLostFocus = 0;
            this.txtWUIValue.NumericValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtWUIValue.Size = new System.Drawing.Size(23, 23);
            this.txtWUIValue.Text = "0";
            this.txtWUIValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.txtWUIValue.ZeroIsValid = false;
            // 
            // btnWUISet
            // 
            this.btnWUISet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnWUISet.Image = global::Pridevex.Framework.UI.Properties.Resources.clock;
            this.btnWUISet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWUISet.Name = "btnWUISet";
            this.btnWUISet.Size = new System.Drawing.Size(23, 20);
            this.btnWUISet.Text = "Set Wake Up Interval";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.nodesGridView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.treeInfoView1);
            this.splitContainer1.Panel2.Controls.Add(this.gradientBar1);
            this.splitContainer1.Size = new System.Drawing.Size(421, 341);
            this.splitContainer1.SplitterDistance = 166;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 1;
            // 
            // nodesGridView
            // 
            this.nodesGridView.AllowUserToAddRows = false;
            this.nodesGridView.AllowUserToDeleteRows = false;
            this.nodesGridView.AllowUserToOrderColumns = true;
            this.nodesGridView.AllowUserToResizeRows = false;
            this.nodesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.nodesGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this.nodesGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nodesGridView.GridColor = System.Drawing.SystemColors.Control;
            this.nodesGridView.Location = new System.Drawing.Point(0, 0);
            this.nodesGridView.Margin = new System.Windows.Forms.Padding(2);
            this.nodesGridView.Name = "nodesGridView";
            this.nodesGridView.ReadOnly = true;
            this.nodesGridView.RowHeadersVisible = false;
            this.nodesGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.nodesGridView.RowTemplate.Height = 24;
            this.nodesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.nodesGridView.Size = new System.Drawing.Size(421, 166);
            this.nodesGridView.TabIndex = 3;
            // 
            // treeInfoView1
            // 
            this.treeInfoView1.DataSource = null;
            this.treeInfoView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeInfoView1.Location = new System.Drawing.Point(0, 8);
            this.treeInfoView1.Margin = new System.Windows.Forms.Padding(2);
            this.treeInfoView1.Name = "treeInfoView1";
            this.treeInfoView1.Size = new System.Drawing.Size(421, 164);
            this.treeInfoView1.TabIndex = 0;
            // 
            // gradientBar1
            // 
            this.gradientBar1.BackColor = System.Drawing.Color.White;
            this.gradientBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.gradientBar1.GradientColor1 = System.Drawing.SystemColors.Control;
            this.gradientBar1.GradientColor2 = System.Drawing.SystemColors.ActiveCaption;
            this.gradientBar1.Location = new System.Drawing.Point(0, 0);
            this.gradientBar1.Margin = new System.Windows.Forms.Padding(2);
            this.gradientBar1.Name = "gradientBar1";
            this.gradientBar1.ScrollWAY = Pridevex.Framework.UI.Controls.GradientBar.SCROLLGRADIENTALIGN.MIDLEFT;
            this.gradientBar1.Size = new System.Drawing.Size(421, 8);
            this.gradientBar1.Speed = 5;
            this.gradientBar1.TabIndex = 1;
            this.gradientBar1.Text = "gradientBar1";
            // 
            // NodeGridViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.mainStrip);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "NodeGridViewControl";
            this.Size = new System.Drawing.Size(421, 366);
            this.mainStrip.ResumeLayout(false);
            this.mainStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nodesGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
