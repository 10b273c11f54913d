// Stand-in for the input library's text box hosting (C1.Win.Input.Base): the editor that owns a
// hosted text box (ParentEditor), the text box base class (BaseTextBox), the element that makes and
// styles the hosted text box for its editor (TextBoxHostBase) and the accessible object of a
// drop-down list (DropDownAccessibleObject). Written from the parts' callers.
using System.Windows.Forms;
using C1.Win.Input.Base.Controls;
using C1.Win.Input.Base.Editors;

namespace C1.Win.Input.Base
{
    /// <summary>An editor control that hosts a text box made by a TextBoxHostBase.</summary>
    public interface ParentEditor
    {
    }

    /// <summary>The text box of an input editor (no border of its own).</summary>
    public class BaseTextBox : TextEditorBase
    {
    }

    /// <summary>Makes the text box of its editor (CreateTextBoxControl) and gives it the style's colours and font.</summary>
    public abstract class TextBoxHostBase : InputTextBoxElementBase<ParentEditor>, IInputTextBoxElement
    {
        protected TextBoxHostBase(ParentEditor parentEditor) : base(parentEditor)
        {
        }
    }

    /// <summary>The accessible object of a drop-down list control.</summary>
    public class DropDownAccessibleObject : Control.ControlAccessibleObject
    {
        public DropDownAccessibleObject(Control owner) : base(owner)
        {
        }

        public override AccessibleRole Role => AccessibleRole.List;
    }
}
