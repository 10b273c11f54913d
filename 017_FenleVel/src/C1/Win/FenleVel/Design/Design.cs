using System;
using System.ComponentModel;
using System.Drawing.Design;
using C1.FenleVel;

namespace C1.Win.FenleVel.Design
{
	/// <summary>
	/// The document the designer shows in a pane that has none.
	/// </summary>
	internal class SampleC1PrintDocument : C1PrintDocument
	{
	}

	/// <summary>
	/// The designer's editor of ExportOptions' options dialog class name: a plain text value.
	/// </summary>
	internal class ExporterOptionsDialogClassNameDropDownEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}
}
