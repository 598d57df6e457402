/*
 * Shows a two-level tree bound to an IBindingList: each item of the outer list becomes a root
 * node, and each item of the inner list that a callback returns for it becomes a child node. The
 * three callbacks must be set before DataSource, because assigning a non-null source builds the
 * tree at once. A ListChanged event on the outer list or on any inner list rebuilds the whole
 * tree. Each rebuild stores inner lists and their currency managers under the root node's text.
 * Selecting a node moves the matching currency managers to the selected item's position, then
 * raises SelectedChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pridevex.Framework.UI.Controls
{
    public class TreeView2D : System.Windows.Forms.TreeView
    {
        /// <summary>
        /// Inner lists stored under their root node's text, refilled alongside
        /// mInnerCurrencyManagers; SortedDictionary.Add throws ArgumentException if two root items
        /// produce the same text.
        /// </summary>
        SortedDictionary<string,IBindingList> mInnerDataSources = new SortedDictionary<string,IBindingList>();
        SortedDictionary<string, CurrencyManager> mInnerCurrencyManagers = new SortedDictionary<string, CurrencyManager>();
        IBindingList mDataSource;
        CurrencyManager mCurrencyManager;

        /// <summary>
        /// Turns a data item into the text and image index for its node; used for both root and
        /// child items.
        /// </summary>
        public delegate PrefetchedObject CreatePrefetchedObjectDelegate(object currentObject);
        CreatePrefetchedObjectDelegate mCreatePrefetchedObject;
        public CreatePrefetchedObjectDelegate CreatePrefetchedObject
        {
            set
            {
                mCreatePrefetchedObject = value;
            }
        }

        /// <summary>
        /// Returns the child list for a root item; BuildTree subscribes to the result, so a null
        /// result throws there.
        /// </summary>
        public delegate IBindingList GetInnerDataSourceDelegate(object currentObject);
        GetInnerDataSourceDelegate mGetInnerDataSource;
        public GetInnerDataSourceDelegate GetInnerDataSource
        {
            set
            {
                mGetInnerDataSource = value;
            }
        }

        /// <summary>
        /// Returns the currency manager whose Position OnAfterSelect sets when a child of that root
        /// item is selected.
        /// </summary>
        public delegate CurrencyManager GetInnerCurrencyManagerDelegate(object currentObject);
        GetInnerCurrencyManagerDelegate mGetInnerCurrencyManager;
        public GetInnerCurrencyManagerDelegate GetInnerCurrencyManager
        {
            set
            {
                mGetInnerCurrencyManager = value;
            }
        }

        public delegate void BuildTreeDelegate();

        /// <summary>
        /// Sets or get the data source for TreeView2D
        /// </summary>
        [Category("Data")]
        public IBindingList DataSource
        {
            get
            {
                return mDataSource;
            }
            set
            {
                // A non-null source is subscribed to, its currency manager is taken from the
                // control's BindingContext, and the tree is built immediately, so the callbacks
                // must already be set or BuildTree throws.
                if (value != null)
                {
                    mDataSource = value;
                    mDataSource.ListChanged += new ListChangedEventHandler(mDataSource_ListChanged);
                    mCurrencyManager = (CurrencyManager)BindingContext[value];
                    BuildTree();                    
                }
                else
                { // Data source is null
                    // A null source detaches the handlers, empties both inner maps and removes all
                    // nodes, leaving the control empty instead of rebuilding.
                    if (mDataSource != null)
                    {
                        mDataSource.ListChanged -= new ListChangedEventHandler(mDataSource_ListChanged);
                        mDataSource = null;
                    }
                    foreach (IBindingList oldInnerDS in this.mInnerDataSources.Values)
                    {
                        oldInnerDS.ListChanged -= new ListChangedEventHandler(innerDS_ListChanged);
                    }
                    this.mInnerCurrencyManagers.Clear();
                    this.mInnerDataSources.Clear();
                    mCurrencyManager = null;
                    this.Nodes.Clear();
                }
            }
        }

        /// <summary>
        /// Any change to the outer list, including an edit to a single item, triggers a full
        /// rebuild.
        /// </summary>
        void mDataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            BuildTree();          
        }
        /// <summary>
        /// Populates the tree using the current data source.
        /// </summary>
        public void BuildTree()
        {
            // Check for cross thread issue
            if (InvokeRequired)
            {
                // Lists may raise ListChanged on a worker thread, so the rebuild is queued onto
                // the UI thread with BeginInvoke, and this call returns without waiting for it.
                this.BeginInvoke(new BuildTreeDelegate(BuildTree));
                return;
            }
            // Checked before any node is touched, so a missing callback leaves the existing tree
            // as it was.
            if ((mCreatePrefetchedObject == null) || (mGetInnerDataSource == null) || (mGetInnerCurrencyManager == null))
            {
                throw new InvalidOperationException("You must specify CreatePrefetchedObject, GetInnerDataSource and GetInnerCurrencyManager callbacks");
            }

            // Begin update
            this.BeginUpdate();

            // Remember the expanded state of the first root node's children
            if (Nodes != null && Nodes.Count > 0)
            {
                // Only the first root's children have their expanded state remembered, and it is
                // stored by index.
                GetNodesVisibleState(Nodes[0].Nodes);
            }

            // Clear current nodes
            this.Nodes.Clear(); 
            // Handlers come off before the maps are cleared so old inner lists stop triggering
            // rebuilds; -= with a new delegate works because delegates for the same method and
            // target compare equal.
            foreach (IBindingList oldInnerDS in this.mInnerDataSources.Values)
            {
                oldInnerDS.ListChanged -= new ListChangedEventHandler(innerDS_ListChanged);
            }
            this.mInnerCurrencyManagers.Clear();
            this.mInnerDataSources.Clear();

            // Create nodes
            foreach (object currentObject in mDataSource)
            {
                // Create root node                
                PrefetchedObject prefetchedObject = mCreatePrefetchedObject(currentObject);                
                TreeNode newNode = new TreeNode(prefetchedObject.Text);                
                    
                // Tag holds the item itself; OnAfterSelect compares it by reference against the
                // outer list to find its position.
                newNode.Tag = currentObject;

                newNode.ImageIndex = prefetchedObject.ImageIndex;
                newNode.SelectedImageIndex = prefetchedObject.ImageIndex;
                this.Nodes.Add(newNode);
                
                // Inner datasource
                IBindingList innerDS = mGetInnerDataSource(currentObject);
                // Every rebuild subscribes each inner list again, matching the removals made
                // above.
                innerDS.ListChanged += new ListChangedEventHandler(innerDS_ListChanged);
                // The root's text is the key that AddInnerNodes and OnAfterSelect use to find this
                // list.
                mInnerDataSources.Add(newNode.Text, innerDS);
                mInnerCurrencyManagers.Add(newNode.Text, mGetInnerCurrencyManager(currentObject));
                AddInnerNodes(newNode);                
            }
            if (Nodes != null && Nodes.Count > 0)
            {
                // New nodes start collapsed, so only the first root is opened, with its children
                // set back to their remembered states.
                SetNodesVisibleState(Nodes[0].Nodes);
                Nodes[0].Expand();
            }
            this.EndUpdate();
        }

        /// <summary>
        /// A change in any inner list also rebuilds the whole tree, not just that root's children.
        /// </summary>
        void innerDS_ListChanged(object sender, ListChangedEventArgs e)
        {
            BuildTree();
        }


        // Caches the Expanded state of the nodes in a collection.
        private List<bool> nodesVisibilityVector = new List<bool>();

        // Restores the Expanded state of each node in the collection.
        private void SetNodesVisibleState(TreeNodeCollection treeNodeCollection)
        {
            int i = 0;
            // An empty vector, as before the first build, leaves the nodes as they were created.
            if (nodesVisibilityVector.Count > 0)
            {
                foreach (TreeNode tn in treeNodeCollection)
                {
                    // Matching is by position: with a saved vector of [true, false] and three
                    // rebuilt children, the first expands and the second and third collapse, since
                    // index 2 lies past the vector's end.
                    if (nodesVisibilityVector.Count > i && nodesVisibilityVector[i])
                    {
                        tn.Expand();
                    }
                    else
                    {
                        tn.Collapse();
                    }
                    i++;
                }
            }
        }

        // Get the Expanded state of each node in the collection.
        private void GetNodesVisibleState(TreeNodeCollection treeNodeCollection)
        {
            // Cleared first so the vector holds only the latest snapshot.
            nodesVisibilityVector.Clear();
            if (treeNodeCollection != null)
            {
                foreach (TreeNode tn in treeNodeCollection)
                {
                    nodesVisibilityVector.Add(tn.IsExpanded);
                }
            }
        }

        /// <summary>
        /// Add inner nodes to the tree
        /// </summary>
        private void AddInnerNodes(TreeNode rootNode)
        {
            // Reads the list stored under this root's text, so BuildTree must add it to
            // mInnerDataSources before calling here.
            foreach (object currentObject in mInnerDataSources[rootNode.Text])
            {
                PrefetchedObject prefetchedObject = mCreatePrefetchedObject(currentObject);                
                TreeNode newNode = new TreeNode(prefetchedObject.Text);                
                newNode.ImageIndex = prefetchedObject.ImageIndex;
                newNode.SelectedImageIndex = prefetchedObject.ImageIndex;
                newNode.Tag = currentObject;  

                rootNode.Nodes.Add(newNode);
               
            }
        }
        #region Event
        public event EventHandler SelectedChanged;
        protected override void OnAfterSelect(System.Windows.Forms.TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            int position = -1;
            // A node with a parent is a child: the outer position of its parent is set first, then
            // the child's position within that parent's inner list.
            if (e.Node.Parent != null)
            {
                // Root node
                position = -1;
                foreach (object currentObject in mDataSource)
                {
                    position++;
                    // Outer items are matched by reference, while inner items below are matched
                    // with Equals.
                    if (currentObject == e.Node.Parent.Tag)
                    {
                        break;
                    }
                }
                // If no item matched, position ends at the last index (Count - 1), or stays -1 for
                // an empty list.
                mCurrencyManager.Position = position;

                // Inner node
                position = -1;
                foreach (object currentObject in mInnerDataSources[e.Node.Parent.Text])
                {
                    position++;
                    if (currentObject.Equals(e.Node.Tag))
                    {
                        break;
                    }
                }
                // The inner currency manager is found under the parent's text, the same key
                // BuildTree used.
                mInnerCurrencyManagers[e.Node.Parent.Text].Position = position;
            }
            else
            {
                position = -1;
                foreach (object currentObject in mDataSource)
                {
                    position++;
                    if (currentObject == e.Node.Tag)
                    {
                        break;
                    }
                }
                mCurrencyManager.Position = position;
            }
            // Raised only after the currency managers have moved, so handlers see the updated
            // positions.
            if (SelectedChanged != null)
            {
                SelectedChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        private void InitializeComponent()
        {

        }
    }    

    public delegate string GetTextHandler(List<object> dataObjects);
    public delegate int GetImageIndexHandler(List<object> dataObjects);
}
