/*
 * Abstract tree view that turns a BindingList of T into nodes by reflection, following the Branch
 * descriptions that derived classes put in Branches. Setting DataSource fetches the list's
 * CurrencyManager from the control's BindingContext and rebuilds at once. For each branch and each
 * item, the property named by DataList must yield an enumerable. Its elements become child nodes
 * under a root node titled with that name, each labelled through DisplayFormat and then expanded
 * through InnerBranches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using Pridevex.Framework;

namespace Pridevex.Framework.UI.Controls.TreeDataView
{
    public abstract class TreeDataView<T> : System.Windows.Forms.TreeView
    {
        private List<Branch> mBranches = new List<Branch>();

        /// <summary>
        /// Getter only: derived classes add Branch definitions to this list; branches added after
        /// DataSource is set appear only on the next BuildTree call.
        /// </summary>
        protected List<Branch> Branches
        {
            get { return mBranches; }
        }

        private BindingList<T> mDataSource;
        /// <summary>
        /// Custom DataSource
        /// </summary>
        [Category("Data")]
        public BindingList<T> DataSource
        {
            get { return mDataSource; }
            set
            {
                // Null clears the nodes and the currency manager but leaves the previous list in
                // mDataSource, so the getter still returns it.
                if (value != null)
                {
                    mDataSource = value;
                    // For a list data source BindingContext hands back a CurrencyManager, hence
                    // the cast.
                    mCurrencyManager = (CurrencyManager)BindingContext[value];
                    BuildTree();
                }
                else
                {
                    mCurrencyManager = null;
                    Nodes.Clear();
                }
            }
        }

        private System.Windows.Forms.CurrencyManager mCurrencyManager;

        #region work with tuple

        public System.ComponentModel.IBindingList mSelectedDataSource;

        public System.ComponentModel.IBindingList mNewSelectedDataSource;

        public System.ComponentModel.IBindingList SelectedDataSource
        {
            get { return mSelectedDataSource; }
        }

        public System.ComponentModel.IBindingList NewSelectedDataSource
        {
            get { return mNewSelectedDataSource; }
        }
        #endregion

        /// <summary>
        /// Fetch data and build tree.
        /// </summary>
        public void BuildTree()
        {
            // BeginUpdate and EndUpdate suppress repainting while the nodes are rebuilt.
            BeginUpdate();
            Nodes.Clear();

            foreach (Branch branch in Branches)
            {
                // One root node is added per item per branch: two items and one branch give two
                // roots, both titled with the branch's DataList.
                foreach (T item in mCurrencyManager.List)
                {
                    // The lookup goes through the currency manager's item properties; a branch
                    // whose DataList is not such a property is skipped for every item.
                    PropertyDescriptor pd = mCurrencyManager.GetItemProperties()[branch.DataList];

                    if (pd == null)
                        continue;

                    TreeNode rootnode = new TreeNode();
                    rootnode.Text = branch.DataList;

                    IEnumerable childEnumerable = pd.GetValue(item) as IEnumerable;

                    foreach (object child in childEnumerable)
                    {
                        TreeNode node = new TreeNode();
                        Type childType = child.GetType();
                        node.Tag = child;
                        // Values are read by name from each element's runtime type; DisplayMembers
                        // {"Name","Id"} with format "{0} ({1})" gives text such as "Box (7)".
                        object[] values = new object[branch.DisplayMembers.Length];
                        for (int i = 0; i < branch.DisplayMembers.Length; i++)
                        {
                            values[i] = childType.GetProperty(branch.DisplayMembers[i]).GetValue(child, null);
                        }
                        node.Text = string.Format(branch.DisplayFormat, values);
                        // The node's subtree is filled before the node is attached to its root.
                        AddSubNodes(branch.InnerBranches, node, child);
                        rootnode.Nodes.Add(node);
                    }

                    Nodes.Add(rootnode);
                }
            }

            EndUpdate();
        }

        /// <summary>
        /// Each node can have children. Building tree recursively.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="node"></param>
        /// <param name="obj"></param>
        private void AddSubNodes(List<Branch> list, TreeNode node, object obj)
        {
            foreach (Branch branch in list)
            {
                // Unlike BuildTree, the lookup uses reflection on the parent element's runtime
                // type, so any public property of that type can be named.
                Type objType = obj.GetType();

                PropertyInfo pi = objType.GetProperty(branch.DataList);

                // if this property totally doesn't exist.
                if (pi == null)
                {
                    // A missing property skips only this branch; the other inner branches of the
                    // same object are still processed.
                    continue;
                }

                foreach (object child in (IEnumerable)pi.GetValue(obj, null))
                {
                    TreeNode childNode = new TreeNode();
                    Type childType = child.GetType();
                    childNode.Tag = child;
                    object[] values = new object[branch.DisplayMembers.Length];
                    for (int i = 0; i < branch.DisplayMembers.Length; i++)
                    {
                        values[i] = childType.GetProperty(branch.DisplayMembers[i]).GetValue(child, null);
                    }
                    childNode.Text = string.Format(branch.DisplayFormat, values);
                    AddSubNodes(branch.InnerBranches, childNode, child);
                    node.Nodes.Add(childNode);
                }

            }
        }

        void dataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void dataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
