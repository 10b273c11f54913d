/*
 * Names the glyphs and value-editor contracts the data filter works with, plus the event arguments
 * through which a handler can supply a condition's editor or hide and rename a listed property.
 * Glyphs numbers its members from zero in declaration order. It then adds aliases that reuse those
 * numbers, so a glyph can be asked for under the name the check box element uses. The event
 * argument classes only carry data: a handler writes Control, Cancel or Name back for the raiser
 * to read.
 */
namespace C1.Win.DataFilter
{
    /// <summary>
    /// The glyphs GlyphCache draws (the operator glyphs are the images of the same names).
    /// </summary>
    public enum Glyphs
    {
        /// <summary>
        /// Implicit values run from AddExpression = 0 upward, so inserting a member anywhere before
        /// LessThanOrEqual shifts every later value, and a number stored elsewhere would then name
        /// a different glyph.
        /// </summary>
        AddExpression, ClearFilter, DragExpression, RemoveExpression, SpinArrowUp, SpinArrowDown,
        /// <summary>
        /// Each check box and radio family comes in fours, ordered plain, Disabled, Hot, Pressed;
        /// CheckBoxChecked is 6, so CheckBoxUnchecked, which starts the third family, is 14.
        /// </summary>
        CheckBoxChecked, CheckBoxCheckedDisabled, CheckBoxCheckedHot, CheckBoxCheckedPressed,
        CheckBoxIndeterminate, CheckBoxIndeterminateDisabled, CheckBoxIndeterminateHot, CheckBoxIndeterminatePressed,
        CheckBoxUnchecked, CheckBoxUncheckedDisabled, CheckBoxUncheckedHot, CheckBoxUncheckedPressed,
        CheckBoxRoundedChecked, CheckBoxRoundedCheckedDisabled, CheckBoxRoundedCheckedHot, CheckBoxRoundedCheckedPressed,
        CheckBoxRoundedIndeterminate, CheckBoxRoundedIndeterminateDisabled, CheckBoxRoundedIndeterminateHot, CheckBoxRoundedIndeterminatePressed,
        CheckBoxRoundedUnchecked, CheckBoxRoundedUncheckedDisabled, CheckBoxRoundedUncheckedHot, CheckBoxRoundedUncheckedPressed,
        RadioChecked, RadioCheckedDisabled, RadioCheckedHot, RadioCheckedPressed,
        RadioUnchecked, RadioUncheckedDisabled, RadioUncheckedHot, RadioUncheckedPressed,
        RadioRoundedChecked, RadioRoundedCheckedDisabled, RadioRoundedCheckedHot, RadioRoundedCheckedPressed,
        RadioRoundedUnchecked, RadioRoundedUncheckedDisabled, RadioRoundedUncheckedHot, RadioRoundedUncheckedPressed,
        Collapsed, CollapsedHot, CollapsedPressed, Expanded, ExpandedHot, ExpandedPressed,
        CollapsedArrow, CollapsedArrowHot, CollapsedArrowPressed, ExpandedArrow, ExpandedArrowHot, ExpandedArrowPressed,
        /// <summary>
        /// IsOneOf is 58 and LessThanOrEqual, the last implicitly numbered member, is 69.
        /// </summary>
        IsOneOf, StartsWith, EndsWith, Contains, Equal, NotEqual, EqualText, NotEqualText,
        GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual,

