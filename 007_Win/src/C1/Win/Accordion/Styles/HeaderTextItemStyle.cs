/*
 * Holds how header text is laid out: padding, wrapping, trimming and direction, each stored as a
 * named style property with designer ShouldSerialize and Reset hooks. The values the constructor
 * assigns are the same ones the Reset methods restore, so resetting returns a property to what a
 * new instance starts with. TextDirection is hidden from the property grid and from designer
 * serialization but is still stored and resettable like the others.
 */
using C1.Framework;
using C1.Win.Accordion.Localization;
using C1.Win.Themes;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Accordion.Styles
{
	public class HeaderTextItemStyle : BaseC1FrameworkStyle
	{
		internal HeaderTextItemStyle()
		{
			// Padding starts at AccordionResources.IconPadding, which is also the value
			// ResetPadding restores.
			Padding = AccordionResources.IconPadding;
			WordWrap = false;
			Trimming = StringTrimming.None;
			TextDirection = default(TextDirection);
		}

		[C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Thickness Padding
		{
			get
			{
				return (Thickness)GetProperty("Padding");
			}
			set
			{
				SetProperty(value, "Padding");
			}
		}

		/// <summary>
		/// Returns true only when the padding differs from its default, so a designer can skip
		/// writing it.
		/// </summary>
		protected bool ShouldSerializePadding()
		{
			return !IsDefaultProperty("Padding");
		}

		protected void ResetPadding()
		{
			ResetProperty("Padding", AccordionResources.IconPadding);
		}

		/// <summary>
		/// Wrapping is off by default, so long header text stays on one line.
		/// </summary>
		[C1Description("Style.WordWrap", "Gets or sets whether text should be allowed to wrap.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool WordWrap
		{
			get
			{
				return (bool)GetProperty("WordWrap");
			}
			set
			{
				SetProperty(value, "WordWrap");
			}
		}

		protected bool ShouldSerializeWordWrap()
		{
			return !IsDefaultProperty("WordWrap");
		}

		protected void ResetWordWrap()
		{
			ResetProperty("WordWrap", false);
		}

		/// <summary>
		/// None means text that does not fit is not cut with an ellipsis or at a word boundary.
		/// </summary>
		[C1Description("Style.Trimming", "Gets or sets a value that indicates how to trim characters from a text not completelly fit into layout.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StringTrimming Trimming
		{
			get
			{
				return (StringTrimming)GetProperty("Trimming");
			}
			set
			{
				SetProperty(value, "Trimming");
			}
		}

		protected bool ShouldSerializeTrimming()
		{
			return !IsDefaultProperty("Trimming");
		}

		protected void ResetTrimming()
		{
			ResetProperty("Trimming", StringTrimming.None);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextDirection TextDirection
		{
			get
			{
				return (TextDirection)GetProperty("TextDirection");
			}
			set
			{
				SetProperty(value, "TextDirection");
			}
		}

		protected bool ShouldSerializeTextDirection()
		{
			return !IsDefaultProperty("TextDirection");
		}

		/// <summary>
		/// default(TextDirection) is the enum's zero member, the same value the constructor and the
		/// theme provider assign.
		/// </summary>
		protected void ResetTextDirection()
		{
			ResetProperty("TextDirection", default(TextDirection));
		}
	}
}
