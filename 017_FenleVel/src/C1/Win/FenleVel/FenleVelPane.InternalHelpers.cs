using System.Drawing;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	public partial class FenleVelPane
	{
		/// <summary>
		/// A themed colour made opaque, for controls that take no transparent back colour.
		/// </summary>
		internal static Color ToOpaqueColor(Color color)
		{
			return color.IsEmpty || color.A == 255 ? color : Color.FromArgb(255, color);
		}

		/// <summary>
		/// Raises <see cref="DocumentAction"/> for the action handler of an input control.
		/// </summary>
		internal void ExecuteActionHandler(ActionHandlerBase actionHandler)
		{
			bool handled = false;
			OnDocumentAction(actionHandler, ref handled);
		}
	}
}
