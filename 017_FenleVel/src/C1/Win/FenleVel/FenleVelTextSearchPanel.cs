using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Win.Themes.Shared;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// A panel that searches the text of the pane's document and lists what it found; clicking a
	/// result selects it in the pane.
	/// </summary>
	[ToolboxItem(true)]
	public class FenleVelTextSearchPanel : UserControl, IC1ThemeControl
	{
		private FenleVelPane _previewPane;
		private bool _desiredVisible = true;
		private TextBox _searchText = new TextBox();
		private Button _search = new Button();
		private CheckBox _matchCase = new CheckBox();
		private CheckBox _wholeWord = new CheckBox();
		private ListBox _results = new ListBox();
		private Label _status = new Label();

		public FenleVelTextSearchPanel()
		{
			_searchText.Dock = DockStyle.Top;
			_searchText.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) { Search(); e.Handled = true; } };
			_search.Dock = DockStyle.Top;
			_search.Text = Strings.PreviewAction.ToolTipFind;
			_search.Click += delegate { Search(); };
			_matchCase.Dock = DockStyle.Top;
			_matchCase.Text = Strings.ToolsIntegrator.LabelMatchCase;
			_wholeWord.Dock = DockStyle.Top;
			_wholeWord.Text = Strings.ToolsIntegrator.LabelMatchWholeWord;
			_status.Dock = DockStyle.Bottom;
			_results.Dock = DockStyle.Fill;
			_results.IntegralHeight = false;
			_results.SelectedIndexChanged += delegate { ShowResult(); };
			Controls.AddRange(new Control[] { _results, _status, _search, _wholeWord, _matchCase, _searchText });
		}

		/// <summary>Gets or sets the pane searched.</summary>
		[DefaultValue(null)]
		public FenleVelPane PreviewPane
		{
			get { return _previewPane; }
			set { _previewPane = value; }
		}

		/// <summary>Gets the box the search text is typed in.</summary>
		[Browsable(false)]
		public TextBox SearchTextBox
		{
			get { return _searchText; }
		}

		/// <summary>
		/// Gets or sets whether the panel, not a search tool bar, is the search user interface.
		/// </summary>
		[Browsable(false), DefaultValue(true)]
		public bool UsePanelForSearch { get; set; } = true;

		/// <summary>
		/// Gets or sets whether the panel should be shown; setting it shows or hides the panel.
		/// </summary>
		[DefaultValue(true)]
		public bool DesiredVisible
		{
			get { return _desiredVisible; }
			set
			{
				if (_desiredVisible == value)
					return;
				_desiredVisible = value;
				Visible = value;
				if (DesiredVisibleChanged != null)
					DesiredVisibleChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Occurs when <see cref="DesiredVisible"/> changes.</summary>
		public event EventHandler DesiredVisibleChanged;

		/// <summary>
		/// Searches the pane's document for the text and lists every occurrence.
		/// </summary>
		public void Search()
		{
			_results.Items.Clear();
			if (_previewPane == null || _searchText.Text.Length == 0)
				return;
			C1TextSearchArgs args = new C1TextSearchArgs();
			args.Text = _searchText.Text;
			args.FromTop = true;
			args.Forward = true;
			args.IgnoreCase = !_matchCase.Checked;
			args.WholeWord = _wholeWord.Checked;
			C1TextFragment[] found = _previewPane.TextSearchAll(args);
			foreach (C1TextFragment f in found)
				_results.Items.Add(new Result(f));
			_status.Text = found.Length > 0 ? string.Format(Strings.TextSearch.InstancesFoundFmt, found.Length) : Strings.TextSearch.NoInstancesFound;
			if (found.Length > 0)
				_results.SelectedIndex = 0;
		}

		private void ShowResult()
		{
			Result r = _results.SelectedItem as Result;
			if (r == null || _previewPane == null)
				return;
			_previewPane.SelectTextFragment(r.Fragment);
			_previewPane.GoToSelection();
		}

		/// <summary>
		/// Applies a theme's font and colours.
		/// </summary>
		public void ThemeChanged(object theme)
		{
			if (theme == null)
			{
				ResetFont();
				ResetBackColor();
				ResetForeColor();
				return;
			}
			ThemeReader r = new ThemeReader(theme);
			Font = r.GetFont(@"FenleVel\FenleVelTextSearchPanel\Font", Control.DefaultFont);
			BackColor = FenleVelPane.ToOpaqueColor(r.GetColor(@"FenleVel\FenleVelTextSearchPanel\BackColor", SystemColors.Control));
			ForeColor = r.GetColor(@"FenleVel\FenleVelTextSearchPanel\ForeColor", SystemColors.ControlText);
		}

		private class Result
		{
			public readonly C1TextFragment Fragment;

			public Result(C1TextFragment fragment)
			{
				Fragment = fragment;
			}

			public override string ToString()
			{
				return string.Format(Strings.Thumbnails.PageFmt, Fragment.PageIdx + 1) + ": " + Fragment.Prefix + Fragment.Text + Fragment.Suffix;
			}
		}
	}
}
