namespace C1.Win.FenleVel
{
	/// <summary>
	/// Defines standard <see cref="System.Windows.Forms.ToolStripDropDownButton "/> tag objects. 
	/// These objects are used to populate the ContextMenuStrip of <see cref="FenleVelPane"/>.
	/// </summary>
	public static class ContextMenuTags
	{
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that switches current tool to <see cref="PreviewControlTools.Text"/>.
		/// </summary>
		public static readonly object SelectTool = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that switches current tool to <see cref="PreviewControlTools.Grab"/>.
		/// </summary>
		public static readonly object HandTool = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that switches current tool to <see cref="PreviewControlTools.Zoom"/>.
		/// </summary>
		public static readonly object ZoomTool = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.Copy()"/> method.
		/// </summary>
		public static readonly object Copy = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.SelectAll()"/> method.
		/// </summary>
		public static readonly object SelectAll = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.DeselectAll()"/> method.
		/// </summary>
		public static readonly object DeselectAll = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.Find()"/> method.
		/// </summary>
		public static readonly object Find = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.PrintDialog()"/> method.
		/// </summary>
		public static readonly object Print = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.ZoomIn()"/> method.
		/// </summary>
		public static readonly object ZoomIn = new object();
		/// <summary>
		/// Identifies the <see cref="System.Windows.Forms.ToolStripDropDownButton "/> that invokes <see cref="FenleVelPane.ZoomOut()"/> method.
		/// </summary>
		public static readonly object ZoomOut = new object();
	}
}
