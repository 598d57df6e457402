/*
 * A text cell that shows byte[] values as the string returned by Tools.GetHex and passes every
 * other value to the standard text-box formatting.
 */
using System;
using System.Windows.Forms;

using Pridevex.Framework;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewPayloadCell : DataGridViewTextBoxCell
    {
        public DataGridViewPayloadCell()
        {
        }

        /// <summary>
        /// A null EditType gives the cell no editing control, so payloads can be viewed but not
        /// edited in place.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return null;
            }
        }

        protected override object GetFormattedValue(
            object value,
            int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            System.ComponentModel.TypeConverter valueTypeConverter,
            System.ComponentModel.TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            if (value is byte[])
            {
                return Tools.GetHex((byte[])value);
            }
            else
            {
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }
        }
    }
}
