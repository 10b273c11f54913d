/*
 * A dialog that hosts an expression editor control (lanmeTia1) and a companion LanmeTiaPanel bound
 * to it, with OK, Cancel and Apply buttons. Expression, DataSource and DataMember pass straight
 * through to the editor control. OK and Cancel set DialogResult and close the form, while Apply
 * only raises the Apply event and leaves the dialog open. A theme handed in through ThemeChanged
 * is stored with a pending-change flag and applied right away only if the form is visible;
 * otherwise OnShown applies it. OnShown also places the form near OpenLocation, kept within the
 * primary screen, and then focuses the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.ExpressionEditor.UI;
using C1.Win.Themes.Shared;

namespace C1.Win.ExpressionEditor
{
	/// <summary>
	/// A dialog version of the expression editor control - similar to the Expression Builder dialog shown by Visual Studio at design time. 
	/// Only functioning in conjunction with the control <see cref="LanmeTia"/>.
	/// </summary>
	public class ExpressionEditorForm : Form, IC1ThemeControl
	{
		//----------------------------------------------------------------------
		#region ** fields

		private bool _bChanged;
		/// <summary>
		/// Current theme object; null means default system styling.
		/// </summary>
		private object _theme;

		/// <summary>
		/// Read by InitializeComponent when it constructs the editor and the panel, so it must be
		/// set before that call.
		/// </summary>
		private bool _forFilter;
		// Required designer variable.
		private IContainer _container = null;
		private LanmeTia lanmeTia1;
		private Splitter splitter1;
		private Panel panel1;
		private Button button1;
		private Button button2;
		private Splitter splitter2;
		private LanmeTiaPanel lanmeTiaPanel1;
		private Button button3;

		#endregion

		//----------------------------------------------------------------------
		#region ** object model

		/// <summary>
		/// Creates an expression editor.
		/// </summary>
		public ExpressionEditorForm() : 
			this(true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionEditorForm"/> class.
		/// </summary>
		/// <param name="forFilter">if set to <c>true</c> [for filter].</param>
		internal ExpressionEditorForm(bool forFilter)
		{
			this._forFilter = forFilter;
			InitializeComponent();
			C1.Win.Localization.StringsManager.LocalizeControl(typeof(DesignStrings), this, "Forms.ExpressionEditorForm");
		}

		/// <summary>
		/// Gets or sets the expression.
		/// </summary>
		/// <value>The expression.</value>
		public string Expression
		{
			get { return this.lanmeTia1.Expression; }
			set { this.lanmeTia1.Expression = value; }
		}

		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		/// <value>The data source.</value>
		public object DataSource
		{
			get { return this.lanmeTia1.DataSource; }
			set { this.lanmeTia1.DataSource = value; }
		}

		/// <summary>
		/// Gets or sets the data member.
		/// </summary>
		/// <value>The data member.</value>
		public string DataMember
		{
			get { return this.lanmeTia1.DataMember; }
			set { this.lanmeTia1.DataMember = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether to show Apply button.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowApplyButton
		{
			get { return this.button3.Visible; }
			set { this.button3.Visible = value; }
		}

		/// <summary>
		/// When set, OnShown places the form relative to this point; when null, the default
		/// placement is kept.
		/// </summary>
		internal Point? OpenLocation { get; set; }
		#endregion

		//----------------------------------------------------------------------
		#region ** serialization

		/// <summary>
		/// Apply event
		/// </summary>
		public event EventHandler Apply;

		/// <summary>
		/// Raises the <see cref="E:Apply" /> event.
		/// </summary>
		protected void OnApply()
		{
			// The null check avoids a NullReferenceException when nobody has subscribed.
			if (Apply != null)
				Apply(this, EventArgs.Empty);
		}

		/// <summary>
		/// Reset the state of the object
		/// </summary>
		public void Reset()
		{
			// Resets the editor engine first, then restores the form's default title, button
			// visibility and data bindings.
			lanmeTia1.ResetEngine();
			Text = "";
			ShowApplyButton = true;
			Expression = null;
			DataMember = null;
			DataSource = null;
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** Theming
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ThemeChanged(object theme)
		{
			Theme = theme;
			// A hidden form only records the change here; OnShown applies it later.
			if (Visible)
				_refreshTheme();
		}
		#endregion

		//--------------------------------------------------------------------
		#region ** private
		internal LanmeTia ExpressionEditor
		{
			get { return lanmeTia1; }
		}

		private void c1btn_okButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void c1Btn_cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void c1Button1_Click(object sender, EventArgs e)
		{
			OnApply();
		}

		private void _refreshTheme()
		{
			// With no pending change the method returns at once, so repeated calls cost nothing.
			if (_bChanged == false)
				return;

			ThemeAccessor theme = null;
			Color backColor = SystemColors.Control;
			if (_theme != null)
			{
				theme = new ThemeAccessor(_theme);
				// The background comes from the button-panel entry of the theme; a transparent
				// result falls back to SystemColors.Control below.
				backColor = BaseStyle.ResolveColor(ThemeResolver.h(theme, "LanmeTia\\LanmeTiaPanelStyles\\ButtonPanel\\Background", null));
				if (theme.HasValue("BaseThemeProperties\\DefaultFont"))
					Font = theme.GetFont("BaseThemeProperties\\DefaultFont");
				else
					ResetFont();
				BackColor = backColor != Color.Transparent ? backColor : SystemColors.Control;

				theme.ApplyThemeToObject(panel1);
				theme.ApplyThemeToObject(button1);
				theme.ApplyThemeToObject(button2);
				theme.ApplyThemeToObject(button3);
				theme.ApplyThemeToObject(splitter1);
				theme.ApplyThemeToObject(splitter2);
			}
			else
			{
				// With no theme, font and colours on the form and its chrome go back to their
				// ambient defaults.
				_reset(this);
				_reset(panel1);
				_reset(button1);
				_reset(button2);
				_reset(button3);
				_reset(splitter1);
				_reset(splitter2);
			}
			// The editor and panel are always told, with a null theme included, so they can reset
			// themselves too.
			lanmeTia1.ThemeChanged(_theme);
			lanmeTiaPanel1.ThemeChanged(_theme);

			// The flag is cleared only after everything has been applied.
			_bChanged = false;
		}
		private void _reset(Control control)
		{
			control.ResetFont();
			control.ResetForeColor();
			control.ResetBackColor();
		}

		private object Theme
		{
			get { return _theme; }
			set
			{
				// Compared by reference, so passing the same theme object again triggers no
				// refresh.
				if (_theme != value)
				{
					_theme = value;
					_bChanged = true;
				}
			}
		}

		/// <summary>
		/// OnShown
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (OpenLocation != null && OpenLocation.HasValue)
			{
				Size screenSize = Screen.PrimaryScreen.Bounds.Size;
				// The point sits a third of the width left of and a quarter of the height above
				// OpenLocation. For example, a 450x325 form at (100,50) gives (100-150, 50-81) =
				// (-50,-31), which the checks below clamp to (0,0).
				Point pt = new Point(OpenLocation.Value.X - (Width / 3), OpenLocation.Value.Y - Height / 4);
				if (pt.X < 0) pt.X = 0;
				if (pt.Y < 0) pt.Y = 0;
				// The right and bottom clamps use primary-screen bounds measured from the origin,
				// so the form is kept on the primary screen.
				if (pt.X + Width > screenSize.Width) pt.X = screenSize.Width - Width;
				if (pt.Y + Height > screenSize.Height) pt.Y = screenSize.Height - Height;
				this.Location = pt;
			}
			ExpressionEditor.Focus();

			// Applies a theme that arrived while the form was hidden.
			if (_bChanged == true)
				_refreshTheme();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _container != null)
			{
				_container.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lanmeTia1 = new C1.Win.ExpressionEditor.LanmeTia(_forFilter);
			this.splitter1 = new Splitter();
			this.panel1 = new Panel();
			this.button3 = new Button();
			this.button2 = new Button();
			this.button1 = new Button();
			this.splitter2 = new Splitter();
			this.lanmeTiaPanel1 = new LanmeTiaPanel(_forFilter);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lanmeTia1
			// 
			this.lanmeTia1.DataSource = null;
			this.lanmeTia1.Dock = DockStyle.Top;
			this.lanmeTia1.Location = new Point(0, 0);
			this.lanmeTia1.Name = "lanmeTia1";
			this.lanmeTia1.Size = new Size(420, 60);
			this.lanmeTia1.TabIndex = 0;
			this.lanmeTia1.Text = "lanmeTia1";
			// 
			// splitter1
			// 
			this.splitter1.Dock = DockStyle.Top;
			this.splitter1.Location = new Point(0, 60);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new Size(420, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 250);
			this.panel1.MinimumSize = new Size(0, 36);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(436, 36);
			this.panel1.TabIndex = 2;
			this.panel1.TabStop = false;
			// 
			// button3
			// 
			this.button3.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.button3.FlatStyle = FlatStyle.Flat;
			this.button3.Location = new Point(196, 9);
			this.button3.Name = "button3";
			this.button3.Size = new Size(75, 23);
			this.button3.TabIndex = 2;
			this.button3.Text = DesignStrings.Apply;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new EventHandler(this.c1Button1_Click);
			// 
			// button2
			// 
			this.button2.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.button2.FlatStyle = FlatStyle.Flat;
			this.button2.Location = new Point(358, 9);
			this.button2.Name = "button2";
			this.button2.Size = new Size(75, 23);
			this.button2.TabIndex = 1;
			this.button2.Text = DesignStrings.Cancel;
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new EventHandler(this.c1Btn_cancelButton_Click);
			// 
			// button1
			// 
			this.button1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.button1.FlatStyle = FlatStyle.Flat;
			this.button1.Location = new Point(277, 9);
			this.button1.Name = "button1";
			this.button1.Size = new Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = DesignStrings.OK;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.c1btn_okButton_Click);
			// 
			// splitter2
			// 
			this.splitter2.Dock = DockStyle.Bottom;
			this.splitter2.Enabled = false;
			this.splitter2.Location = new Point(0, 247);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new Size(420, 3);
			this.splitter2.TabIndex = 3;
			this.splitter2.TabStop = false;
			// 
			// lanmeTiaPanel1
			// 
			this.lanmeTiaPanel1.Dock = DockStyle.Fill;
			this.lanmeTiaPanel1.ExpressionEditor = this.lanmeTia1;
			this.lanmeTiaPanel1.Location = new Point(0, 63);
			this.lanmeTiaPanel1.Name = "lanmeTiaPanel1";
			this.lanmeTiaPanel1.Size = new Size(420, 184);
			this.lanmeTiaPanel1.TabIndex = 4;
			this.lanmeTiaPanel1.Text = "lanmeTiaPanel1";
			// 
			// ExpressionEditorForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(420, 286);
			this.Controls.Add(this.lanmeTiaPanel1);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.lanmeTia1);
			this.MinimumSize = new Size(450, 325);
			this.Name = "ExpressionEditorForm";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
