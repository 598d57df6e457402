/*
 * Shows the items of an IBindingList as ListView rows, with one ListView column per entry in
 * ItemColumns. Setting DataSource builds the headers and all rows. After that, the list's
 * ListChanged events append a row for an item added at the end and rebuild everything on Reset.
 * Row text and image indexes come from ItemColumn callbacks fed with property values read through
 * the list's CurrencyManager, and selecting a row moves that manager's Position. With
 * AutoScrollItems set, a BackgroundWorker posts calls that scroll the newest row into view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Pridevex.Framework.UI.Controls
{
    public class ListDataView : ListView
    {
        #region Fields

        /// <summary>
        /// Fill this before setting DataSource, because the headers are made from it at that
        /// moment. Every row build reads ItemColumns[0], so at least one entry is needed.
        /// </summary>
        List<ItemColumn> mItemColumns = new List<ItemColumn>();
        IBindingList mDataSource;
        CurrencyManager mCurrencyManager;

        /// <summary>
        /// Holds the rows waiting to be scrolled into view. AddItem clears it before each push, so
        /// only the newest row is kept.
        /// </summary>
        Stack<ListViewItem> addedItemsStack = new Stack<ListViewItem>();
        BackgroundWorker afterAddItemWorker = new BackgroundWorker();

        /// <summary>
        /// Used to run AddItem and BuildList again on the UI thread when ListChanged is raised on
        /// another thread.
        /// </summary>
        public delegate void AddItemDelegate(IBindingList sender, ListChangedEventArgs e);
        public delegate void BuildListDelegate();
        #endregion

        #region Properties
        public List<ItemColumn> ItemColumns
        {
            get { return mItemColumns; }
        }

        [Category("Data")]
        public IBindingList DataSource
        {
            get { return mDataSource; }
            // A non-null list replaces the old one: the handler moves to the new list, its
            // CurrencyManager is taken from this control's BindingContext, and the headers and
            // rows are rebuilt from scratch.
            set
            {
                if (value != null)
                {
                    if (mDataSource != null)
                        mDataSource.ListChanged -= new ListChangedEventHandler(mDataSource_ListChanged);
                    mDataSource = value;
                    mDataSource.ListChanged += new ListChangedEventHandler(mDataSource_ListChanged);
                    mCurrencyManager = (CurrencyManager)BindingContext[value];
                    InitColumns();
                    InitBgWorker();
                    BuildList();
                }
                else
                {
                    // Setting null clears the shown rows, detaches the old list and stops position tracking.
                    if (mDataSource != null)
                        mDataSource.ListChanged -= new ListChangedEventHandler(mDataSource_ListChanged);
                    mDataSource = null;
                    mCurrencyManager = null;
                    Items.Clear();
                }
            }
        }

        private void InitBgWorker()
        {
            afterAddItemWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
        }






        /// <summary>
        /// Only appends and resets are mirrored. Deletions, item changes and moves leave the rows
        /// as they are, which is why RemoveItem removes its row itself.
        /// </summary>
        void mDataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:

                    AddItem((IBindingList)sender, e);

                    break;
                case ListChangedType.Reset:
                    BuildList();
                    break;
                default:
                    break;
            }
        }

        private void AddItem(IBindingList sender, ListChangedEventArgs e)
        {
            // The list may change on another thread. The call then runs on the UI thread while
            // the caller waits.
            if (this.InvokeRequired)
            {
                AddItemDelegate d = new AddItemDelegate(AddItem);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                lock (this)
                {
                    // Only an item added at the end gets a row. For example, with 5 items,
                    // NewIndex 4 appends a row, but NewIndex 2 adds none until a Reset rebuilds
                    // the list.
                    if (e.NewIndex == sender.Count - 1)
                    {
                        ListViewItem newItem = new ListViewItem();
                        // Tag keeps the bound object so that RemoveItem can take it out of the
                        // list.
                        newItem.Tag = sender[e.NewIndex];
                        // The first ItemColumn gives the row's text and image; the other columns
                        // give only sub-item text, so their image callbacks are not called.
                        newItem.Text = GetColumnText(ItemColumns[0], sender[e.NewIndex]);
                        newItem.ImageIndex = GetColumnImageIndex(ItemColumns[0], sender[e.NewIndex]);
                        for (int i = 1; i < ItemColumns.Count; i++)
                        {
                            ListViewItem.ListViewSubItem newSubItem = new ListViewItem.ListViewSubItem();
                            newSubItem.Text = GetColumnText(ItemColumns[i], sender[e.NewIndex]);
                            newItem.SubItems.Add(newSubItem);
                        }
                        if (AlternativeBkColor != BkColor)
                        {
                            // Rows are striped by list index only when the two colors differ: even
                            // indexes get AlternativeBkColor and odd ones BkColor. Both default to
                            // White, so no stripes show until one of them is changed.
                            newItem.BackColor = e.NewIndex % 2 == 0 ? AlternativeBkColor : BkColor;
                        }

                        // BeginUpdate here is matched by EndUpdate in the worker's completed
                        // handler. Without AutoScrollItems, or while the worker is busy, no update
                        // block is opened.
                        if (AutoScrollItems && !afterAddItemWorker.IsBusy) BeginUpdate();
                        Items.Add(newItem);
                        if (AutoScrollItems)
                        {
                            addedItemsStack.Clear();
                            addedItemsStack.Push(newItem);
                            if (!afterAddItemWorker.IsBusy)
                            {
                                // The worker receives the row as its argument, but it takes the
                                // row to scroll from addedItemsStack.
                                afterAddItemWorker.RunWorkerAsync(newItem);
                                afterAddItemWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(afterAddItemWorker_RunWorkerCompleted);
                            }
                        }
                    }
                }
            }
            
        }

        void afterAddItemWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EndUpdate();
        }

        /// <summary>
        /// Runs on a worker thread, so it never touches the ListView directly; each popped row's
        /// EnsureVisible is posted to the UI thread with BeginInvoke.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ListViewItem lvi = null;
            while (addedItemsStack.Count > 0)
            {
                lvi = addedItemsStack.Pop();
                this.BeginInvoke(new EventHandler(delegate
                {
                    lvi.EnsureVisible();
                }));
            }
        }

        public bool AutoScrollItems
        {
            get { return mAutoScrollItems; }
            set { mAutoScrollItems = value; }
        }

        private bool mAutoScrollItems;

        public Color AlternativeBkColor
        {
            get { return mAlternativeBkColor; }
            set { mAlternativeBkColor = value; }
        }
        Color mAlternativeBkColor = Color.White;

        public Color BkColor
        {
            get { return mBkColor; }
            set { mBkColor = value; }
        }
        Color mBkColor = Color.White;


        /// <summary>
        /// Rebuilds every row from the CurrencyManager's list in list order, which keeps each row
        /// index equal to its list index, as OnItemSelectionChanged relies on.
        /// </summary>
        private void BuildList()
        {
            if (this.InvokeRequired)
            {
                BuildListDelegate d = new BuildListDelegate(BuildList);
                // Unlike AddItem, this marshals with BeginInvoke, so the call returns before the
                // rebuild runs.
                this.BeginInvoke(d);
            }
            else
            {
                lock (this)
                {
                    BeginUpdate();
                    Items.Clear();
                    int index = 0;
                    foreach (object obj in mCurrencyManager.List)
                    {
                        ListViewItem newItem = new ListViewItem();
                        newItem.Tag = obj;
                        newItem.Text = GetColumnText(ItemColumns[0], obj);
                        newItem.ImageIndex = GetColumnImageIndex(ItemColumns[0], obj);
                        for (int i = 1; i < ItemColumns.Count; i++)
                        {
                            ListViewItem.ListViewSubItem newSubItem = new ListViewItem.ListViewSubItem();
                            newSubItem.Text = GetColumnText(ItemColumns[i], obj);
                            newItem.SubItems.Add(newSubItem);
                        }
                        if (AlternativeBkColor != BkColor)
                        {
                            newItem.BackColor = index % 2 == 0 ? AlternativeBkColor : BkColor;
                        }
                        this.Items.Add(newItem);
                        // Selecting the row at the manager's current Position keeps the current
                        // item selected across a rebuild. Selecting it also runs
                        // OnItemSelectionChanged, which sets Position to the same value.
                        if (index == mCurrencyManager.Position)
                        {
                            newItem.Selected = true;
                        }
                        index++;
                    }
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Not thread safe
        /// </summary>
        private void InitColumns()
        {
            // Clearing first makes each DataSource assignment replace the headers rather than add
            // to them. Each header's Tag keeps its ItemColumn.
            Columns.Clear();
            foreach (ItemColumn iCol in this.ItemColumns)
            {
                ColumnHeader newCol = new ColumnHeader();
                newCol.Text = iCol.Caption;
                newCol.Width = iCol.Width;
                newCol.Tag = iCol;
                Columns.Add(newCol);
            }
        }

        /// <summary>
        /// Not thread safe
        /// </summary>
        private string GetLeafText(
            string[] displayMembers,
            string displayFormat,
            object obj)
        {
            // Reads each named property of obj through the CurrencyManager and formats the values
            // with displayFormat. For example, members {"Id", "Name"} holding 3 and "x" with the
            // format "{0}: {1}" give "3: x".
            object[] values = new object[displayMembers.Length];
            for (int j = 0; j < displayMembers.Length; j++)
            {
                values[j] = mCurrencyManager.GetItemProperties()[displayMembers[j]].GetValue(obj);
            }
            return String.Format(displayFormat, values);
        }


        /// <summary>
        /// Collects one value per DataItems entry, in order and with null replaced by an empty
        /// string, then hands the list to the column's text callback. Each entry must name a
        /// property of the list's items.
        /// </summary>
        private string GetColumnText(ItemColumn iCol, object obj)
        {
            List<object> values = new List<object>();
            for (int j = 0; j < iCol.DataItems.Length; j++)
            {
                object currValue = mCurrencyManager.GetItemProperties()[iCol.DataItems[j]].GetValue(obj);
                if (currValue != null)
                {
                    values.Add(currValue);
                }
                else
                {
                    values.Add("");
                }
            }
            return iCol.GetText(values);
        }

        /// <summary>
        /// Not thread safe
        /// </summary>
        private int GetColumnImageIndex(ItemColumn iCol, object obj)
        {
            // Collects the values in the same way as GetColumnText but passes them to the
            // image-index callback.
            List<object> values = new List<object>();
            for (int j = 0; j < iCol.DataItems.Length; j++)
            {
                object currValue = mCurrencyManager.GetItemProperties()[iCol.DataItems[j]].GetValue(obj);
                if (currValue != null)
                {
                    values.Add(currValue);
                }
                else
                {
                    values.Add("");
                }
            }
            return iCol.GetImageIndex(values);
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Selecting a row moves the CurrencyManager to the same index, so bindings that share that
        /// manager see the selected item as current. Deselecting a row leaves Position unchanged.
        /// </summary>
        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            base.OnItemSelectionChanged(e);
            if (e.IsSelected)
                if (mCurrencyManager != null)
                    mCurrencyManager.Position = e.ItemIndex;
        }

        #endregion


        #region Public methods
        /// <summary>
        /// The bound object in Tag is removed from the list first. The row is then removed here,
        /// because the ListChanged handler ignores deletions.
        /// </summary>
        public void RemoveItem(ListViewItem item)
        {
            if (this.DataSource != null)
            {
                this.DataSource.Remove(item.Tag);
            }
            this.Items.Remove(item);
        }

        /// <summary>
        /// Clears the bound list, if there is one, and then the rows, so the rows are cleared even
        /// when no DataSource is set.
        /// </summary>
        public void ClearItems()
        {
            if (this.DataSource != null)
            {
                this.DataSource.Clear();
            }
            this.Items.Clear();
        }

        #endregion
    }
}
