/*
 * A grid column whose cells are DataGridViewTimeCell, so DateTime values show as HH:mm:ss.fff.
 */
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class DataGridViewTimeColumn : DataGridViewColumn
    {
        public DataGridViewTimeColumn()
            : base(new DataGridViewTimeCell())
        {
        }
    }
}
