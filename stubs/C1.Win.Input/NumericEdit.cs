// Stand-in for the input library's numeric editor settings (C1.Win.Input): post-validation of a parsed
// value (PostValidation, PostValidationType, PostValidationEventArgs with its ErrorInfo) and the
// numeric editor's styles (C1.Win.Input.Styles.NumericEditStyles: the font, box and state colours of
// C1NumericEdit, kept in its EditorStyles). Written from the parts' callers.
using System;
using System.Drawing;
using C1.Framework;

namespace C1.Win.Input
{
    public enum PostValidationType { None, Rules }

    /// <summary>How a parsed value is checked.</summary>
    public class PostValidation
    {
        public PostValidationType Validation { get; set; }
    }

    /// <summary>A parsed value under check: clear Succeeded to reject it, ErrorInfo says what follows.</summary>
    public class PostValidationEventArgs : EventArgs
    {
        public PostValidationEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
        public bool Succeeded { get; set; } = true;
        public ErrorInfo ErrorInfo { get; } = new ErrorInfo();
    }
}

namespace C1.Win.Input.Styles
{
    /// <summary>The styles of a C1NumericEdit: its EditorStyles under the numeric editor's names; a
    /// state set here has its colours copied into the editor's state.</summary>
    public class NumericEditStyles
    {
        readonly EditorStyles _styles;

        internal NumericEditStyles(EditorStyles styles)
        {
            _styles = styles;
        }

        public Font Font { get => _styles.Font; set => _styles.Font = value; }
        public Thickness Border { get => _styles.Border; set => _styles.Border = value; }
        public Thickness Padding { get => _styles.Padding; set => _styles.Padding = value; }
        public Thickness Margins { get => _styles.Margins; set => _styles.Margins = value; }
        public StateColors Default { get => _styles.Default; set => Copy(value, _styles.Default); }
        public StateColors Hot { get => _styles.Hot; set => Copy(value, _styles.Hot); }
        public StateColors Focused { get => _styles.Focused; set => Copy(value, _styles.Focused); }
        public StateColors Disabled { get => _styles.Disabled; set => Copy(value, _styles.Disabled); }
        /// <summary>Colours of a read-only editor (kept; C1NumericEdit shows no read-only state).</summary>
        public StateColors Readonly { get; set; } = new StateColors();

        public EditorButtonColors Button
        {
            get => _styles.Button;
            set
            {
                var b = _styles.Button;
                Copy(value.Default, b.Default);
                Copy(value.Hot, b.Hot);
                Copy(value.Pressed, b.Pressed);
                Copy(value.HotPressed, b.HotPressed);
                Copy(value.Disabled, b.Disabled);
            }
        }

        static void Copy(StateColors from, StateColors to)
        {
            to.BackColor = from.BackColor;
            to.BorderColor = from.BorderColor;
            to.ForeColor = from.ForeColor;
        }
    }
}
