using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager.Model;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes.Shared;

namespace C1.Win.RulesManager
{
    /// <summary>
    /// Lists conditional-formatting rules, edits them and applies them to the views it is attached to
    /// (<see cref="C1.Win.CoditionalFormatting.IFormattableView"/>).
    /// </summary>
    public class C1RulesManager : Control, IC1ThemeControl
    {
        /// <summary>
        /// Corners of the control's outline, set from the common style.
        /// </summary>
        internal Corners _cornerStyle;
        private readonly FormattingRuleManager _engine;
        private readonly RulesManagerPanel _panel;
        private readonly RulesView _view;
        private readonly RulesManagerThemeProvider _themeSource;
        private readonly ThemeStyleBinder _binder;

        public C1RulesManager()
        {
            _engine = new FormattingRuleManager();
            _panel = new RulesManagerPanel(_engine);
            _view = new RulesView
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                ScrollBars = ScrollBars.Vertical,
                HandleElementFocus = true,
                Element = _panel
            };
            Controls.Add(_view);
            _themeSource = new RulesManagerThemeProvider(this);
            _binder = new ThemeStyleBinder(_engine, _panel, _themeSource);
        }

        /// <summary>
        /// The rules, in the order they are applied.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RuleCollection Rules => _engine.Rules;

        /// <summary>
        /// What the rules manager shows and lets the user change.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IViewOptions Options
        {
            get => _panel.Options;
            set => _panel.Options = value;
        }

        /// <summary>
        /// The styles the rules manager is drawn with.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RulesManagerStyles Styles => (RulesManagerStyles)_themeSource.CurrentTheme;

        /// <summary>
        /// Applies the rules to a view (an <see cref="C1.Win.CoditionalFormatting.IFormattableView"/>).
        /// </summary>
        public void Attach(object view)
        {
            if (_engine.CanAttach(view))
                _engine.Attach(view);
        }

        /// <summary>
        /// Stops applying the rules to a view.
        /// </summary>
        public void Detach(object view)
        {
            _engine.Detach(view);
        }

        /// <summary>
        /// Clips the control to the rounded outline of its corner style.
        /// </summary>
        internal void ApplyCornerStyle()
        {
            Region old = Region;
            if (_cornerStyle.IsEmpty || ClientSize.Width <= 0 || ClientSize.Height <= 0)
                Region = null;
            else
                using (var path = DrawUtil.CreatePath(_cornerStyle, RightToLeft == RightToLeft.Yes, ClientRectangle))
                    Region = new Region(path);
            old?.Dispose();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyCornerStyle();
        }

        void IC1ThemeControl.ThemeChanged(object theme)
        {
            _themeSource.ApplyTheme(theme);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _binder.Dispose();
                _panel.Dispose();
                _engine.Dispose();
                _themeSource.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
