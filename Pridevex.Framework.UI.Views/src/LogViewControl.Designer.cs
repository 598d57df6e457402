using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Pridevex.Framework.UI.Controls;
using Pridevex.Framework.UI.Properties;
using System.Collections.Generic;
using System.Resources;

namespace Pridevex.Framework.UI.Views
{
	public class LogViewControl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private ListDataView logView;
		private ToolStrip mainToolStrip;
    private ToolStripButton btnClear;
    private ToolStripButton btnCopy;
    private ColumnHeader direction;
    private ColumnHeader time;
    private ColumnHeader data;
    private ToolStripButton btnRemove;

		/// <summary>
		/// Constructor
		/// </summary>
		public LogViewControl()
		{
			InitializeComponent();
			logView.Items.Clear();

			this.DoubleBuffered = true;

      // Create image list	
      ImageList imgList = new ImageList();
      imgList.TransparentColor = System.Drawing.Color.Magenta;
      imgList.Images.AddRange(new System.Drawing.Image[] { Properties.Resources.Input, Properties.Resources.Output });

      logView.SmallImageList = imgList;
		}
    /// <summary>
    /// Resizing list view
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listView1_Resize(object sender, EventArgs e)
    {
      int knownWidth = 0;
      int relativeWidthItems = 0;
      foreach (ItemColumn itemColumn in ItemColumns)
      {
        if (itemColumn.AutoWidth)
          relativeWidthItems++;
        else
          knownWidth += itemColumn.Width;
      }
      // Calculate width
      if (relativeWidthItems > 0)
      {
        int width = (logView.ClientSize.Width - knownWidth) / relativeWidthItems;
        if (width < 75)
          width = 75;
        // Resize columns
        foreach (ColumnHeader header in logView.Columns)
        {
          if (header.Tag is ItemColumn)
          {
            ItemColumn itemColumn = (ItemColumn)header.Tag;
            if (itemColumn.AutoWidth)
              header.Width = width;
          }
        }
      }
    }
    /// <summary>
    /// Copy button has been clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCopy_Click(object sender, EventArgs e)
    {
      if (logView.SelectedItems.Count> 10000)
        if (MessageBox.Show(Properties.Resources.msgLogViewTooManyItems, Properties.Resources.captionLogView, MessageBoxButtons.OKCancel ) != DialogResult.OK)
          return;
      if (logView.Items != null && logView.Items.Count > 0 && logView.SelectedItems != null && logView.SelectedItems.Count > 0)
      {
        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
        foreach (ListViewItem item in logView.SelectedItems)
        {
          // Check if it is input or output
          if (item.ImageIndex == InputImageIndex)
            sBuilder.Append("IN");
          else
            sBuilder.Append("OUT");
          // Append items
          for (int i = 1; i < ItemColumns.Count; i++)
          {
            sBuilder.Append('\t');
            sBuilder.Append( ((item.SubItems.Count > i) && (item.SubItems[i] != null) ? item.SubItems[i].Text : "N/A"));
          }
          sBuilder.Append(Environment.NewLine);
        }
        Clipboard.SetText(sBuilder.ToString());
      }
    }
    /// <summary>
    /// Clear button has been clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnClear_Click(object sender, EventArgs e)
    {
      if (logView.Items.Count > 0)
      {
        if (MessageBox.Show(Properties.Resources.msgLogViewClear, Properties.Resources.captionLogView, MessageBoxButtons.OKCancel) != DialogResult.OK)
          return;
        // Clear
        logView.ClearItems();
      }
    }

