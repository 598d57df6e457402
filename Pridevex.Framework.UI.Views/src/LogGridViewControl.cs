/*
 * A WinForms user control that shows log records from a DataTable in a read-only grid through a
 * BindingSource, with toolbar buttons to copy, clear, remove, reset sorting and toggle a filter.
 * Assigning the DataTable property rebinds the binding source, so the buttons act on whichever
 * table was assigned last. RegisterMenu adds menu entries to a host MenuStrip that call the same
 * remove and clear handlers. The constructor fills the image list only after InitializeComponent
 * has created it, because the grid's image columns pick their icons from it by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Pridevex.Framework.UI.Properties;
using Pridevex.Framework.UI.Controls;

namespace Pridevex.Framework.UI.Views
{
	public class LogGridViewControl : UserControl
	{
		private DataTable mDataTable;
		private IContainer components;
		private ToolStrip mainToolStrip;
		private ToolStripButton btnClear;
		private ToolStripButton btnRemove;
		private DataGridView logGridView;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btnFilterToggle;
		private BindingSource LogBindingSource;
		private ImageList ImageList;
		private DataGridViewBitImageColumn isPutDataGridViewCheckBoxColumn;
		private DataGridViewBitImageColumn isRequestDataGridViewCheckBoxColumn;
		private DataGridViewTimeColumn timeDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn applicationStringDataGridViewTextBoxColumn;
		private DataGridViewPayloadColumn payloadDataGridViewImageColumn;
		private ToolStripButton btnResetSort;
		private ToolStripButton btnCopy;
		private DataGridViewBitImageColumn isPut;
		private DataGridViewBitImageColumn isRequest;
		private DataGridViewTimeColumn Time;
		private DataGridViewTextBoxColumn ApplicationString;
		private DataGridViewTextBoxColumn Parameters;
		private DataGridViewPayloadColumn Payload;

		public LogGridViewControl()
		{
			this.InitializeComponent();
			// Replaces the Transparent value set in InitializeComponent, so magenta pixels in the
			// resource bitmaps draw as transparent.
			this.ImageList.TransparentColor = Color.Magenta;
			// The order matters: the direction column uses indexes 0 and 1 and the type column
			// uses 2 and 3.
			this.ImageList.Images.AddRange(new Image[]
			{
				Resources.Input,
				Resources.Output,
				Resources.Help,
				Resources.Information
			});

			this.mDataTable = new DataTable();
			// The binding source starts with this instance, and the DataTable setter rebinds it
			// to any table assigned later.
			this.LogBindingSource.DataSource = this.DataTable;
		}

		/// <summary>
		/// Raised on each filter-toggle click, before the filter changes.
		/// </summary>
		public event EventHandler FilterClick;

		public DataTable DataTable
		{
			get { return this.mDataTable; }
			// Keeps the field and the binding source pointing at the same table.
			set
			{
				this.mDataTable = value;
				this.LogBindingSource.DataSource = value;
			}
		}

		/// <summary>
		/// Asks for confirmation only when the grid has rows. Any answer other than OK leaves the
		/// data unchanged. Clearing the bound DataTable empties the grid through data binding.
		/// </summary>
		private void btnClear_Click(object sender, EventArgs e)
		{
			if (this.logGridView.Rows.Count > 0)
			{
				if (MessageBox.Show(Resources.msgLogViewClear, Resources.captionLogView, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return;
				}
				if (this.LogBindingSource is BindingSource)
				{
					((DataTable)this.LogBindingSource.DataSource).Clear();
				}
			}
		}

		/// <summary>
		/// A bound row is removed through the binding source so that the change reaches the table.
		/// A row with no bound item is removed from the grid directly.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (this.logGridView.SelectedRows != null && this.logGridView.SelectedRows.Count > 0)
			{
				if (MessageBox.Show(Resources.msgLogViewRemoveSelected, Resources.captionLogView, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return;
				}
				foreach (DataGridViewRow dataGridViewRow in this.logGridView.SelectedRows)
				{
					object boundItem = dataGridViewRow.DataBoundItem;
					if (this.LogBindingSource != null && boundItem != null)
					{
						this.LogBindingSource.Remove(boundItem);
					}
					else
					{
						this.logGridView.Rows.Remove(dataGridViewRow);
					}
				}
			}
		}

		/// <summary>
		/// Reuses a top-level item whose text matches Resources.menuLogView, or creates one.
		/// Clearing its drop-down first means repeated calls do not add duplicate entries.
		/// </summary>
		public void RegisterMenu(MenuStrip mainMenu)
		{
			ToolStripMenuItem toolStripMenuItem = null;
			foreach (object obj in mainMenu.Items)
			{
				if (obj is ToolStripMenuItem && ((ToolStripMenuItem)obj).Text == Resources.menuLogView)
				{
					toolStripMenuItem = (obj as ToolStripMenuItem);
					break;
				}
			}

			if (toolStripMenuItem == null)
			{
				toolStripMenuItem = new ToolStripMenuItem();
				toolStripMenuItem.Text = Resources.menuLogView;
				mainMenu.Items.Add(toolStripMenuItem);
			}

			toolStripMenuItem.DropDownItems.Clear();

			ToolStripItem removeItem = this.CreateAsToolStripButton(this.btnRemove);
			removeItem.Click += new EventHandler(this.btnRemove_Click);
			ToolStripItem clearItem = this.CreateAsToolStripButton(this.btnClear);
			clearItem.Click += new EventHandler(this.btnClear_Click);

			toolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				removeItem,
				clearItem
			});
		}

		/// <summary>
		/// Copies only the text, tooltip and image. Click handlers and visibility are not copied,
		/// so the caller wires the handlers, and the menu entry appears even though the toolbar
		/// remove button is hidden.
		/// </summary>
		private ToolStripItem CreateAsToolStripButton(ToolStripButton btn)
		{
			ToolStripItem toolStripItem = new ToolStripMenuItem();
			toolStripItem.Text = btn.Text;
			toolStripItem.ToolTipText = btn.ToolTipText;
			toolStripItem.Image = btn.Image;
			return toolStripItem;
		}

		public DataGridView LogGridView
		{
			get
			{
				return this.logGridView;
			}
		}

		/// <summary>
		/// The first click sets the filter to show only rows with IsRequest true. The next click
		/// removes it, and so on.
		/// </summary>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			if (this.FilterClick != null)
			{
				this.FilterClick(this, EventArgs.Empty);
			}
			if (string.IsNullOrEmpty(this.LogBindingSource.Filter))
			{
				this.LogBindingSource.Filter = "IsRequest = true";
				return;
			}
			this.LogBindingSource.RemoveFilter();
		}

		private void btnResetSort_Click(object sender, EventArgs e)
		{
			// Discards column-header sorting so rows return to the order of the underlying data.
			this.LogBindingSource.RemoveSort();
		}

		private void btnCopy_Click(object sender, EventArgs e)
		{
			if (this.logGridView.SelectedRows != null && this.logGridView.SelectedRows.Count > 0)
			{
				StringBuilder clipBoardContent = new StringBuilder();

				// Store the selected rows in a SortedDictionary such that they
				// will be implicitly sorted by row index.
				SortedDictionary<int, DataGridViewRow> sd = new SortedDictionary<int, DataGridViewRow>();

				// Rows are not delivered in the order that they appear in the control
				foreach (DataGridViewRow dgvr in this.logGridView.SelectedRows)
				{
					// Keys the rows by grid index so output follows display order. For example,
					// selecting row 5 and then row 2 still copies row 2 first.
					sd.Add(dgvr.Index, dgvr);
				}

				foreach (KeyValuePair<int, DataGridViewRow> item in sd)
				{
					if (item.Value.DataBoundItem != null && item.Value.DataBoundItem is DataRowView)
					{
						DataRowView drv = (DataRowView)item.Value.DataBoundItem;
						if (drv.Row != null && drv.Row.ItemArray != null)
						{
							// Relies on the first three table columns holding non-null bool, bool
							// and DateTime values in that order. The casts fail for any other
							// layout.
							if ((bool)drv.Row.ItemArray[0])
							{
								clipBoardContent.Append("HOST->ZW");
							}
							else
							{
								clipBoardContent.Append("ZW->HOST");
							}
							clipBoardContent.Append("\t");

							if ((bool)drv.Row.ItemArray[1])
							{
								clipBoardContent.Append("REQ");
							}
							else
							{
								clipBoardContent.Append("RES");
							}
							clipBoardContent.Append("\t");

							clipBoardContent.Append((DateTime)drv.Row.ItemArray[2]);
							clipBoardContent.Append("\t");

							if (drv.Row.ItemArray[3] is string)
							{
								// Null characters are stripped so they do not cut off the pasted
								// text.
								clipBoardContent.Append(((string)drv.Row.ItemArray[3]).Replace("\0", ""));
							}
							clipBoardContent.Append("\t");

							if (drv.Row.ItemArray[4] is string)
							{
								clipBoardContent.Append(((string)drv.Row.ItemArray[4]).Replace("\0", ""));
							}
							clipBoardContent.Append("\t");

							// The payload column is optional. A byte array is written as hex and
							// anything else leaves the field empty.
							if (drv.Row.ItemArray.Length > 5 && !(drv.Row.ItemArray[5] is System.DBNull))
							{
								if (drv.Row.ItemArray[5] is byte[])
								{
									clipBoardContent.Append(Tools.GetHex((byte[])drv.Row.ItemArray[5]));
								}
								else
								{
									clipBoardContent.Append("");
								}
							}
							else
							{
								clipBoardContent.Append("");
							}
						}
					}
					// A line ends for every selected row, so the clipboard text is never empty.
					clipBoardContent.Append(Environment.NewLine);
				}

				System.Windows.Forms.Clipboard.SetText(clipBoardContent.ToString());
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the image list and the binding source, so both are disposed here.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			this.mainToolStrip = new ToolStrip();
			this.btnCopy = new ToolStripButton();
			this.btnClear = new ToolStripButton();
			this.btnRemove = new ToolStripButton();
			this.btnResetSort = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.btnFilterToggle = new ToolStripButton();
			this.logGridView = new DataGridView();
			this.ImageList = new ImageList(this.components);
			this.LogBindingSource = new BindingSource(this.components);
			this.isPut = new DataGridViewBitImageColumn();
			this.isRequest = new DataGridViewBitImageColumn();
			this.Time = new DataGridViewTimeColumn();
			this.ApplicationString = new DataGridViewTextBoxColumn();
			this.Parameters = new DataGridViewTextBoxColumn();
			this.Payload = new DataGridViewPayloadColumn();
			this.mainToolStrip.SuspendLayout();
			((ISupportInitialize)this.logGridView).BeginInit();
			((ISupportInitialize)this.LogBindingSource).BeginInit();
			this.SuspendLayout();
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.Items.AddRange(new ToolStripItem[]
			{
				this.btnCopy,
				this.btnClear,
				this.btnRemove,
				this.btnResetSort,
				this.toolStripSeparator1,
				this.btnFilterToggle
			});
			this.mainToolStrip.Location = new Point(0, 0);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new Size(345, 25);
			this.mainToolStrip.TabIndex = 1;
			this.mainToolStrip.Text = "toolStrip1";
			// 
			// btnCopy
			// 
			this.btnCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnCopy.Image = Resources.Copy;
			this.btnCopy.ImageTransparentColor = Color.Magenta;
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new Size(23, 22);
			this.btnCopy.Text = "Copy";
			this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
			// 
			// btnClear
			// 
			this.btnClear.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnClear.Image = Resources.Clear;
			this.btnClear.ImageTransparentColor = Color.Magenta;
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new Size(23, 22);
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnRemove.Image = Resources.BuilderDialog_delete;
			this.btnRemove.ImageTransparentColor = Color.Magenta;
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new Size(23, 22);
			this.btnRemove.Text = "Remove selected items";
			this.btnRemove.Visible = false;
			this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
			// 
			// btnResetSort
			// 
			this.btnResetSort.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnResetSort.Image = Resources.Sort;
			this.btnResetSort.ImageTransparentColor = Color.Magenta;
			this.btnResetSort.Name = "btnResetSort";
			this.btnResetSort.Size = new Size(23, 22);
			this.btnResetSort.Text = "Reset Sorting";
			this.btnResetSort.Click += new EventHandler(this.btnResetSort_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 25);
			// 
			// btnFilterToggle
			// 
			this.btnFilterToggle.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnFilterToggle.Image = Resources.Filter2;
			this.btnFilterToggle.ImageTransparentColor = Color.Magenta;
			this.btnFilterToggle.Name = "btnFilterToggle";
			this.btnFilterToggle.Size = new Size(23, 22);
			this.btnFilterToggle.Text = "Toggle Filter";
			this.btnFilterToggle.Click += new EventHandler(this.toolStripButton1_Click);
			// 
			// logGridView
			// 
			this.logGridView.AllowUserToAddRows = false;
			this.logGridView.AllowUserToDeleteRows = false;
			this.logGridView.AllowUserToOrderColumns = true;
			this.logGridView.AllowUserToResizeRows = false;
			this.logGridView.AutoGenerateColumns = false;
			this.logGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.logGridView.Columns.AddRange(new DataGridViewColumn[]
			{
				this.isPut,
				this.isRequest,
				this.Time,
				this.ApplicationString,
				this.Parameters,
				this.Payload
			});
			this.logGridView.DataSource = this.LogBindingSource;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.Window;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 7.8f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.GradientActiveCaption;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
			this.logGridView.DefaultCellStyle = dataGridViewCellStyle1;
			this.logGridView.Dock = DockStyle.Fill;
			this.logGridView.GridColor = SystemColors.Control;
			this.logGridView.Location = new Point(0, 25);
			this.logGridView.Margin = new Padding(3, 2, 3, 2);
			this.logGridView.Name = "logGridView";
			this.logGridView.ReadOnly = true;
			this.logGridView.RowHeadersVisible = false;
			this.logGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.logGridView.RowTemplate.Height = 24;
			this.logGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.logGridView.Size = new Size(345, 238);
			this.logGridView.TabIndex = 2;
			// 
			// ImageList
			// 
			this.ImageList.ColorDepth = ColorDepth.Depth8Bit;
			this.ImageList.ImageSize = new Size(16, 16);
			this.ImageList.TransparentColor = Color.Transparent;
			// 
			// isPut
			// 
			this.isPut.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.isPut.DataPropertyName = "IsPut";
			this.isPut.FalseImageIndex = 1;
			this.isPut.FalseText = "<<";
			this.isPut.HeaderText = "Direction";
			this.isPut.Images = this.ImageList;
			this.isPut.Name = "isPut";
			this.isPut.ReadOnly = true;
			this.isPut.SortMode = DataGridViewColumnSortMode.Automatic;
			this.isPut.TrueImageIndex = 0;
			this.isPut.TrueText = ">>";
			this.isPut.Width = 5;
			// 
			// isRequest
			// 
			this.isRequest.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.isRequest.DataPropertyName = "IsRequest";
			this.isRequest.FalseImageIndex = 3;
			this.isRequest.FalseText = "01";
			this.isRequest.HeaderText = "Type";
			this.isRequest.Images = this.ImageList;
			this.isRequest.Name = "isRequest";
			this.isRequest.ReadOnly = true;
			this.isRequest.SortMode = DataGridViewColumnSortMode.Automatic;
			this.isRequest.TrueImageIndex = 2;
			this.isRequest.TrueText = "00";
			this.isRequest.Width = 5;
			// 
			// Time
			// 
			this.Time.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.Time.DataPropertyName = "Time";
			this.Time.HeaderText = "Time";
			this.Time.Name = "Time";
			this.Time.ReadOnly = true;
			this.Time.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Time.Width = 5;
			// 
			// ApplicationString
			// 
			this.ApplicationString.DataPropertyName = "ApplicationString";
			this.ApplicationString.HeaderText = "Application";
			this.ApplicationString.Name = "ApplicationString";
			this.ApplicationString.ReadOnly = true;
			this.ApplicationString.Width = 150;
			// 
			// Parameters
			// 
			this.Parameters.DataPropertyName = "ParameterString";
			this.Parameters.HeaderText = "Parameters";
			this.Parameters.Name = "Parameters";
			this.Parameters.ReadOnly = true;
			this.Parameters.Width = 200;
			// 
			// Payload
			// 
			this.Payload.DataPropertyName = "Payload";
			this.Payload.HeaderText = "Parameters Data";
			this.Payload.Name = "Payload";
			this.Payload.ReadOnly = true;
			this.Payload.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Payload.Width = 300;
			// 
			// LogGridViewControl
			// 
			this.AutoScaleDimensions = new SizeF(8f, 16f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.logGridView);
			this.Controls.Add(this.mainToolStrip);
			this.Margin = new Padding(3, 2, 3, 2);
			this.Name = "LogGridViewControl";
			this.Size = new Size(345, 263);
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			((ISupportInitialize)this.logGridView).EndInit();
			((ISupportInitialize)this.LogBindingSource).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
