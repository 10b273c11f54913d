/*
 * Shows a range condition as a row of two expression editors separated by an "&" label, both
 * sharing one rule holder. The panel equalizes heights and widths, and IsChildIncluded leaves out
 * the label. Callers reach the editors through StartEditor and EndEditor. They can show or hide
 * both picker buttons at once, re-apply the holder's engine to both editors, and list the editors
 * that are visible and enabled. For accessibility the element is a pane whose children are the two
 * editors, and its value is empty and ignores writes. Dispose releases both editors.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager.Styles;

internal class RangeConditionElement : StyledRowPanel, IAccessibleItem, IDisposable
{
    private AccessibleObject accessibleObject;
    private IRuleHolder ruleHolder;
    private ExpressionEditorElement startEditor;
    private LabelElement separatorLabel;
    private ExpressionEditorElement endEditor;

    public RangeConditionElement(IRuleHolder ruleEngine)
    {
        this.ruleHolder = ruleEngine;
        // EqualizeHeights and EqualizeWidths are set before any child is added.
        base.EqualizeHeights = true;
        base.EqualizeWidths = true;
        this.startEditor = new ExpressionEditorElement(ruleEngine)
        {
            Name = "StartRangeEditor"
        };
        this.separatorLabel = new LabelElement("&");
        this.endEditor = new ExpressionEditorElement(ruleEngine)
        {
            Name = "EndRangeEditor"
        };

        Children.Add(this.startEditor);
        Children.Add(this.separatorLabel);
        Children.Add(this.endEditor);
    }

    public bool PickersVisible
    {
        get
        {
            // Only the start editor's picker is read. The result is false when it has no picker.
            return this.startEditor.EditorSurface?.Visible ?? false;
        }
        set
        {
            // Both pickers are set together, and any editor without a picker is skipped.
            if (this.startEditor.EditorSurface != null)
            {
                this.startEditor.EditorSurface.Visible = value;
            }
            if (this.endEditor.EditorSurface != null)
            {
                this.endEditor.EditorSurface.Visible = value;
            }
        }
    }

    public System.Collections.Generic.List<C1.Framework.Element> GetVisibleEditors()
    {
        var list = new System.Collections.Generic.List<C1.Framework.Element>();
        // An editor is listed only if it is both visible and enabled. The list may be empty, and
        // the start editor always comes first.
        if (this.startEditor.IsVisible && this.startEditor.IsEnabled)
        {
            list.Add(this.startEditor);
        }
        if (this.endEditor.IsVisible && this.endEditor.IsEnabled)
        {
            list.Add(this.endEditor);
        }
        return list;
    }

    public void RefreshEngines()
    {
        this.startEditor.ApplyEngine();
        this.endEditor.ApplyEngine();
    }

    protected override bool IsChildIncluded(Element target)
    {
        // The separator label is the only child excluded, so only the two editors are handled as
        // included children.
        return target != this.separatorLabel;
    }

    public ExpressionEditorElement StartEditor
    {
        get
        {
            return this.startEditor;
        }
    }

    public ExpressionEditorElement EndEditor
    {
        get
        {
            return this.endEditor;
        }
    }

    Element IAccessibleItem.OwnerElement
    {
        get { return this; }
    }


    string IAccessibleItem.Description
    {
        get { return string.Empty; }
    }

    void IAccessibleItem.Select()
    {
    }

    AccessibleRole IAccessibleItem.Role
    {
        get { return AccessibleRole.Pane; }
    }

    ArrayList IAccessibleItem.Children
    {
        get
        {
            // A new list holding the two editors is built on each read. The label is left out.
            return new ArrayList() { this.startEditor, this.endEditor };
        }
    }

    AccessibleObject IAccessibleItem.Accessible
    {
        get
        {
            if (this.accessibleObject == null)
            {
                this.accessibleObject = new TextBoxAccessibleObject(this);
            }

            return this.accessibleObject;
        }
    }

    string IAccessibleItem.Name
    {
        get
        {
            return "Range Condition";
        }
    }

    string IAccessibleItem.Value
    {
        get { return string.Empty; }
        set
        {
            // no operation for this control
        }
    }

    AccessibleStates IAccessibleItem.States
    {
        get
        {
            AccessibleStates accessibleStates = 0;
            if (!this.IsEnabled || !this.IsVisible)
            {
                accessibleStates |= AccessibleStates.Unavailable;
            }
            return accessibleStates;
        }
    }

    void IAccessibleItem.Activate()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            // Both editors are owned by this element and are disposed with it.
            this.startEditor.Dispose();
            this.endEditor.Dispose();
        }
    }
}
