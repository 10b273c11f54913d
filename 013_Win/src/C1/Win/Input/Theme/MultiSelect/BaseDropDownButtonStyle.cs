using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Input.Theme.MultiSelect
{
	/// <summary>
	/// Contains the visual settings shared by all states of the drop down button element.
	/// </summary>
	public class BaseDropDownButtonStyle : BaseContentStyle
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseDropDownButtonStyle"/> class.
		/// </summary>
		public BaseDropDownButtonStyle() : base()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Converts the current style to a <see cref="C1.Framework.Style" />.
		/// </summary>
		/// <param name="dst">The destination style.</param>
		/// <returns>Always <c>true</c>.</returns>
		public override bool ApplyToStyle(Framework.Style dst)
		{
			// The base settings go first; the fixed layout values below then override anything the
			// base set for wrapping and image placement.
			base.ApplyToStyle(dst);
			dst.WordWrap = false;
			dst.BackImageAlignment = ImageAlignment.CenterCenter;
			// Clip scaling keeps the glyph at its native size, centred inside the button.
			dst.BackImageScaling = ImageScaling.Clip;
			return true;
		}
		#endregion
	}
}
