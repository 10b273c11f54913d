/*
 * Button whose value is a ContentAlignment, drawn as a DPI-scaled square font icon, that opens an
 * AlignmentGrid in a FlippedPopup as its editor. Text maps the value to and from enum member
 * names, so a string such as "MiddleCenter" round-trips through Value.
 */
using System;
using C1.Framework;
using System.Drawing;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class AlignmentChooser : BoundButton<ContentAlignment>
{
    private IconElement AlignButton;
    public AlignmentChooser()
        : base(null)
    {
        Name = "Alignment";

        this.AlignButton = IconElement.CreateElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.FontCaption, 24));
        this.AlignButton.Size = DrawingHelpers.DpiScaling.ScaleSize(this.AlignButton.Size);
        base.Children.Add(this.AlignButton);
    }

    protected override string Text
    {
        get
        {
            return this.Value.ToString();
        }
        set
        {
            var names = Enum.GetNames(typeof(ContentAlignment));
            var values = (ContentAlignment[])Enum.GetValues(typeof(ContentAlignment));
            for (var i = 0; i < names.Length; ++i)
            {
                // Matching is exact and case-sensitive, so "middlecenter" finds nothing and falls
                // through to the enum default below.
                if (names[i] == value)
                {
                    this.Value = values[i];
                    return;
                }
            }

            this.Value = default(ContentAlignment);
        }
    }

    protected override IValueEditor<ContentAlignment> CreateValueElement()
    {
        return new AlignmentGrid();
    }

    protected override ElementBehavior CreateEditor()
    {
        return new FlippedPopup(this, (Element)base.ValueElement);
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        // With no styles supplied this returns null instead of throwing.
        return s?.Buttons.ImageButton;
    }
}
