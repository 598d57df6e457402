/*
 * A grid column whose cells are DataGridViewPayloadCell, so byte[] values display through
 * Tools.GetHex.
 */
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewPayloadColumn : DataGridViewColumn
    {
        public DataGridViewPayloadColumn()
            : base(new DataGridViewPayloadCell())
        {
        }
    }
}
