/*
 * Base for parameter editors hosted in the pane's input panel. BuildComponents adds a prompt
 * label, an optional Null checkbox, the subclass control, an error label and a separator, in that
 * order; Definition and Pane must be set first. RefreshFromParameter pushes Definition into the
 * control. Edits flow through OnValueChanged, TryCommit and Validate, then ShowError or
 * ClearError, then CommitControlValue, which calls ReadControlValue or writes null. After a
 * successful commit, OnValueChanged calls Pane.ValidateEditors. ValueCleared and the Null checkbox
 * decide whether null or the control's value is written.
 */
using System;
using C1.Win.InputPanel;

namespace C1.Win.FlexViewer
{
    internal abstract class ParameterEditor
    {
        protected Document.Parameter Definition;
        protected C1FlexViewerPane Pane;
        /// <summary>
        /// True while the Null checkbox is checked; kept in step by RefreshFromParameter,
        /// CommitControlValue and OnNullCheckChanged.
        /// </summary>
        protected bool ValueCleared;
        private InputLabel _promptLabel;
        private InputCheckBox _nullCheckBox;
        private InputLabel _errorLabel;
        private InputSeparator _separator;
        private int _width;
        /// <summary>
        /// Measured once, on the first SetWidth call with a checkbox present, then reused.
        /// </summary>
        private int _nullCheckWidth;
        private int _spacing;
        private bool _showSeparator;
        /// <summary>
        /// Set around RefreshOptions so TryCommit refuses commits triggered by events raised during
        /// the refresh.
        /// </summary>
        private bool _refreshing;
        private bool _hasError;

        internal Document.Parameter ParameterModel { get => Definition; set => Definition = value; }
        internal C1FlexViewerPane OwnerPane { get => Pane; set => Pane = value; }
        internal C1InputPanel Panel { get { return Pane.TextInputPanel; } }
        internal bool HasError { get { return _hasError; } }
        internal int Spacing { get => _spacing; set => _spacing = value; }