        // The check box element asks for its glyphs under these names: they are the check box glyphs.
        CheckMarkLargeNormal = CheckBoxChecked, CheckMarkLargeHover = CheckBoxCheckedHot, CheckMarkLargePressed = CheckBoxCheckedPressed,
        /// <summary>
        /// Small and Large aliases carry the same value, so asking by either size always gets the
        /// same glyph; Hover maps to the Hot member, and no alias points at a Disabled member.
        /// </summary>
        CheckMarkSmallNormal = CheckBoxChecked, CheckMarkSmallHover = CheckBoxCheckedHot, CheckMarkSmallPressed = CheckBoxCheckedPressed,
        BlackRoundedCheckMarkLargeNormal = CheckBoxRoundedChecked, BlackRoundedCheckMarkLargeHover = CheckBoxRoundedCheckedHot,
        BlackRoundedCheckMarkLargePressed = CheckBoxRoundedCheckedPressed, BlackRoundedCheckMarkSmallNormal = CheckBoxRoundedChecked,
        BlackRoundedCheckMarkSmallHover = CheckBoxRoundedCheckedHot, BlackRoundedCheckMarkSmallPressed = CheckBoxRoundedCheckedPressed,
        EmptySquareLargeNormal = CheckBoxUnchecked, EmptySquareLargeHover = CheckBoxUncheckedHot, EmptySquareLargePressed = CheckBoxUncheckedPressed,
        EmptySquareSmallNormal = CheckBoxUnchecked, EmptySquareSmallHover = CheckBoxUncheckedHot, EmptySquareSmallPressed = CheckBoxUncheckedPressed,
        EmptyRoundSquareLargeNormal = CheckBoxRoundedUnchecked, EmptyRoundSquareLargeHover = CheckBoxRoundedUncheckedHot,
        EmptyRoundSquareLargePressed = CheckBoxRoundedUncheckedPressed, EmptyRoundSquareSmallNormal = CheckBoxRoundedUnchecked,
        EmptyRoundSquareSmallHover = CheckBoxRoundedUncheckedHot, EmptyRoundSquareSmallPressed = CheckBoxRoundedUncheckedPressed,
        /// <summary>
        /// Every alias has an explicit value, so a new member added after PartialSquareSmallPressed
        /// without one would take CheckBoxIndeterminatePressed + 1 = 14 and collide with
        /// CheckBoxUnchecked; because aliases share values, ToString on such a value may give
        /// either name.
        /// </summary>
        PartialSquareLargeNormal = CheckBoxIndeterminate, PartialSquareLargeHover = CheckBoxIndeterminateHot, PartialSquareLargePressed = CheckBoxIndeterminatePressed,
        PartialSquareSmallNormal = CheckBoxIndeterminate, PartialSquareSmallHover = CheckBoxIndeterminateHot, PartialSquareSmallPressed = CheckBoxIndeterminatePressed,
    }

    /// <summary>
    /// The size of the expand/collapse glyphs.
    /// </summary>
    public enum GlyphSize { Small, Medium, Large }

    /// <summary>
    /// A control that edits a filter condition's value.
    /// </summary>
    public interface IValueEditor
    {
        /// <summary>
        /// Value is typed object, so the editor and whoever reads it must agree on the runtime
        /// type; ValueChanged signals an edit made in the control.
        /// </summary>
        object Value { get; set; }
        event System.EventHandler ValueChanged;
        bool Enabled { get; set; }
        void Dispose();
        void ApplyStyle(Styles.FilterEditorTheme theme);
    }

    /// <summary>
    /// Lets a handler give a condition's value editor: set Control to use it.
    /// </summary>
    public class CustomEditorEventArgs : System.EventArgs
    {
        /// <summary>
        /// PropertyName and PropertyType describe the condition being edited; Control is null until
        /// a handler sets it.
        /// </summary>
        public string PropertyName { get; set; }
        public System.Type PropertyType { get; set; }
        public System.Windows.Forms.Control Control { get; set; }
    }

    /// <summary>
    /// Raised for each property listed in the filter editor: Cancel leaves it out, Name is what it shows.
    /// </summary>
    public class ListingPropertyEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Passes a new empty parent list, so ParentProperties is never null when this constructor
        /// is used.
        /// </summary>
        public ListingPropertyEventArgs(System.Reflection.PropertyInfo property)
            : this(property, new System.Collections.Generic.List<System.Reflection.PropertyInfo>())
        {
        }

        /// <summary>
        /// The path list is stored by reference, so later changes to the caller's list show through
        /// ParentProperties; property must not be null, since its Name is read at once.
        /// </summary>
        public ListingPropertyEventArgs(System.Reflection.PropertyInfo property, System.Collections.Generic.List<System.Reflection.PropertyInfo> path)
        {
            Property = property;
            ParentProperties = path;
            Name = property.Name;
        }

        /// <summary>
        /// Property and ParentProperties are fixed at construction, while Cancel, inherited from
        /// CancelEventArgs, starts false and Name starts as the property's own name.
        /// </summary>
        public System.Reflection.PropertyInfo Property { get; }
        public System.Collections.Generic.List<System.Reflection.PropertyInfo> ParentProperties { get; }
        public string Name { get; set; }
    }
}

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// The kind of a filter caption's expand glyph.
    /// </summary>
    public enum DataFilterGlyphType { Glyph, Arrow }
}
