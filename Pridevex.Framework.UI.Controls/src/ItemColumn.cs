/*
 * Describes one column of a ListDataView: its header caption, its width, an auto-width flag, the
 * names of the item properties it reads, and the callbacks that turn those property values into
 * cell text and an image index. The list view reads the named properties of each bound object and
 * passes their values, in DataItems order, to GetText and GetImageIndex, which forward them to the
 * callbacks.
 */
using System.Collections.Generic;

namespace Pridevex.Framework.UI.Controls
{
    public class ItemColumn
    {
        string mCaption;
        /// <summary>
        /// The header width in pixels used when a constructor gives no width; 75 by default.
        /// </summary>
        int mWidth = 75;
        bool mAutoWidth;
        string[] mDataItems;
        public event GetTextHandler OnGetText;
        public event GetImageIndexHandler OnGetImageIndex;

        public ItemColumn(
            string caption,
            string[] dataItems,
            GetTextHandler onGetText, 
            GetImageIndexHandler onGetImageIndex
            )
        {
            this.mCaption = caption;
            this.mDataItems = dataItems;
            OnGetText = onGetText;
            OnGetImageIndex = onGetImageIndex;
        }

        /// <summary>
        /// The width overload and the autoWidth overload each set only their own value, so no
        /// constructor sets both.
        /// </summary>
        public ItemColumn(
            string caption,
            string[] dataItems,
            GetTextHandler onGetText,
            GetImageIndexHandler onGetImageIndex,
            int width
            )
            : this(caption, dataItems, onGetText, onGetImageIndex)
        {
            this.mWidth = width;
        }

        public ItemColumn(
            string caption,
            string[] dataItems,
            GetTextHandler onGetText,
            GetImageIndexHandler onGetImageIndex,
            bool autoWidth)
            : this(caption, dataItems, onGetText, onGetImageIndex)
        {
            this.mAutoWidth = autoWidth;
        }

        public string Caption
        {
            get { return mCaption; }
        }

        public int Width
        {
            get { return mWidth; }
        }

        public bool AutoWidth
        {
            get { return mAutoWidth; }
        }

        public string[] DataItems
        {
            get { return mDataItems; }
        }

        /// <summary>
        /// Returns null when no text handler is attached. With several handlers on the event, the
        /// last one's return value is used.
        /// </summary>
        public string GetText(List<object> dataObjects)
        {
            string result = null;
            if (OnGetText != null)
            {
                result = OnGetText(dataObjects);
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when no handler is attached, which a ListView item takes as no image.
        /// </summary>
        public int GetImageIndex(List<object> dataObjects)
        {
            int result = -1;
            if (OnGetImageIndex != null)
            {
                result = OnGetImageIndex(dataObjects);
            }
            return result;
        }
    }
}