        /// <summary>
        /// Setting true shows the separator immediately; setting false takes effect only on the
        /// next AddErrorAndSeparator or ClearError.
        /// </summary>
        internal bool ShowSeparator
        {
            get => _showSeparator;
            set
            {
                if (_showSeparator != value)
                {
                    _showSeparator = value;
                    if (value && _separator != null)
                        _separator.Visibility = InputPanel.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The Null checkbox is created only when the parameter is Nullable and this returns true;
        /// it returns false unless a subclass overrides it.
        /// </summary>
        internal virtual bool SupportsNull => false;

        internal abstract void AddComponents(InputComponentCollection components);
        internal abstract void ApplyWidth(int width);
        internal abstract void RefreshOptions();
        internal virtual void SetControlEnabled(bool enabled) { }
        internal abstract void ReadControlValue();
        internal abstract bool HasValue();
        internal abstract bool Validate(ref string error);
        internal abstract void FocusEditor();
        internal virtual void OnRefreshed() { }

        internal void BuildComponents(InputComponentCollection components)
        {
            AddPromptAndNullCheck(components);
            AddComponents(components);
            AddErrorAndSeparator(components);
        }

        internal void AddPromptAndNullCheck(InputComponentCollection components)
        {
            _promptLabel = new InputLabel();
            // Falls back to the parameter name when there is no prompt.
            _promptLabel.Text = Definition.Prompt != null ? Definition.Prompt : Definition.Name;
            components.Add(_promptLabel);

            if (Definition.Nullable && SupportsNull)
            {
                _nullCheckBox = new InputCheckBox();
                _nullCheckBox.Text = Pane.ParameterStrings.NullLabel;
                _nullCheckBox.Click += (sender, e) => OnNullCheckChanged();
                components.Add(_nullCheckBox);
            }

            // BreakType.Row goes on the prompt only when no checkbox follows it on the row.
            if (_nullCheckBox == null)
                _promptLabel.Break = BreakType.Row;
        }

        internal void AddErrorAndSeparator(InputComponentCollection components)
        {
            _errorLabel = new InputLabel();
            _errorLabel.Visibility = Visibility.Hidden;
            _errorLabel.Break = BreakType.Row;
            components.Add(_errorLabel);

            _separator = new InputSeparator();
            components.Add(_separator);
            // Kept collapsed unless ShowSeparator is set; ShowError reveals it while an error is
            // shown.
            if (!ShowSeparator)
                _separator.Visibility = InputPanel.Visibility.Collapsed;
        }

        /// <summary>
        /// Syncs the Null checkbox to whether Definition.Value is null, then rebuilds the control.
        /// RefreshOptions may call CommitControlValue, which resets ValueCleared, so the enable
        /// state uses the value after the refresh.
        /// </summary>
        internal void RefreshFromParameter()
        {
            ValueCleared = false;
            if (_nullCheckBox != null)
            {
                if (Definition.Value == null)
                {
                    _nullCheckBox.Checked = true;
                    ValueCleared = true;
                }
                else
                {
                    _nullCheckBox.Checked = false;
                }
            }

            _refreshing = true;
            RefreshOptions();
            _refreshing = false;

            if (_nullCheckBox != null)
                SetControlEnabled(!ValueCleared);
        }

        /// <summary>
        /// A checked Null box writes null whatever the control shows; otherwise the subclass reads
        /// its control.
        /// </summary>
        internal void CommitControlValue()
        {
            ValueCleared = false;
            if (_nullCheckBox == null || !_nullCheckBox.Checked)
            {
                ReadControlValue();
            }
            else
            {
                ValueCleared = true;
                Definition.Value = null;
            }
        }

        internal void FocusOrScroll()
        {
            // With Null checked, the control is disabled, so focus goes to the checkbox instead.
            if (_nullCheckBox != null && _nullCheckBox.Checked)
                _nullCheckBox.Focus();
            else
            {
                Panel.ScrollIntoView(_promptLabel);
                FocusEditor();
            }
        }

        internal void ResetErrorColor() => _errorLabel.ForeColor = Pane.ParamErrorForeColor;

        internal void ShowError(string message)
        {
            _errorLabel.Text = message;
            _errorLabel.ForeColor = Pane.ParamErrorForeColor;
            _errorLabel.HorizontalAlign = InputContentAlignment.MiddleLeft;
            _errorLabel.Visibility = InputPanel.Visibility.Visible;
            if (!ShowSeparator)
                _separator.Visibility = InputPanel.Visibility.Visible;
            _hasError = true;
        }

        internal void ClearError()
        {
            if (_hasError)
            {
                _errorLabel.Visibility = InputPanel.Visibility.Hidden;
                if (!ShowSeparator)
                    _separator.Visibility = InputPanel.Visibility.Collapsed;
                _hasError = false;
            }
        }

        internal void OnNullCheckChanged()
        {
            // Disables the control while Null is checked, and commits only when HasValue reports a
            // value.
            ValueCleared = _nullCheckBox.Checked;
            SetControlEnabled(!ValueCleared);
            if (HasValue())
                OnValueChanged();
        }

        internal void OnValueChanged()
        {
            InputComponent capturedComponent = Pane.TextInputPanel.GetCapturedComponent();
            // Commits are skipped while the component held by Pane.ApplyButton owns the mouse capture, so
            // pressing it does not trigger a commit.
            if (capturedComponent == null || capturedComponent != Pane.ApplyButton)
            {
                if (TryCommit())
                    Pane.ValidateEditors(this);
            }
        }

        /// <summary>
        /// Returns false during a refresh. Validate is skipped while Null is checked. The message
        /// is shown or cleared whatever the result, and the value is committed whenever Validate
        /// returns true.
        /// </summary>
        internal bool TryCommit()
        {
            if (!_refreshing)
            {
                string errStr = null;
                bool canApply = true;

                if (_nullCheckBox == null || !_nullCheckBox.Checked)
                    canApply = Validate(ref errStr);

                if (errStr != null)
                    ShowError(errStr);
                else
                    ClearError();

                if (canApply)
                {
                    CommitControlValue();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Brings values into comparable form: DBNull becomes null, an object[] is returned as is,
        /// and other arrays or ICollections are copied into a new object[] (int[] {1, 2} becomes
        /// object[] {1, 2}). Scalars are converted by DataType, e.g. "3" for an Integer parameter
        /// becomes Int32 3. A string is neither an Array nor an ICollection, so it reaches the type
        /// conversion.
        /// </summary>
        internal object NormalizeValue(object value)
        {
            if (value != null)
            {
                if (value is DBNull)
                    return null;

                if (value is object[])
                    return value;

                if (value is Array)
                {
                    Array arr = (Array)value;
                    int len = arr.Length;
                    object[] arr2 = new object[len];
                    Array.Copy(arr, arr2, len);
                    return arr2;
                }

                if (value is System.Collections.ICollection)
                {
                    System.Collections.ICollection coll = (System.Collections.ICollection)value;
                    object[] arr2 = new object[coll.Count];
                    coll.CopyTo(arr2, 0);
                    return arr2;
                }

                if (Definition.DataType == Document.ParameterType.Float)
                    return Convert.ToDouble(value);

                if (Definition.DataType == Document.ParameterType.Integer)
                    return Convert.ToInt32(value);
            }
            return value;
        }

        /// <summary>
        /// Does nothing when the width is unchanged. The prompt gets what is left after the
        /// checkbox. For example, checkbox bounds of 130 at ScaleFactor 1.25 give (int)(104 + 0.5)
        /// = 104, plus a ChildSpacing of 4 gives 108, so a width of 300 leaves 192 for the prompt.
        /// </summary>
        internal void SetWidth(int width)
        {
            if (_width != width)
            {
                _width = width;

                if (_nullCheckBox != null && _nullCheckWidth == 0)
                {
                    C1InputPanel panel = Panel;
                    _nullCheckWidth = (int)(panel.GetItemBounds(_nullCheckBox).Width / ScreenMetrics.ScaleFactor + 0.5f);
                    _nullCheckWidth += panel.ChildSpacing.Width;
                }

                _promptLabel.Width = width - _nullCheckWidth;
                _errorLabel.Width = width;
                _separator.Width = width;

                ApplyWidth(width);
            }
        }
    }
}
