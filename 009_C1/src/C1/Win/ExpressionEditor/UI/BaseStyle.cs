/*
 * Common root for the expression editor's style classes. It passes optional styled-property infos
 * on to the framework style base and shows as an expandable object in property grids. ResolveColor
 * turns any supported color source into one Color.
 */
#region Using directives

using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;

using C1.Win.Themes;

using SF = C1.Framework;
#endregion Using directives

namespace C1.Win.ExpressionEditor.UI
{
    /// <summary>
    /// The expandable converter lets a property grid open a style and edit its nested properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class BaseStyle : BaseC1FrameworkStyle
    {
        #region Ctors

        internal BaseStyle()
        {
        }

        /// <summary>
        /// Passes null as the base's first argument, together with the given infos.
        /// </summary>
        internal BaseStyle(params C1.Win.Themes.StyledPropertyInfo[] infos)
            : base(null, infos)
        {
        }

        #endregion

        /// <summary>
        /// Gradients and blends take their first brush color, so an empty color list would throw.
        /// Any other source, including null (type patterns never match null), gives
        /// SystemColors.Control.
        /// </summary>
        internal static Color ResolveColor(ColorSource source)
        {
            if (source is SolidColorSource solid)
                return solid.Color;
            if (source is PaletteColorSource palette)
                return palette.Color;
            if (source is NamedColorSource named)
                return named.Color;
            if (source is GradientColorSource gradient)
                return gradient.Brush.Colors[0];
            if (source is BlendColorSource blend)
                return blend.BackBrush.Colors[0];
            return SystemColors.Control;
        }
    }
}
