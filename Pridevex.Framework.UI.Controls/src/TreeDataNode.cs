/*
 * TreeNode that carries, besides its text, a group name, the bound item, a separate value and a
 * position. Position is set only through the constructors and has no setter, so it keeps the value
 * given at creation. The overload without image indexes leaves ImageIndex and SelectedImageIndex
 * at the TreeNode defaults.
 */
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class TreeDataNode : System.Windows.Forms.TreeNode
    {
        string m_groupName;
        object m_value;
        object m_item;
        int m_position;

        /// <summary>
        /// Leaves group, item and value null and position 0.
        /// </summary>
        public TreeDataNode()
        {

        }
        public TreeDataNode(string groupName, string text, object item, object value,
            int imageIndex, int selectedImgIndex, int position)
        {
            this.GroupName = groupName;
            this.Text = text;
            this.Item = item;
            this.Value = value;
            this.ImageIndex = imageIndex;
            this.SelectedImageIndex = selectedImgIndex;
            this.m_position = position;
        }

        public TreeDataNode(string groupName, string text, object item, object value, int position)
        {
            this.GroupName = groupName;
            this.Text = text;
            this.Item = item;
            this.Value = value;
            this.m_position = position;
        }

        public string GroupName
        {
            get { return this.m_groupName; }
            set { this.m_groupName = value; }
        }

        public object Item
        {
            set { this.m_item = value; }
            get { return this.m_item; }

        }

        public object Value
        {
            set { this.m_value = value; }
            get { return this.m_value; }
        }

        public int Position
        {
            get { return m_position; }
        }
    }
}
