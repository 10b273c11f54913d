using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;
using System.ComponentModel;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="ExpressionEditorTheme"/> represents style containing display attributes that determine the appearance of element on the screen.
    ///</summary>
    public class ExpressionEditorTheme : C1.Win.Themes.BaseStyle
    {
        /// <summary>
        /// Creates a new <see cref="ExpressionEditorTheme"/> using prototype.
        /// </summary>
        /// <param name="prototype"></param>
        public ExpressionEditorTheme(ExpressionEditorTheme prototype) : this((ExpressionEditorThemeProvider)prototype.ThemeProvider)
        {
            // The base class copies the values over the defaults that the provider constructor
            // created.
            Copy(prototype);
        }
        /// <summary>
        /// Creates theme with provider.
        /// </summary>
        /// <param name="provider"></param>
        internal ExpressionEditorTheme(ExpressionEditorThemeProvider provider) : base(provider, null)
        {
            // Root names the location the theme provider uses for this theme's styles. The nested
            // styles are created here, so every getter below returns a non-null object unless a
            // setter assigns null.
            this.Root = "LanmeTia\\LanmeTiaStyles";
            this.SyntaxStyles = new SyntaxStyles();
            Popup = new PopupStyle();
            PopupItem = new PopupItemStyle();
            Editor = new EditorStyle();
            ErrorBar = new ErrorBarStyle();
            Tooltip = new TooltipStyle();
        }

        ///<summary>
        /// Gets or sets SyntaxStyle object contains colors that determine the highlighting of syntax.
        ///</summary>
        [C1Description("ExpressionEditorTheme.SyntaxStyle", "Gets or sets SyntaxStyle object contains colors that determine the highlighting of syntax.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SyntaxStyles SyntaxStyles
        {
            // The setter replaces the whole object. The Reset methods instead restore the current
            // object in place.
            get { return (SyntaxStyles)GetProperty("SyntaxStyles"); }
            set { SetProperty(value, "SyntaxStyles"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="SyntaxStyles"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>SyntaxStyles</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeSyntaxStyles() { return !SyntaxStyles.IsDefault; }
        /// <summary>
        /// Restores the current syntax colours in place rather than creating a new object.
        /// </summary>
        internal void ResetSyntaxStyle() { SyntaxStyles.Reset(); }

        ///<summary>
        /// Gets or sets style contains display attributes that determine the appearance of popup element on the screen.
        ///</summary>
        [C1Description("ExpressionEditorTheme.Popup", "Gets or sets style contains display attributes that determine the appearance of popup element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PopupStyle Popup
        {
            // The setter replaces the whole object. ResetPopup restores the current one in place.
            get { return (PopupStyle)GetProperty("Popup"); }
            set { SetProperty(value, "Popup"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Popup"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Popup</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializePopup() { return !Popup.IsDefault; }
        internal void ResetPopup() { Popup.Reset(); }

        ///<summary>
        /// Gets or sets style contains display attributes that determine the appearance of popup item element on the screen.
        ///</summary>
        [C1Description("ExpressionEditorTheme.PopupItem", "Gets or sets style contains display attributes that determine the appearance of popup item element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PopupItemStyle PopupItem
        {
            // The setter replaces the whole object. ResetPopupItem restores the current one in
            // place.
            get { return (PopupItemStyle)GetProperty("PopupItem"); }
            set { SetProperty(value, "PopupItem"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="PopupItem"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>PopupItem</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializePopupItem() { return !PopupItem.IsDefault; }
        internal void ResetPopupItem() { PopupItem.Reset(); }

        ///<summary>
        /// Gets or sets style contains display attributes that determine the appearance of text editor element on the screen.
        ///</summary>
        [C1Description("ExpressionEditorTheme.Operands", "Gets or sets style contains display attributes that determine the appearance of text editor element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditorStyle Editor
        {
            // The setter replaces the whole object. ResetEditor restores the current one in place.
            get { return (EditorStyle)GetProperty("Editor"); }
            set { SetProperty(value, "Editor"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Editor"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Editor</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeEditor() { return !Editor.IsDefault; }
        internal void ResetEditor() { Editor.Reset(); }

        ///<summary>
        /// Gets or sets style contains display attributes that determine the appearance of error bar element on the screen.
        ///</summary>
        [C1Description("ExpressionEditorTheme.Operands", "Gets or sets style contains display attributes that determine the appearance of error bar element on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ErrorBarStyle ErrorBar
        {
            // The setter replaces the whole object. ResetErrorBar restores the current one in
            // place.
            get { return (ErrorBarStyle)GetProperty("ErrorBar"); }
            set { SetProperty(value, "ErrorBar"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="ErrorBar"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>ErrorBar</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeErrorBar() { return !ErrorBar.IsDefault; }
        internal void ResetErrorBar() { ErrorBar.Reset(); }

        ///<summary>
        /// Gets or sets style contains display attributes that determine the appearance of tooltip on the screen.
        ///</summary>
        [C1Description("ExpressionEditorTheme.Operands", "Gets or sets style contains display attributes that determine the appearance of tooltip on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TooltipStyle Tooltip
        {
            // The setter replaces the whole object. ResetTooltip restores the current one in
            // place.
            get { return (TooltipStyle)GetProperty("Tooltip"); }
            set { SetProperty(value, "Tooltip"); }
        }

        ///<summary>
        /// Indicates whether the <see cref="Tooltip"/> member
        /// should be persisted.
        ///</summary>
        ///<returns>False if the <b>Tooltip</b> should not be serialized, otherwise True.</returns>
        internal bool ShouldSerializeTooltip() { return !Tooltip.IsDefault; }
        internal void ResetTooltip() { Tooltip.Reset(); }
    }
}
