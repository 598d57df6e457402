using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Pridevex.ZWave.Application;

namespace Pridevex.ZWave.ZWaveHAL
{
	/// <summary>
	/// Property grid editor of a group parameter: its sub-values are edited in a dialog that holds
	/// a grid over them.
	/// </summary>
	public class VariantGroupEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			ParamValue group = value as ParamValue;
			if (group == null || group.ParamValues == null)
			{
				return value;
			}
			using (Form form = new Form())
			{
				PropertyGrid grid = new PropertyGrid();
				grid.Dock = DockStyle.Fill;
				grid.SelectedObject = new ParameterWrapperCollection(group.ParamValues, group.ParamDefinition.Name);
				form.Text = group.ParamDefinition.Name;
				form.Controls.Add(grid);
				form.ShowDialog();
			}
			return value;
		}
	}
}
