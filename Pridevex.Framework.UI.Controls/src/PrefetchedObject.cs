using System.Collections.Generic;

namespace Pridevex.Framework.UI.Controls
{
    /// <summary>
    /// Class for retriving a prefetched object
    /// </summary>
    public class PrefetchedObject
    {
        /// <summary>
        /// -1 matches the default ImageIndex of a TreeNode.
        /// </summary>
        private int mImageIndex = -1;

        /// <summary>
        /// image index
        /// </summary>
        public int ImageIndex
        {
            get { return mImageIndex; }
            set { mImageIndex = value; }
        }

        private string mText;

        /// <summary>
        /// TextNode text
        /// </summary>
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// Must not be null. TreeInfoView enumerates it recursively, and an empty list marks a
        /// leaf.
        /// </summary>
        private List<PrefetchedObject> mChildren = new List<PrefetchedObject>();

        /// <summary>
        /// prefetched objects
        /// </summary>
        public List<PrefetchedObject> Children
        {
            get { return mChildren; }
            set { mChildren = value; }
        }
    }
}