		/// <summary>
		/// Occurs when remove button has been clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRemove_Click( object sender, EventArgs e )
		{
      if (logView.SelectedItems != null && logView.SelectedItems.Count > 0)
			{
        DialogResult result = MessageBox.Show(Properties.Resources.msgLogViewRemoveSelected, Properties.Resources.captionLogView, MessageBoxButtons.OKCancel);
        if (result != DialogResult.OK)
					return;
        // Delete selected
        foreach (ListViewItem item in logView.SelectedItems)
          logView.RemoveItem(item);
			}
    }
    /// <summary>
    /// Register menu in mainMenu application
    /// </summary>
    /// <param name="mainMenu"></param>
    public void RegisterMenu(MenuStrip mainMenu)
    {
      ToolStripMenuItem menuItem = null;
      foreach (ToolStripItem item in mainMenu.Items)
      {
        if (item is ToolStripMenuItem && item.Text == Properties.Resources.menuLogView)
        {
          menuItem = item as ToolStripMenuItem;
          break;
        }
      }
      if (menuItem == null)
      {
        menuItem = new ToolStripMenuItem();
        menuItem.Text = Properties.Resources.menuLogView;
        mainMenu.Items.Add(menuItem);
      }
      menuItem.DropDownItems.Clear();
      ToolStripItem copyItem = CreateAsToolStripButton(btnCopy);
      copyItem.Click += new EventHandler(btnCopy_Click);
      ToolStripItem removeItem = CreateAsToolStripButton(btnRemove);
      removeItem.Click += new EventHandler(btnRemove_Click);
      ToolStripItem clearItem = CreateAsToolStripButton(btnClear);
      clearItem.Click += new EventHandler(btnClear_Click);
      menuItem.DropDownItems.AddRange( new ToolStripItem[] {
			            copyItem, 
                  removeItem,
			            clearItem
				        }
		        );
    }
    /// <summary>
    /// Create tool strip button from specific ToolStrip
    /// </summary>
    /// <param name="btn"></param>
    /// <returns></returns>
    private ToolStripItem CreateAsToolStripButton( ToolStripButton btn)
    {
      ToolStripItem item = new ToolStripMenuItem();
      item.Text = btn.Text;
      item.ToolTipText = btn.ToolTipText;
      item.Image = btn.Image;
      return item;
    }
    #region properties
    /// <summary>
    /// Get/Set binding list
    /// </summary>
    public System.ComponentModel.IBindingList DataSource
    {
      get { return this.logView.DataSource; }
      set { this.logView.DataSource = value; }
    }
    /// <summary>
    /// Get referense to item columns
    /// </summary>
    public List<ItemColumn> ItemColumns
    {
      get { return logView.ItemColumns; }
    }
    /// <summary>
    /// Get index of input image
    /// </summary>
    public int InputImageIndex
    {
      get { return 0; }
    }
		/// <summary>
		/// Get index of output image
		/// </summary>
		public int OutputImageIndex
		{
			get { return 1; }
		}
		/// <summary>
		/// Get/Set value indicating if list view should scroll items
		/// </summary>
		public bool AutoScrollItems
		{
			get { return logView.AutoScrollItems; }
			set { logView.AutoScrollItems = value; }
		}

		/// <summary>
		/// Get/Set background color of the list
		/// </summary>
		public Color BkColor
		{
			get { return logView.BkColor; }
			set { logView.BkColor = value; }
		}

		/// <summary>
		/// Get/Set alternative background color used to show list items
		/// </summary>
		public Color AlternativeBkColor
		{
			get { return logView.AlternativeBkColor; }
			set { logView.AlternativeBkColor = value; }
		}

    #endregion properties
    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "wer",
            "12:12:12.223",
            "01 02 33 44 05 66"}, -1);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("adsf");
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.btnCopy = new System.Windows.Forms.ToolStripButton();
			this.btnClear = new System.Windows.Forms.ToolStripButton();
			this.btnRemove = new System.Windows.Forms.ToolStripButton();
			this.logView = new Pridevex.Framework.UI.Controls.ListDataView();
			this.direction = new System.Windows.Forms.ColumnHeader();
			this.time = new System.Windows.Forms.ColumnHeader();
			this.data = new System.Windows.Forms.ColumnHeader();
			this.mainToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCopy,
            this.btnClear,
            this.btnRemove});
			this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new System.Drawing.Size(651, 25);
			this.mainToolStrip.TabIndex = 1;
			this.mainToolStrip.Text = "toolStrip1";
			// 
			// btnCopy
			// 
			this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnCopy.Image = ((System.Drawing.Image)(Properties.Resources.Copy));
			this.btnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(23, 22);
			this.btnCopy.Text = "Copy";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnClear
			// 
			this.btnClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnClear.Image = ((System.Drawing.Image)(Properties.Resources.Clear));
			this.btnClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(23, 22);
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRemove.Image = ((System.Drawing.Image)(Properties.Resources.delete));
			this.btnRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(23, 22);
			this.btnRemove.Text = "Remove selected items";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// logView
			// 
			this.logView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.logView.AutoScrollItems = false;
			this.logView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.direction,
            this.time,
            this.data});
			this.logView.DataSource = null;
			this.logView.FullRowSelect = true;
			this.logView.HideSelection = false;
			this.logView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
			this.logView.Location = new System.Drawing.Point(0, 28);
			this.logView.Name = "logView";
			this.logView.Size = new System.Drawing.Size(651, 400);
			this.logView.TabIndex = 0;
			this.logView.UseCompatibleStateImageBehavior = false;
			this.logView.View = System.Windows.Forms.View.Details;
			this.logView.Resize += new System.EventHandler(this.listView1_Resize);
			// 
			// direction
			// 
			this.direction.Text = " ";
			this.direction.Width = 32;
			// 
			// time
			// 
			this.time.Text = "Time";
			this.time.Width = 102;
			// 
			// data
			// 
			this.data.Text = "Data";
			this.data.Width = 448;
			// 
			// LogViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.logView);
			this.Controls.Add(this.mainToolStrip);
			this.Name = "LogViewControl";
			this.Size = new System.Drawing.Size(651, 428);
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

    }
    #endregion
  }
}
