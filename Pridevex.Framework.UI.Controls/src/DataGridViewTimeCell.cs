/*
 * A text cell that shows DateTime values as a time of day with milliseconds and passes every other
 * value to the standard text-box formatting. Its null EditType gives it no editor.
 */
using System;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewTimeCell : DataGridViewTextBoxCell
    {
        public DataGridViewTimeCell()
        {
        }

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
            if (value is DateTime)
            {
                // The date is dropped and hours use the 24-hour clock, so 2:05:09.042 PM shows as
                // 14:05:09.042.
                return ((DateTime)value).ToString("HH:mm:ss.fff");
            }
            else
            {
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }
        }
    }
}
