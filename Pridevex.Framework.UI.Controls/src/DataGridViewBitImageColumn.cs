/*
 * A grid column whose cell template is DataGridViewBitImageCell and which holds the settings those
 * cells read when they format bool values: the image list, the image index for true and for false,
 * and the texts used for clipboard copies. Both indexes default to -1, which gives no image, and
 * the texts default to "01" for true and "00" for false.
 */
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewBitImageColumn : DataGridViewColumn
    {
        public DataGridViewBitImageColumn()
            : base(new DataGridViewBitImageCell())
        {
            
            // Each new column starts with its own empty ImageList, so its cells show no image
            // until images are added or Images is replaced.
            images = new ImageList();
        }

        public ImageList Images
        {
            get
            {
                return images;
            }
            set
            {
                images = value;
            }
        }
        public int TrueImageIndex
        {
            get
            {
                return mTrueImageIndex;
            }
            set
            {
                mTrueImageIndex = value;
            }
        }

        public int FalseImageIndex
        {
            get
            {
                return mFalseImageIndex;
            }
            set
            {
                mFalseImageIndex = value;
            }
        }

        public string TrueText
        {
            get
            {
                return mTrueText;
            }
            set
            {
                mTrueText = value;
            }
        }

        public string FalseText
        {
            get
            {
                return mFalseText;
            }
            set
            {
                mFalseText = value;
            }
        }

        public override object Clone()
        {
            DataGridViewBitImageColumn column = (DataGridViewBitImageColumn)base.Clone();
            // The clone refers to the same ImageList object as this column rather than a copy, so
            // changing the images affects both columns.
            column.images = this.images;
            column.TrueImageIndex = this.TrueImageIndex;
            column.FalseImageIndex = this.FalseImageIndex;
            column.TrueText = this.TrueText;
            column.FalseText = this.FalseText;
            return column;
        }

        private ImageList images;
        int mTrueImageIndex = -1;
        int mFalseImageIndex = -1;
        string mTrueText = "01";
        string mFalseText = "00";
    }
}
