using System;
using System.Collections;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Helpers of the preview controls.
	/// </summary>
	internal static class Util
	{
		/// <summary>
		/// All controls of the type under the root (the root included), depth first.
		/// </summary>
		public static ArrayList FindChildren(Control root, Type type)
		{
			ArrayList list = new ArrayList();
			if (root == null)
				return list;
			if (type.IsInstanceOfType(root))
				list.Add(root);
			foreach (Control c in root.Controls)
				list.AddRange(FindChildren(c, type));
			return list;
		}

		/// <summary>
		/// All items of the type on the tool strips under the root, drop-downs included.
		/// </summary>
		public static ArrayList FindToolStripItems(Control root, Type type)
		{
			ArrayList list = new ArrayList();
			foreach (ToolStrip ts in FindChildren(root, typeof(ToolStrip)))
				AddItems(ts.Items, type, list);
			return list;
		}

		private static void AddItems(ToolStripItemCollection items, Type type, ArrayList list)
		{
			foreach (ToolStripItem item in items)
			{
				if (type.IsInstanceOfType(item))
					list.Add(item);
				ToolStripDropDownItem dd = item as ToolStripDropDownItem;
				if (dd != null && dd.HasDropDownItems)
					AddItems(dd.DropDownItems, type, list);
			}
		}

		/// <summary>
		/// The nearest <see cref="C1PrintPreviewControl"/> that holds the control, or null.
		/// </summary>
		public static C1PrintPreviewControl GetParentPreviewControl(Control control)
		{
			for (Control c = control == null ? null : control.Parent; c != null; c = c.Parent)
				if (c is C1PrintPreviewControl)
					return (C1PrintPreviewControl)c;
			return null;
		}

		/// <summary>
		/// A size in 96-dpi pixels scaled to the screen resolution.
		/// </summary>
		public static Size ScaleToDpi(Size size)
		{
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			{
				float dpi = g.DpiX;
				return new Size((int)Math.Round(size.Width * dpi / 96f), (int)Math.Round(size.Height * dpi / 96f));
			}
		}

		/// <summary>
		/// Shows the page setup dialog owned by the form.
		/// </summary>
		public static DialogResult ShowPageSetupDialog(PageSetupDialog dialog, IWin32Window owner)
		{
			return owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
		}

		/// <summary>
		/// A text that shows a number (such as "of 12") as a format with the number as {0}; a text
		/// that is a format already is returned as it is.
		/// </summary>
		public static string StringWithNumberToFmt(string text)
		{
			if (string.IsNullOrEmpty(text) || text.Contains("{0}"))
				return text;
			text = text.Replace("{", "{{").Replace("}", "}}");
			Match m = Regex.Match(text, @"\d+");
			return m.Success ? text.Remove(m.Index, m.Length).Insert(m.Index, "{0}") : text;
		}

		/// <summary>
		/// Draws a rubber band (a rectangle or a line) on the screen by inverting, clipped to the
		/// bounds given to <see cref="DrawBegin"/>. Each draw removes the previous one; Dispose
		/// removes the last.
		/// </summary>
		public class RubberPainter : IDisposable
		{
			private Rectangle _clip;
			private Point _from, _to;
			private bool _isRectangle;
			private bool _drawn;

			public void DrawBegin(Rectangle screenClip)
			{
				_clip = screenClip;
			}

			public void DrawRectangle(Point from, Point to)
			{
				Erase();
				_from = from;
				_to = to;
				_isRectangle = true;
				Draw();
			}

			public void DrawLine(Point from, Point to)
			{
				Erase();
				_from = from;
				_to = to;
				_isRectangle = false;
				Draw();
			}

			public void Dispose()
			{
				Erase();
			}

			private void Erase()
			{
				if (_drawn)
					Draw();
			}

			private void Draw()
			{
				if (_isRectangle)
				{
					Rectangle r = Rectangle.FromLTRB(Math.Min(_from.X, _to.X), Math.Min(_from.Y, _to.Y),
						Math.Max(_from.X, _to.X), Math.Max(_from.Y, _to.Y));
					r.Intersect(_clip);
					ControlPaint.DrawReversibleFrame(r, Color.Black, FrameStyle.Dashed);
				}
				else
					ControlPaint.DrawReversibleLine(_from, _to, Color.Black);
				_drawn = !_drawn;
			}
		}
	}
}

/// <summary>
/// Sets up a tool strip of the preview control: its images are scaled to the screen resolution and
/// it is placed in its tool strip panel's first row after the strips set up before it.
/// </summary>
internal static class ToolStripSetup
{
	private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<System.Windows.Forms.Control, System.Collections.Generic.List<System.Windows.Forms.ToolStrip>> s_placed =
		new System.Runtime.CompilerServices.ConditionalWeakTable<System.Windows.Forms.Control, System.Collections.Generic.List<System.Windows.Forms.ToolStrip>>();

	internal static void SetUp(System.Windows.Forms.ToolStrip toolStrip)
	{
		toolStrip.ImageScalingSize = C1.Win.FenleVel.Util.ScaleToDpi(new System.Drawing.Size(16, 16));
		if (toolStrip.Parent == null)
			return;
		System.Collections.Generic.List<System.Windows.Forms.ToolStrip> placed = s_placed.GetOrCreateValue(toolStrip.Parent);
		int x = 0;
		foreach (System.Windows.Forms.ToolStrip ts in placed)
			x = System.Math.Max(x, ts.Left + System.Math.Max(ts.Width, ts.PreferredSize.Width));
		toolStrip.Location = new System.Drawing.Point(x, 0);
		placed.Add(toolStrip);
	}
}
