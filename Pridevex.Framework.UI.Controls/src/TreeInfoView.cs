/*
 * Tree view that shows only the current item of a bound IBindingList, expanded into nodes by a
 * caller-supplied CreatePrefetchedObject callback. Setting DataSource hooks CurrentChanged and
 * ListChanged, so a position move or a list change rebuilds the tree. BuildTree moves itself to
 * the UI thread and records which children of the root were expanded. It then clears the tree and
 * builds a root with nested nodes from the PrefetchedObject tree. Finally it reapplies the saved
 * states by index and expands the root. The callback has to be set before DataSource, because the
 * setter builds at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;


namespace Pridevex.Framework.UI.Controls
{
    public class TreeInfoView : System.Windows.Forms.TreeView
    {
        /// <summary>
        /// One expanded flag per child of the root, by index, saved before a rebuild and reapplied
        /// after it.
        /// </summary>
        private List<bool> nodesVisibilityVector = new List<bool>();

        private IBindingList mDataSource;

        [Category("Data")]
        public IBindingList DataSource
        {
            get { return mDataSource; }
            set
            {
                if (value != null)
                {
                    mDataSource = value;
                    mCurrencyManager = (CurrencyManager)BindingContext[value];
                    mCurrencyManager.CurrentChanged += new EventHandler(mCurrencyManager_CurrentChanged);
                    mDataSource.ListChanged += new ListChangedEventHandler(mDataSource_ListChanged);
                    BuildTree();
                }
                else
                {
                    // Unsubscribing with new delegate instances works because delegates for the
                    // same method and target compare equal.
                    if (mCurrencyManager != null)
                    {
                        mCurrencyManager.CurrentChanged -= new EventHandler(mCurrencyManager_CurrentChanged);
                        mDataSource.ListChanged -= new ListChangedEventHandler(mDataSource_ListChanged);
                    }
                    mCurrencyManager = null;
                    Nodes.Clear();
                }
            }
        }

        void mDataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            BuildTree();
        }

        void mCurrencyManager_CurrentChanged(object sender, EventArgs e)
        {
            BuildTree();
        }

        private System.Windows.Forms.CurrencyManager mCurrencyManager;

        public delegate void BuildTreeDelegate();

        public void BuildTree()
        {
            // Calls from other threads are queued with BeginInvoke and return at once; the rebuild
            // then runs later on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new BuildTreeDelegate(BuildTree));
                return;
            }

            BeginUpdate();

            if (Nodes != null && Nodes.Count > 0)
            {
                //get nodes visible or not visible...
                GetNodesVisibleState(Nodes[0].Nodes);
            }

            Nodes.Clear();

            // Position -1 means there is no current item, so the tree stays empty.
            if (mCurrencyManager.Position != -1)
            {
                // The callback supplies text, image index and children for the current object; the
                // same image serves for the selected and unselected states.
                PrefetchedObject po = mCreatePrefetchedObject(mCurrencyManager.Current);

                TreeNode rootNode = new TreeNode(po.Text);
                rootNode.ImageIndex = po.ImageIndex;
                rootNode.SelectedImageIndex = po.ImageIndex;

                Nodes.Add(rootNode);
                AddSubNodes(rootNode, po.Children);
            }

            // Saved states match by position, so if the callback now returns children in another
            // order or count, expansion follows the index rather than the item.
            if (Nodes != null && Nodes.Count > 0)
            {
                //set nodes visible or not visible...
                SetNodesVisibleState(Nodes[0].Nodes);

                //add always the first node should  be expanded..
                Nodes[0].Expand();
            }

            EndUpdate();
        }

        /// <summary>
        /// Sets state of the nodes, expanded or collapsed..
        /// </summary>
        /// <param name="treeNodeCollection"></param>
        private void SetNodesVisibleState(TreeNodeCollection treeNodeCollection)
        {
            int i = 0;
            // With no saved flags the children are left as created.
            if (nodesVisibilityVector.Count > 0)
            {

                foreach (TreeNode node in treeNodeCollection)
                {
                    // Children beyond the saved count are collapsed.
                    if (nodesVisibilityVector.Count > i && nodesVisibilityVector[i])
                    {
                        node.Expand();
                    }
                    else
                    {
                        node.Collapse();
                    }

                    i++;
                }

            }
        }

        /// <summary>
        /// Gets state of the nodes, expanded or collapsed..
        /// </summary>
        /// <param name="treeNodeCollection"></param>
        private void GetNodesVisibleState(TreeNodeCollection treeNodeCollection)
        {
            // Replaces the previous snapshot; BuildTree calls this only when a root exists, so
            // after an empty rebuild the older snapshot stays in use.
            nodesVisibilityVector.Clear();
            if (treeNodeCollection != null)
            {
                foreach (TreeNode node in treeNodeCollection)
                {
                    nodesVisibilityVector.Add(node.IsExpanded);
                }
            }
        }

        private void AddSubNodes(TreeNode rootNode, List<PrefetchedObject> list)
        {
            // Depth-first: each node's subtree is built right after the node is attached.
            foreach (PrefetchedObject po in list)
            {
                TreeNode node = new TreeNode(po.Text);
                node.ImageIndex = po.ImageIndex;
                node.SelectedImageIndex = po.ImageIndex;
                rootNode.Nodes.Add(node);
                AddSubNodes(node, po.Children);
            }
        }

        public TreeInfoView()
        {
        }

        private void InitializeComponent()
        {
        }

        public delegate PrefetchedObject CreatePrefetchedObjectDelegate(object currentObject);

        /// <summary>
        /// Has only a setter; BuildTree invokes it with the currency manager's current item.
        /// </summary>
        CreatePrefetchedObjectDelegate mCreatePrefetchedObject;

        public CreatePrefetchedObjectDelegate CreatePrefetchedObject
        {
            set { mCreatePrefetchedObject = value; }
        }
    }
}
