/*
 * Accessibility data for an item within an Element: role, name, editable value, states and child
 * list, plus Activate and Select actions.
 */
using System.Collections;
using System.Windows.Forms;
using C1.Framework;

internal interface IAccessibleItem
{
    Element OwnerElement { get; }

    AccessibleObject Accessible { get;  }

    AccessibleRole Role { get;  }

    string Name { get; }

    string Value { get; set; }

    AccessibleStates States { get;  }

    ArrayList Children { get;  }

    string Description { get; }

    void Activate();

    void Select();
}
