/*
 * Supplies the group panel's themes. DefaultTheme builds a fresh GroupPanelStyles from system
 * colors and fixed layout values on each read. ActiveTheme stores a new GroupPanelStyles built
 * from whatever GroupPanelStyles is assigned and forwards that theme's PropertyChanged events.
 * Assigning any other value refreshes CachedTheme from DefaultTheme and switches to it when the
 * active theme has any style that differs from its defaults.
 */
using C1.Framework;

internal class GroupPanelTheme : ThemeContainer
{
    public override C1.Win.FlexGrid.BaseTheme DefaultTheme
    {
        get
        {
            // Object initializers run in order, and each Hot or Disabled setter copies its style
            // and then pulls values from the normal state. For Common those values are font,
            // padding and margins; for ClearButton they are image, corners, padding, margins and
            // vertical alignment. Those values must therefore be assigned before Hot and Disabled.
            // The name-only constructors give Common and its states the TintedStyle that
            // DragMarkerColor needs.
            return new C1.Win.FlexGrid.GroupPanelStyles(this)
            {
                Common = new C1.Win.FlexGrid.GroupPanelCommonStyle("Common")
                {
                    BackColor = System.Drawing.SystemColors.Window,
                    Border = 1,
                    BorderColor = System.Drawing.SystemColors.ActiveBorder,
                    ForeColor = System.Drawing.SystemColors.ControlText,
                    DragMarkerColor = System.Drawing.SystemColors.Highlight,
                    BackgroundImage = null,
                    BackImageScaling = ImageScaling.GrowInSize,
                    BackImageAlignment = ImageAlignment.TopLeft,
                    Font = System.Drawing.SystemFonts.DefaultFont,
                    Margins = Thickness.Empty,
                    Padding = new Thickness(1),
                    Hot = new C1.Win.FlexGrid.BaseGroupPanelCommonStyle("Common\\Hot")
                    {
                        BackColor = System.Drawing.SystemColors.Window,
                        Border = 1,
                        BorderColor = System.Drawing.SystemColors.ActiveBorder,
                        ForeColor = System.Drawing.SystemColors.ControlText
                    },
                    Disabled = new C1.Win.FlexGrid.BaseGroupPanelCommonStyle("Common\\Disabled")
                    {
                        BackColor = System.Drawing.SystemColors.Control,
                        Border = 1,
                        BorderColor = System.Drawing.SystemColors.InactiveBorder,
                        ForeColor = System.Drawing.SystemColors.InactiveCaptionText
                    },
                },
                Group = new C1.Win.FlexGrid.GroupStyle("Group")
                {
                    BackColor = System.Drawing.SystemColors.Window,
                    Border = 1,
                    BorderColor = System.Drawing.SystemColors.ActiveBorder,
                    ForeColor = System.Drawing.SystemColors.ControlText,
                    Corners = 0,
                    Margins = new Thickness(6, 1, 6, 2),
                    Padding = new Thickness(4, 3, 2, 3),
                    Hot = new C1.Win.FlexGrid.BaseGroupStyle("Group\\Hot")
                    {
                        BackColor = System.Drawing.SystemColors.ControlLight,
                        Border = 1,
                        BorderColor = System.Drawing.SystemColors.ActiveBorder,
                        ForeColor = System.Drawing.SystemColors.ControlText
                    },
                    Pressed = new C1.Win.FlexGrid.BaseGroupStyle("Group\\Pressed")
                    {
                        BackColor = System.Drawing.SystemColors.ControlDark,
                        Border = 1,
                        BorderColor = System.Drawing.SystemColors.ActiveBorder,
                        ForeColor = System.Drawing.SystemColors.ControlText
                    },
                    Disabled = new C1.Win.FlexGrid.BaseGroupStyle("Group\\Disabled")
                    {
                        BackColor = System.Drawing.SystemColors.Control,
                        Border = 1,
                        BorderColor = System.Drawing.SystemColors.InactiveBorder,
                        ForeColor = System.Drawing.SystemColors.InactiveCaptionText
                    },
                },
                ClearButton = new C1.Win.FlexGrid.ClearButtonStyle("ClearButton")
                {
                    BackColor = System.Drawing.Color.Transparent,
                    Border = Thickness.Empty,
                    BorderColor = System.Drawing.SystemColors.ActiveBorder,
                    ForeColor = System.Drawing.SystemColors.ControlText,
                    Margins = new Thickness(3, 1, 1, 1),
                    Padding = Thickness.Empty,
                    Corners = 0,
                    Image = null,
                    Hot = new C1.Win.FlexGrid.BaseClearButtonStyle("ClearButton\\Hot")
                    {
                        BackColor = System.Drawing.Color.Transparent,
                        Border = Thickness.Empty,
                        BorderColor = System.Drawing.SystemColors.ActiveBorder,
                        ForeColor = System.Drawing.SystemColors.ControlText
                    },
                    Disabled = new C1.Win.FlexGrid.BaseClearButtonStyle("ClearButton\\Disabled")
                    {
                        BackColor = System.Drawing.Color.Transparent,
                        Border = Thickness.Empty,
                        BorderColor = System.Drawing.SystemColors.InactiveBorder,
                        ForeColor = System.Drawing.SystemColors.InactiveCaptionText
                    }
                }
            };
        }
    }

    /// <exclude/>
    public override C1.Win.FlexGrid.BaseTheme ActiveTheme
    {
        get
        {
            return base.ActiveTheme;
        }

        set
        {
            // Only a GroupPanelStyles takes this branch; any other value, including null, goes to
            // the fallback branch.
            if (value is C1.Win.FlexGrid.GroupPanelStyles v)
            {
                // The stored theme is a new GroupPanelStyles built from v rather than v itself, so
                // this comparison is made against that instance.
                if (this.ActiveTheme != v)
                {
                    if (this.ActiveTheme != null)
                    {
                        // Unhooks the old theme so it no longer forwards its changes once it is
                        // replaced.
                        this.ActiveTheme.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.ForwardPropertyChanged);
                    }
                    base.ActiveTheme = new C1.Win.FlexGrid.GroupPanelStyles(v, this);
                    this.ActiveTheme.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ForwardPropertyChanged);
                    // Raised once, after the new theme is stored and subscribed.
                    this.RaisePropertyChanged("GroupPanelStyles");
                }
            }
            else
            {
                // Refreshes the cached default, which the styles' DefaultStyle lookups read.
                // ActiveTheme must already be set here, because IsInitialized is read from it. If
                // any style differs from its default, the assignment below re-enters this setter
                // through the first branch with the cached theme.
                this.CachedTheme = this.DefaultTheme;
                if (!this.ActiveTheme.IsInitialized) this.ActiveTheme = this.CachedTheme;
            }
        }
    }
}
