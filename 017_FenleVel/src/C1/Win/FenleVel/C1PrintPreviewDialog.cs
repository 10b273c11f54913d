using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// A dialog that shows a document in a <see cref="C1PrintPreviewControl"/>.
	/// </summary>
	public class C1PrintPreviewDialog : Form
	{
		private C1PrintPreviewControl _previewControl;

		public C1PrintPreviewDialog()
		{
			_previewControl = new C1PrintPreviewControl();
			_previewControl.Dock = DockStyle.Fill;
			Controls.Add(_previewControl);
			Text = "Print Preview";
			ClientSize = new Size(800, 600);
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>Gets or sets the document shown.</summary>
		[DefaultValue(null)]
		public object Document
		{
			get { return _previewControl.Document; }
			set { _previewControl.Document = value; }
		}
	}
}
