/*
 * Shows a bool cell value as an image from the owning DataGridViewBitImageColumn's ImageList, or
 * as that column's true or false text when the value is formatted for the clipboard. The cell
 * keeps no settings of its own: it reads the images, indexes and texts from the owning column each
 * time it formats, so a change to the column shows in every cell on the next paint. A null value
 * stays null, and any other value that is not bool, or any cell not owned by such a column,
 * formats to an empty string. The same happens for a bool when the column's list holds fewer than
 * two images.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pridevex.Framework;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewBitImageCell : DataGridViewImageCell
    {
        public DataGridViewBitImageCell()
        {
        }

        /// <summary>
        /// Returning null gives the cell no editing control, so the grid never opens an editor for
        /// it.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return null;
            }
        }

        protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
        {
            return base.GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
        }

        /// <summary>
        /// With a non-empty image list, the size is the list's ImageSize plus 2 pixels of width.
        /// Images narrower than 10 pixels give a fixed 16x16 instead. For example, 16x16 images
        /// give 18x16 and 8x8 images give 16x16. Without such a column or images, the base size is
        /// used.
        /// </summary>
        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            Size s;
            if (this.OwningColumn != null && this.OwningColumn is DataGridViewBitImageColumn)
            {
                DataGridViewBitImageColumn gridImageColumn = (DataGridViewBitImageColumn)this.OwningColumn;
                if (gridImageColumn.Images != null && gridImageColumn.Images.Images.Count > 0)
                {
                    s = gridImageColumn.Images.ImageSize;
                    if (s.Width < 10)
                        return new Size(16, 16);
                    s.Width += 2;
                    return s;
                }
            }
            return base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (value == null)
                return value;
            if (value is bool && this.OwningColumn != null && this.OwningColumn is DataGridViewBitImageColumn)
            {
                bool boolValue = (bool)value;
                DataGridViewBitImageColumn gridImageColumn = (DataGridViewBitImageColumn)this.OwningColumn;
                // Clipboard formatting returns text rather than an image: the column's FalseText
                // or TrueText, which are "00" and "01" unless changed.
                if ((context & DataGridViewDataErrorContexts.ClipboardContent) > 0)
                {
                    if (boolValue == false)
                    {
                        return gridImageColumn.FalseText;
                    }
                    else
                    {
                        return gridImageColumn.TrueText;
                    }
                }
                // An image is chosen only when the list holds at least two images. A negative
                // TrueImageIndex or FalseImageIndex yields a null image. For example, true with
                // TrueImageIndex 1 returns the list's second image.
                if (value.GetType().IsAssignableFrom(typeof(Image)) == false && gridImageColumn.Images != null && gridImageColumn.Images.Images.Count > 1)
                {
                    Image foundImage = null;
                    if (boolValue == true)
                    {
                        if (gridImageColumn.TrueImageIndex > -1)
                        {
                            foundImage = gridImageColumn.Images.Images[gridImageColumn.TrueImageIndex];
                        }
                    }
                    else
                    {
                        if (gridImageColumn.FalseImageIndex > -1)
                        {
                            foundImage = gridImageColumn.Images.Images[gridImageColumn.FalseImageIndex];
                        }
                    }
                    return foundImage;
                }
            }
            return "";
        }
    }
}
