using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
 
using System.Windows.Forms;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using C1.Framework;
using C1.Win;
using C1.Win.Util;
using C1.Win.CoditionalFormatting;

using C1.Win.RulesManager.Model;
namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a set of formatting attributes that can be applied to an item. 
	/// </summary>    
	public class ItemStyle : BaseNotifyPropertyChanged, IItemStyleEx
	{
		private FontStyle m_fontStyle;
		private ContentAlignment m_textAlignment;
		private Image m_icon;
		private Color m_foreColor;
		private Color m_backColor;
		private Color m_borderColor;
		private GradientSettings m_gradient;

		/// <summary>
		/// Gets or sets the <see cref="FontStyle"/> object applied to an control.
		/// </summary>
		public FontStyle FontStyle
		{
			get
			{
				return this.m_fontStyle;
			}
			set
			{
				this.SetProperty(ref this.m_fontStyle, value, "FontStyle");
			}
		}

		internal bool ShouldSerializeFontStyle()
		{
			return (this.m_fontStyle != FontStyle.Regular);
		}

		internal void ResetFontStyle()
		{
			this.m_fontStyle = FontStyle.Regular;
		}

		/// <summary>
		/// Gets or sets the text alignment of an control.
		/// </summary>
		public ContentAlignment TextAlignment
		{
			get
			{
				return this.m_textAlignment;
			}
			set
			{
				this.SetProperty(ref this.m_textAlignment, value, "TextAlignment");
			}
		}

		internal bool ShouldSerializeTextAlignment()
		{
			return (this.m_textAlignment != 0);
		}

		internal void ResetTextAlignment()
		{
			this.m_textAlignment = 0;
		}

		/// <summary>
		/// Gets or sets the icon of an item.
		/// </summary>
		public Image Icon
		{
			get
			{
				// When no icon is set explicitly, the getter falls back to an icon picked from the
				// gradient icon list, so Icon can be non-null even though ShouldSerializeIcon
				// returns false.
				return this.m_icon == null ? GetGradientIcon() : this.m_icon;
			}
			set
			{
				this.SetProperty(ref this.m_icon, value, "Icon");
			}
		}

		internal bool ShouldSerializeIcon()
		{
			return (m_icon != null);
		}

		internal void ResetIcon()
		{
			this.m_icon = null;
		}


		/// <summary>
		/// Gets or sets the text color of an item.
		/// </summary>
		public Color ForeColor
		{
			get
			{
				return this.m_foreColor;
			}
			set
			{
				this.SetProperty(ref this.m_foreColor, value, "ForeColor");
			}
		}

		internal bool ShouldSerializeForeColor()
		{
			return !this.m_foreColor.IsEmpty;
		}

		internal void ResetForeColor()
		{
			this.m_foreColor = Color.Empty;
		}

		/// <summary>
		/// Gets or sets the background color of an item.
		/// </summary>
		public Color BackColor
		{
			get
			{
				// An explicit back color wins; only an empty one falls through to the color
				// derived from the gradient background points and Scale.
				if (!this.m_backColor.IsEmpty)
					return this.m_backColor;
				else
					return GetGradientBackColor();
			}
			set
			{
				this.SetProperty(ref this.m_backColor, value, "BackColor");
			}
		}

		internal bool ShouldSerializeBackColor()
		{
			return !this.m_backColor.IsEmpty;
		}

		internal void ResetBackColor()
		{
			this.m_backColor = Color.Empty;
		}

		/// <summary>
		/// Gets or sets the border color of an item.
		/// </summary>
		public Color BorderColor
		{
			get 
			{
				return this.m_borderColor; 
			}
			set 
			{
				this.SetProperty(ref this.m_borderColor, value, "BorderColor");
			}
		}

		internal bool ShouldSerializeBorderColor()
		{
			return !this.m_borderColor.IsEmpty;
		}

		internal void ResetBorderColor()
		{
			this.m_borderColor = Color.Empty;
		}


		/// <summary>
		/// Gets the <see cref="GradientSettings"/> which affect the formatting of an item.
		/// </summary>
		public GradientSettings Gradient
		{
			get
			{
				return this.m_gradient;
			}
			set
			{
				this.SetProperty(ref this.m_gradient, value, "Gradient");
			}
		}

		private bool ShouldSerializeGradient()
		{
			return Gradient != null;
		}
		private void ResetGradient()
		{
			m_gradient = null;
		}

		/// <summary>
		/// Gets the histogram image based on the specified rectangle.
		/// </summary>
		/// <param name="rect">The image height and width. </param>
		public Image GetHistogramImage(Rectangle rect)
		{
			// No image is produced without a histogram color and points, or when both sides are 4
			// pixels or less, because a 2-pixel margin is kept on every side.
			if (Gradient == null || Gradient.HistogramColor.IsEmpty || Gradient.HistogramPoints == null ||
				Gradient.HistogramPoints.Length == 0 || (rect.Width <= 4 && rect.Height <= 4))
				return null;

			GradientPoint first = Gradient.HistogramPoints[0];
			GradientPoint last = Gradient.HistogramPoints[Gradient.HistogramPoints.Length - 1];
			// With both ends unbounded there is no numeric scale to measure against, so no bar is
			// drawn.
			if (first.Type == GradientPointType.NotSelected && last.Type == GradientPointType.NotSelected)
				return null;

			var image = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
			using (var g = Graphics.FromImage(image))
			{
				// An unbounded first point counts as 0; an unbounded last point gives a range of
				// 0, which draws a full-width bar.
				float min = first.Type == GradientPointType.NotSelected ? 0 : first.NumericValue;
				float valueToUse = Gradient.Scale - min;
				float range = last.Type == GradientPointType.NotSelected ? 0 : last.NumericValue - min;
				// Example: first point 10, last point 50, Scale 30 gives (30-10)/(50-10) = 0.5. On
				// an 84-pixel-wide rect the bar is (84-4)*0.5 = 40 pixels wide. Values above the
				// last point are capped at 1, and the bar is never narrower than 1 pixel.
				float valPercent = range == 0 ? 1 : Math.Min(valueToUse / range, 1);
				int barWidth = Math.Max(1, (int)((rect.Width - 4) * valPercent));
				var barOuterRect = new Rectangle(2, 2, barWidth, rect.Height - 4);

				using (Pen pen = new Pen(Gradient.HistogramColor))
					g.DrawRectangle(pen, barOuterRect);

				if (Gradient.IsGradientHistogram)
				{
					// The gradient fades from the histogram color at the left edge to transparent
					// at the right edge of the bar.
					using (LinearGradientBrush gb = new LinearGradientBrush(barOuterRect,
						Gradient.HistogramColor, Color.Transparent, LinearGradientMode.Horizontal))
						g.FillRectangle(gb, barOuterRect);
				}
				else
				{
					using (SolidBrush sb = new SolidBrush(Gradient.HistogramColor))
						g.FillRectangle(sb, barOuterRect);
				}
			}
			return image;
		}

		internal Color GetGradientBackColor()
		{
			// The points are read as first, middle (index Length/2) and last. With one point, all
			// three are the same point.
			if (Gradient == null || Gradient.BackgroundPoints == null || Gradient.BackgroundPoints.Length == 0)
				return Color.Empty;
			GradientPoint first = Gradient.BackgroundPoints[0];
			GradientPoint middle = Gradient.BackgroundPoints[Gradient.BackgroundPoints.Length/2];
			GradientPoint last = Gradient.BackgroundPoints[Gradient.BackgroundPoints.Length - 1];
			// A point without a colour (empty or transparent) is left out of the blend: an end
			// without one takes the middle's colour, else the other end's. Color.Empty is returned
			// only when no point has a colour.
			bool firstSet = first.Color.A != 0, middleSet = middle.Color.A != 0, lastSet = last.Color.A != 0;
			if (!firstSet && !middleSet && !lastSet)
				return Color.Empty;
			Color firstColor = firstSet ? first.Color : middleSet ? middle.Color : last.Color;
			Color lastColor = lastSet ? last.Color : middleSet ? middle.Color : first.Color;
			// The upper bound is checked first, so when first and last have equal values, the last
			// color wins.
			if (Gradient.Scale >= last.NumericValue)
				return lastColor;
			if (Gradient.Scale <= first.NumericValue)
			{
				// At or below the first point, a middle point with the same value as the first
				// supplies the color instead of the first point.
				if (middle.NumericValue == first.NumericValue && middleSet)
					return middle.Color;
				return firstColor;
			}

			// A middle without a colour is replaced by a 50% blend of the first and last colors.
			var transitionColor = middleSet ? middle.Color : DrawingHelpers.BlendColors(firstColor, lastColor, 0.5f);

			// An unbounded middle point splits the range at the midpoint of the first and last
			// values.
			float centerValue = middle.Type != GradientPointType.NotSelected
									? middle.NumericValue
									: (first.NumericValue + last.NumericValue)/2;

			if (Gradient.Scale == centerValue)
				return transitionColor;

			// Each half is blended on its own scale. Example: first 0, center 50, Scale 25 blends
			// first and transition colors at 25/50 = 0.5.
			float pctVal, range;
			if (Gradient.Scale < centerValue)
			{
				pctVal = Gradient.Scale - first.NumericValue;
				range = centerValue - first.NumericValue;
				return DrawingHelpers.BlendColors(firstColor, transitionColor, pctVal/range);
			}

			pctVal = Gradient.Scale - centerValue;
			range = last.NumericValue - centerValue;
			return DrawingHelpers.BlendColors(transitionColor, lastColor, pctVal/range);
			
		}

		private Image GetGradientIcon()
		{
			// IconPoints is checked for null but not for length, so an empty array fails at the
			// index below.
			if(Gradient == null || Gradient.IconList == IconListKey.None || Gradient.IconPoints == null)
				return null;

			GradientPoint first = Gradient.IconPoints[0];
			GradientPoint last = Gradient.IconPoints[Gradient.IconPoints.Length - 1];
			if (first.Type == GradientPointType.NotSelected && last.Type == GradientPointType.NotSelected)
				return null;

			float min = first.Type == GradientPointType.NotSelected ? 0 : first.NumericValue;
			float valueToUse = Gradient.Scale - min;
			float range = last.Type == GradientPointType.NotSelected ? 0 : last.NumericValue - min;
			
			var icons = IconCatalog.Instance.GetIconList(Gradient.IconList);

			// Higher values pick icons nearer the start of the list. Example: 4 icons and 0.6
			// gives ceil(2.4) = 3, so the result is icons[1]. A value of 0 or less still yields
			// index 1, the last icon.
			float valPercent = range == 0 ? 1 : Math.Min(valueToUse / range, 1);
			int iconIdx = Math.Max((int)Math.Ceiling(valPercent * icons.Count), 1);			
			return icons[icons.Count - iconIdx];
		}
	


		/// <summary>
		/// Makes a deep copy of current <see cref="ItemStyle"/> object. 
		/// </summary>
		/// <returns>Return a clone form current <see cref="ItemStyle"/> object. </returns>
		public object Clone()
		{
			var style = new ItemStyle();

			style.FontStyle = FontStyle;
			style.TextAlignment = TextAlignment;
			// Values are copied through the getters, so an icon or back color that comes from the
			// gradient would be frozen into the copy. The branches below copy them only when they are
			// set on this style or the gradient does not supply them.
			style.ForeColor = ForeColor;
			style.BorderColor = BorderColor;

			if (Gradient != null)
			{
				style.Gradient = (GradientSettings)Gradient.Clone();

				if (Gradient.IconList == IconListKey.None || ShouldSerializeIcon())
					style.Icon = Icon;

				if (Gradient.BackgroundPoints == null || Gradient.BackgroundPoints.Length == 0 || ShouldSerializeBackColor())
					style.BackColor = BackColor;
			}
			else
			{
				style.Icon = Icon;
				style.BackColor = BackColor;
			}
			return style;
		}

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Initializes the current <see cref="ItemStyle"/> object using <see cref="XmlReader"/> object.
		/// </summary>
		/// <param name="reader">The <see cref="XmlReader"/> object. </param>
		public void ReadXml(XmlReader reader)
		{
			string name = this.GetType().Name;
			// The reader must already be on this type's own element, otherwise nothing is read and
			// the reader is left where it was.
			if (reader.Name != name)
				return;
			if (reader.MoveToAttribute("FontStyle"))
				this.FontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), reader.GetAttribute("FontStyle"));
			if (reader.MoveToAttribute("TextAlignment"))
				this.TextAlignment = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), reader.GetAttribute("TextAlignment"));
			if (reader.MoveToAttribute("Icon"))
				this.Icon = BinarySerializer.ImageFromBase64String(reader.GetAttribute("Icon"));
			if (reader.MoveToAttribute("ForeColor"))
				this.ForeColor = Color.FromArgb(int.Parse(reader.GetAttribute("ForeColor")));
			if (reader.MoveToAttribute("BackColor"))
				this.BackColor = Color.FromArgb(int.Parse(reader.GetAttribute("BackColor")));
			if (reader.MoveToAttribute("BorderColor"))
				this.BorderColor = Color.FromArgb(int.Parse(reader.GetAttribute("BorderColor")));
			// All attributes have to be read before this call, because it moves the reader past
			// the start element.
			reader.ReadStartElement(name);
			if(reader.IsStartElement(typeof(GradientSettings).Name))
			{
				var xmlSerializer = new XmlSerializer(typeof (GradientSettings));
				Gradient = (GradientSettings) xmlSerializer.Deserialize(reader);
				if (reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Converts a <see cref="ItemStyle"/> object to an <see cref="XmlWriter"/> object.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> object. </param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Name", this.GetType().Name);
			if (ShouldSerializeFontStyle())
			{
				writer.WriteAttributeString("FontStyle", FontStyle.ToString());
			}
			if (ShouldSerializeTextAlignment())
			{
				writer.WriteAttributeString("TextAlignment", TextAlignment.ToString());
			}
			if (ShouldSerializeIcon())
			{
				string str = BinarySerializer.ImageToBase64String(this.Icon);
				writer.WriteAttributeString("Icon", str);
			}
			if (ShouldSerializeForeColor())
			{
				writer.WriteAttributeString("ForeColor", this.ForeColor.ToArgb().ToString());
			}
			if (ShouldSerializeBackColor())
			{
				// The field is written, not the getter, so a gradient-derived back color is never
				// persisted.
				writer.WriteAttributeString("BackColor", (m_backColor.ToArgb()).ToString());
			}
			if (ShouldSerializeBorderColor())
			{
				writer.WriteAttributeString("BorderColor", BorderColor.ToArgb().ToString());
			}
			if(ShouldSerializeGradient())
			{
				var xmlSerializer = new XmlSerializer(typeof (GradientSettings));
				xmlSerializer.Serialize(writer, this.Gradient);
			}
		}
	}
}
