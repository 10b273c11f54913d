/*
 * Builds the default style tree for the filter editor: it creates a FilterEditorTheme and fills it
 * from the Common, Control, Button, HotItem and CheckBox groups of ThemeDefinitions.Default, mixed
 * with fixed colors and sizes. CreateEmptyTheme sets the shared line and background settings
 * itself, then passes the new theme to four static helpers, one each for combination nodes,
 * operation nodes, value editors and check boxes. Each helper writes only to its own branch of the
 * theme and reads only the definition groups it is given.
 */
using C1.Framework;
using C1.Win.DataFilter.Styles;
using C1.Win.Themes;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#nullable disable

/// <summary>
/// A theme provider that is used to create empty theme.
/// </summary>
internal class FilterEditorThemeProvider : BaseThemeProvider
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FilterEditorThemeProvider" /> class.
    /// </summary>
    /// <param name="owner">
    /// The owner control that is used to initialize the current instance.
    /// </param>
    public FilterEditorThemeProvider(Control owner) : base(owner)
    {
    }

    /// <summary>
    /// Returns newly created instance of an empty theme.
    /// </summary>
    /// <returns>
    /// The <see cref="C1.Win.DataFilter.Styles.FilterEditorTheme"/> object.
    /// </returns>
    protected override BaseStyle CreateEmptyTheme()
    {
        // The theme is created with this provider as its owner; every helper below writes into
        // this single instance, which is then returned.
        var skinTheme = new FilterEditorTheme(this);
        // Control is passed to all four helpers, HotItem to both node helpers, Button only to the
        // editor helper and CheckBox only to the check box helper.
        var commonStyles = ThemeDefinitions.Default.Common;
        var controlStyles = ThemeDefinitions.Default.Control;
        var buttonStyles = ThemeDefinitions.Default.Button;
        var hotItemStyles = ThemeDefinitions.Default.HotItem;
        var checkBoxStyles = ThemeDefinitions.Default.CheckBox;

        var common = skinTheme.Common;
        // Line color, width and dash pattern are fixed values, not taken from the definitions, and
        // ShowLines starts as false.
        common.LinesColor = Color.Black;
        common.LinesWidth = 1;
        common.LinesStyle = DashStyle.Dot;
        common.ShowLines = false;
        // Common is read only here; the theme-wide brush and back color come from it, while every
        // other group feeds one of the helpers.
        common.CopyBackgroundBrushFrom(commonStyles.BackgroundBrush);
        common.BackColor = commonStyles.BackColor;

        // The node helpers name their parameters after operation nodes and hot icon editors, but
        // they receive the Control and HotItem definitions.
        InitializeCombinationNodeStyles(skinTheme, controlStyles, hotItemStyles);
        InitializeOperationNodeStyles(skinTheme, controlStyles, hotItemStyles);
        // editorStyles receives the Control group and arrowStyles receives the Button group, so
        // the drop-down arrow takes its colors from button definitions.
        InitializeEditorStyles(skinTheme, controlStyles, buttonStyles);
        // glyphStyles receives the Control group, so the glyph states are colored from Control
        // definitions while only the outer check box uses the CheckBox group.
        InitializeCheckBoxStyles(skinTheme, controlStyles, checkBoxStyles);

        return skinTheme;
    }

    /// <summary>
    /// The outer check box takes its brush, colors and margins from checkBoxStyles. The Checked,
    /// Unchecked and Indeterminate glyph states, and their Hot and Pressed variants, all read the
    /// same glyphStyles values. The three states therefore start out identical here and differ only
    /// if they are changed later.
    /// </summary>
    private static void InitializeCheckBoxStyles(FilterEditorTheme skinTheme, ThemeElementStyles glyphStyles,
        ThemeElementStyles checkBoxStyles)
    {
        var checkbox = skinTheme.CheckBox;
        checkbox.CopyBackgroundBrushFrom(checkBoxStyles.BackgroundBrush);
        checkbox.BackColor = checkBoxStyles.BackColor;
        // Border is forced to zero instead of being copied, unlike the editor, which gets a border
        // of one; the border color is still copied.
        checkbox.Border = new Thickness(0);
        checkbox.BorderColor = checkBoxStyles.BorderColor;
        // The definition margins are explicitly converted to Thickness; the padding on the next
        // line is a fixed value instead.
        checkbox.Margins = (Thickness)checkBoxStyles.Margins;
        checkbox.Padding = new Thickness(4, 2);
        checkbox.ForeColor = checkBoxStyles.ForeColor;

        // The glyph container gets only margins and padding; its colors are set on each state
        // below.
        var glyph = checkbox.Glyph;
        glyph.Margins = (Thickness)glyphStyles.Margins;
        glyph.Padding = (Thickness)glyphStyles.Padding;

        var cheked = glyph.Checked;
        cheked.CopyBackgroundBrushFrom(glyphStyles.BackgroundBrush);
        cheked.BackColor = glyphStyles.BackColor;
        cheked.BorderColor = glyphStyles.BorderColor;
        cheked.Margins = (Thickness)glyphStyles.Margins;
        cheked.Padding = (Thickness)glyphStyles.Padding;
        cheked.ForeColor = glyphStyles.ForeColor;

        // Hot and Pressed substyles receive only the brush and colors; margins and padding are
        // assigned only on the parent state.
        var checkedHot = cheked.Hot;
        checkedHot.CopyBackgroundBrushFrom(glyphStyles.Hot.BackgroundBrush);
        checkedHot.BackColor = glyphStyles.Hot.BackColor;
        checkedHot.BorderColor = glyphStyles.Hot.BorderColor;
        checkedHot.ForeColor = glyphStyles.Hot.ForeColor;

        var checkedPressed = cheked.Pressed;
        checkedPressed.CopyBackgroundBrushFrom(glyphStyles.Pressed.BackgroundBrush);
        checkedPressed.BackColor = glyphStyles.Pressed.BackColor;
        checkedPressed.BorderColor = glyphStyles.Pressed.BorderColor;
        checkedPressed.ForeColor = glyphStyles.Pressed.ForeColor;

        // Same values as the Checked state, taken from the same glyphStyles source.
        var uncheckedStyle = glyph.Unchecked;
        uncheckedStyle.CopyBackgroundBrushFrom(glyphStyles.BackgroundBrush);
        uncheckedStyle.BackColor = glyphStyles.BackColor;
        uncheckedStyle.BorderColor = glyphStyles.BorderColor;
        uncheckedStyle.Margins = (Thickness)glyphStyles.Margins;
        uncheckedStyle.Padding = (Thickness)glyphStyles.Padding;
        uncheckedStyle.ForeColor = glyphStyles.ForeColor;

        var uncheckedHot = uncheckedStyle.Hot;
        uncheckedHot.CopyBackgroundBrushFrom(glyphStyles.Hot.BackgroundBrush);
        uncheckedHot.BackColor = glyphStyles.Hot.BackColor;
        uncheckedHot.BorderColor = glyphStyles.Hot.BorderColor;
        uncheckedHot.ForeColor = glyphStyles.Hot.ForeColor;

        var uncheckedPressed = uncheckedStyle.Pressed;
        uncheckedPressed.CopyBackgroundBrushFrom(glyphStyles.Pressed.BackgroundBrush);
        uncheckedPressed.BackColor = glyphStyles.Pressed.BackColor;
        uncheckedPressed.BorderColor = glyphStyles.Pressed.BorderColor;
        uncheckedPressed.ForeColor = glyphStyles.Pressed.ForeColor;

        // Indeterminate repeats the Checked and Unchecked settings, including its Hot and Pressed
        // colors.
        var indeterminate = glyph.Indeterminate;
        indeterminate.CopyBackgroundBrushFrom(glyphStyles.BackgroundBrush);
        indeterminate.BackColor = glyphStyles.BackColor;
        indeterminate.BorderColor = glyphStyles.BorderColor;
        indeterminate.Margins = (Thickness)glyphStyles.Margins;
        indeterminate.Padding = (Thickness)glyphStyles.Padding;
        indeterminate.ForeColor = glyphStyles.ForeColor;

        var inedeterminateHot = indeterminate.Hot;
        inedeterminateHot.CopyBackgroundBrushFrom(glyphStyles.Hot.BackgroundBrush);
        inedeterminateHot.BackColor = glyphStyles.Hot.BackColor;
        inedeterminateHot.BorderColor = glyphStyles.Hot.BorderColor;
        inedeterminateHot.ForeColor = glyphStyles.Hot.ForeColor;

        var inedeterminatePressed = indeterminate.Pressed;
        inedeterminatePressed.CopyBackgroundBrushFrom(glyphStyles.Pressed.BackgroundBrush);
        inedeterminatePressed.BackColor = glyphStyles.Pressed.BackColor;
        inedeterminatePressed.BorderColor = glyphStyles.Pressed.BorderColor;
        inedeterminatePressed.ForeColor = glyphStyles.Pressed.ForeColor;
    }

    /// <summary>
    /// Sets up both drop-down lists of an operation node in the same way. The opened drop-down and
    /// its items use the first group, and hovered items use the second. The closed list face stays
    /// transparent, and only its text color changes on hover. The remove and drag glyphs use fixed
    /// colors.
    /// </summary>
    private static void InitializeOperationNodeStyles(FilterEditorTheme skinTheme,
        ThemeElementStyles operationNodeColorsOptions, ThemeElementStyles icoEditorHotColorsOptions)
    {
        var operationNode = skinTheme.OperationNode;
        // Same node margin as the combination node, so both node kinds are spaced alike.
        operationNode.Margins = new Thickness(0, 1);

        var propertyList = operationNode.PropertyList;
        // DropDown colors apply to the opened list panel and are separate from the list face
        // colors set further down.
        propertyList.DropDownBackColor = operationNodeColorsOptions.BackColor;
        propertyList.DropDownBorderColor = operationNodeColorsOptions.BorderColor;

        var propertyListItems = propertyList.Items;

        propertyListItems.CopyBackgroundBrushFrom(operationNodeColorsOptions.BackgroundBrush);
        propertyListItems.BackColor = operationNodeColorsOptions.BackColor;
        propertyListItems.ForeColor = operationNodeColorsOptions.ForeColor;
        // Property items get zero margins and padding, whereas operation items below leave both
        // untouched.
        propertyListItems.Margins = new Thickness(0);
        propertyListItems.Padding = new Thickness(0);

        var propertyListItemsHot = propertyListItems.Hot;
        propertyListItemsHot.CopyBackgroundBrushFrom(icoEditorHotColorsOptions.BackgroundBrush);
        propertyListItemsHot.BackColor = icoEditorHotColorsOptions.BackColor;
        propertyListItemsHot.ForeColor = icoEditorHotColorsOptions.ForeColor;

        // The list face is transparent in both normal and hot states, so the node background shows
        // through and only the text color marks the hover.
        propertyList.BackColor = Color.Transparent;
        propertyList.BorderColor = Color.Transparent;
        propertyList.ForeColor = operationNodeColorsOptions.ForeColor;

        var propertyListHot = propertyList.Hot;
        propertyListHot.BackColor = Color.Transparent;
        propertyListHot.BorderColor = Color.Transparent;
        // SystemColors.Highlight follows the operating system color scheme instead of
        // ThemeDefinitions.
        propertyListHot.ForeColor = SystemColors.Highlight;

        var operationList = operationNode.OperationList;
        operationList.DropDownBackColor = operationNodeColorsOptions.BackColor;
        operationList.DropDownBorderColor = operationNodeColorsOptions.BorderColor;

        var operationItems = operationList.Items;
        operationItems.CopyBackgroundBrushFrom(operationNodeColorsOptions.BackgroundBrush);
        operationItems.BackColor = operationNodeColorsOptions.BackColor;
        operationItems.ForeColor = operationNodeColorsOptions.ForeColor;

        var operationItemsHot = operationItems.Hot;
        operationItemsHot.CopyBackgroundBrushFrom(icoEditorHotColorsOptions.BackgroundBrush);
        operationItemsHot.BackColor = icoEditorHotColorsOptions.BackColor;
        operationItemsHot.ForeColor = icoEditorHotColorsOptions.ForeColor;

        operationList.BackColor = Color.Transparent;
        operationList.BorderColor = Color.Transparent;
        operationList.ForeColor = operationNodeColorsOptions.ForeColor;

        var operationListHot = operationList.Hot;
        operationListHot.BackColor = Color.Transparent;
        operationListHot.BorderColor = Color.Transparent;
        operationListHot.ForeColor = icoEditorHotColorsOptions.BackColor;

        // Both glyphs are black normally and switch to the system highlight color when hot or
        // pressed; their border stays transparent in all three states.
        var removeGlyph = operationNode.RemoveGlyph;
        removeGlyph.ForeColor = Color.Black;
        removeGlyph.BorderColor = Color.Transparent;

        var removeGlyphHot = removeGlyph.Hot;
        removeGlyphHot.ForeColor = SystemColors.Highlight;
        removeGlyphHot.BorderColor = Color.Transparent;

        var removeGlyphPressed = removeGlyph.Pressed;
        removeGlyphPressed.ForeColor = SystemColors.Highlight;
        removeGlyphPressed.BorderColor = Color.Transparent;

        var dragGlyph = operationNode.DragGlyph;
        dragGlyph.ForeColor = Color.Black;
        dragGlyph.BorderColor = Color.Transparent;

        var dragGlyphHot = dragGlyph.Hot;
        dragGlyphHot.ForeColor = SystemColors.Highlight;
        dragGlyphHot.BorderColor = Color.Transparent;

        var dragGlyphPressed = dragGlyph.Pressed;
        dragGlyphPressed.ForeColor = SystemColors.Highlight;
        dragGlyphPressed.BorderColor = Color.Transparent;
    }

    /// <summary>
    /// Editor states are mapped one to one from the definition states, except Selected. The arrow
    /// copies its brush, colors, margins and padding from arrowStyles but uses fixed foreground
    /// colors.
    /// </summary>
    private static void InitializeEditorStyles(FilterEditorTheme skinTheme, ThemeElementStyles editorStyles,
        ThemeElementStyles arrowStyles)
    {
        var editor = skinTheme.Editor;
        editor.CopyBackgroundBrushFrom(editorStyles.BackgroundBrush);
        editor.BackColor = editorStyles.BackColor;
        // Border thickness and padding are fixed here, while border color and margins come from
        // the definitions.
        editor.Border = new Thickness(1);
        editor.BorderColor = editorStyles.BorderColor;
        editor.Margins = (Thickness)editorStyles.Margins;
        editor.Padding = new Thickness(2);
        editor.ForeColor = editorStyles.ForeColor;

        var hot = editor.Hot;
        hot.CopyBackgroundBrushFrom(editorStyles.Hot.BackgroundBrush);
        hot.BackColor = editorStyles.Hot.BackColor;
        hot.BorderColor = editorStyles.Hot.BorderColor;
        hot.ForeColor = editorStyles.Hot.ForeColor;

        var selected = editor.Selected;
        // Selected reads the Pressed definitions, because the definition group supplies Hot,
        // Pressed, HotSelected and Disabled states.
        selected.CopyBackgroundBrushFrom(editorStyles.Pressed.BackgroundBrush);
        selected.BackColor = editorStyles.Pressed.BackColor;
        selected.BorderColor = editorStyles.Pressed.BorderColor;
        selected.ForeColor = editorStyles.Pressed.ForeColor;

        var hotSelected = editor.HotSelected;
        hotSelected.CopyBackgroundBrushFrom(editorStyles.HotSelected.BackgroundBrush);
        hotSelected.BackColor = editorStyles.HotSelected.BackColor;
        hotSelected.BorderColor = editorStyles.HotSelected.BorderColor;
        hotSelected.ForeColor = editorStyles.HotSelected.ForeColor;

        var disabled = editor.Disabled;
        disabled.CopyBackgroundBrushFrom(editorStyles.Disabled.BackgroundBrush);
        disabled.BackColor = editorStyles.Disabled.BackColor;
        disabled.BorderColor = editorStyles.Disabled.BorderColor;
        disabled.ForeColor = editorStyles.Disabled.ForeColor;

        var arrow = editor.Arrow;
        arrow.CopyBackgroundBrushFrom(arrowStyles.BackgroundBrush);
        arrow.BackColor = arrowStyles.BackColor;
        arrow.BorderColor = arrowStyles.BorderColor;
        arrow.Margins = (Thickness)arrowStyles.Margins;
        arrow.Padding = (Thickness)arrowStyles.Padding;
        // FromArgb with three arguments yields an opaque dark grey; the hot and pressed arrow
        // foregrounds below switch to black.
        arrow.ForeColor = Color.FromArgb(68, 68, 68);

        var arrowHot = arrow.Hot;
        arrowHot.CopyBackgroundBrushFrom(arrowStyles.Hot.BackgroundBrush);
        arrowHot.BackColor = arrowStyles.Hot.BackColor;
        arrowHot.BorderColor = arrowStyles.Hot.BorderColor;
        arrowHot.ForeColor = Color.Black;

        var arrowPressed = arrow.Pressed;
        arrowPressed.CopyBackgroundBrushFrom(arrowStyles.Pressed.BackgroundBrush);
        arrowPressed.BackColor = arrowStyles.Pressed.BackColor;
        arrowPressed.BorderColor = arrowStyles.Pressed.BorderColor;
        arrowPressed.ForeColor = Color.Black;
    }

    /// <summary>
    /// Follows the same list pattern as the operation node for both the combination list and the
    /// new-expression list: drop-down and items from the first group, hovered items from the
    /// second, and a transparent list face. The node also gets its own back color.
    /// </summary>
    private static void InitializeCombinationNodeStyles(FilterEditorTheme skinTheme,
        ThemeElementStyles operationNodeColorsOptions,
        ThemeElementStyles icoEditorHotColorsOptions)
    {
        var combinationNode = skinTheme.CombinationNode;
        combinationNode.Margins = new Thickness(0, 1);
        // The node background is a system color, so it follows the operating system scheme rather
        // than any definition group.
        combinationNode.BackColor = SystemColors.GradientInactiveCaption;

        var combinationList = combinationNode.CombinationList;
        combinationList.DropDownBackColor = operationNodeColorsOptions.BackColor;
        combinationList.DropDownBorderColor = operationNodeColorsOptions.BorderColor;

        var combinationItems = combinationList.Items;
        combinationItems.CopyBackgroundBrushFrom(operationNodeColorsOptions.BackgroundBrush);
        combinationItems.BackColor = operationNodeColorsOptions.BackColor;
        combinationItems.ForeColor = operationNodeColorsOptions.ForeColor;

        var combinationItemsHot = combinationItems.Hot;
        combinationItemsHot.CopyBackgroundBrushFrom(icoEditorHotColorsOptions.BackgroundBrush);
        combinationItemsHot.BackColor = icoEditorHotColorsOptions.BackColor;
        combinationItemsHot.ForeColor = icoEditorHotColorsOptions.ForeColor;

        combinationList.BackColor = Color.Transparent;
        combinationList.BorderColor = Color.Transparent;
        combinationList.ForeColor = operationNodeColorsOptions.ForeColor;

        var combinationListHot = combinationList.Hot;
        combinationListHot.BackColor = Color.Transparent;
        combinationListHot.BorderColor = Color.Transparent;
        combinationListHot.ForeColor = SystemColors.Highlight;

        var newExpressionList = combinationNode.NewExpressionList;
        newExpressionList.DropDownBackColor = operationNodeColorsOptions.BackColor;
        newExpressionList.DropDownBorderColor = operationNodeColorsOptions.BorderColor;

        var newExpressionItems = newExpressionList.Items;
        newExpressionItems.CopyBackgroundBrushFrom(operationNodeColorsOptions.BackgroundBrush);
        newExpressionItems.BackColor = operationNodeColorsOptions.BackColor;
        newExpressionItems.ForeColor = operationNodeColorsOptions.ForeColor;

        var newExpressionItemsHot = newExpressionItems.Hot;
        newExpressionItemsHot.CopyBackgroundBrushFrom(icoEditorHotColorsOptions.BackgroundBrush);
        newExpressionItemsHot.BackColor = icoEditorHotColorsOptions.BackColor;
        newExpressionItemsHot.ForeColor = icoEditorHotColorsOptions.ForeColor;

        newExpressionList.BackColor = Color.Transparent;
        newExpressionList.BorderColor = Color.Transparent;
        // The new-expression list text is fixed black, while the combination list above uses the
        // Control foreground color.
        newExpressionList.ForeColor = Color.Black;
        // This is the only drop-down list in either node helper that is given a margin of its own.
        newExpressionList.Margins = new Thickness(6, 0, 0, 0);

        var newExpressionListHot = newExpressionList.Hot;
        newExpressionListHot.BackColor = Color.Transparent;
        newExpressionListHot.BorderColor = Color.Transparent;
        newExpressionListHot.ForeColor = SystemColors.Highlight;

        // The remove and drag glyphs repeat the operation-node settings exactly: black normally,
        // system highlight when hot or pressed, and a transparent border throughout.
        var removeGlyph = combinationNode.RemoveGlyph;
        removeGlyph.ForeColor = Color.Black;
        removeGlyph.BorderColor = Color.Transparent;

        var removeGlyphHot = removeGlyph.Hot;
        removeGlyphHot.ForeColor = SystemColors.Highlight;
        removeGlyphHot.BorderColor = Color.Transparent;

        var removeGlyphPressed = removeGlyph.Pressed;
        removeGlyphPressed.ForeColor = SystemColors.Highlight;
        removeGlyphPressed.BorderColor = Color.Transparent;

        var dragGlyph = combinationNode.DragGlyph;
        dragGlyph.ForeColor = Color.Black;
        dragGlyph.BorderColor = Color.Transparent;

        var dragGlyphHot = dragGlyph.Hot;
        dragGlyphHot.ForeColor = SystemColors.Highlight;
        dragGlyphHot.BorderColor = Color.Transparent;

        var dragGlyphPressed = dragGlyph.Pressed;
        dragGlyphPressed.ForeColor = SystemColors.Highlight;
        dragGlyphPressed.BorderColor = Color.Transparent;
    }
}
