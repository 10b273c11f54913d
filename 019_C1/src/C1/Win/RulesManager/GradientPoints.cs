using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using C1.Win.RulesManager.Model;

namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a point of a gradient with the position, color, and type.
	/// </summary>
	public struct GradientPoint : IXmlSerializable
	{
		private GradientPointType _type;

		private float _value;

		private Color _color;

		private float _numericValue;

		/// <summary>
		/// Creates an instance of the <see cref="T:C1.Win.RulesManager.GradientPoint" /> class.
		/// </summary>
		/// <param name="type">Type of the gradient point.</param>
		public GradientPoint(GradientPointType type)
		{
			_type = type;
			// Only MaxValue starts at 1; every other type starts at 0, so a Numeric point begins
			// with NumericValue 0.
			_value = ((type == GradientPointType.MaxValue) ? 1 : 0);
			NumericValue = ((type == GradientPointType.Numeric) ? _value : 0f);
			Color = Color.Empty;
		}

		/// <summary>
		/// Gets or sets the type of the gradient point.
		/// </summary>
		public GradientPointType Type
		{
			get
			{
				return _type;
			}
			private set
			{
				// Because the same type is skipped, NumericValue is recalculated only when the
				// type really changes.
				if (_type != value)
				{
					_type = value;
					// NumericValue mirrors Value only for Numeric points and is 0 for any other
					// type, so switching Numeric to MinValue resets it to 0.
					NumericValue = ((Type == GradientPointType.Numeric) ? Value : 0f);
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the gradient point.
		/// </summary>
		public float Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (_value != value)
				{
					_value = value;
					// Keeps NumericValue equal to Value for Numeric points, e.g. a Numeric point
					// set to 42.5 also gets NumericValue 42.5.
					NumericValue = ((Type == GradientPointType.Numeric) ? Value : 0f);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the gradient point.
		/// </summary>
		public Color Color
		{
			readonly get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		internal float NumericValue
		{
			readonly get
			{
				return _numericValue;
			}
			set
			{
				_numericValue = value;
			}
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// This method is for internal use, see Microsoft's technical document 316881.
		/// You should not call this method, instead see <see cref="M:System.Xml.Serialization.XmlSerializer.Deserialize(System.Xml.XmlReader)" />.
		/// </summary>
		/// <param name="reader">A reader from which to deserialize the object.</param>
		public void ReadXml(XmlReader reader)
		{
			string name = GetType().Name;
			// If the reader is not on a GradientPoint element, nothing is read and the reader is
			// left where it was.
			if (reader.Name != name)
			{
				return;
			}
			if (reader.MoveToAttribute("Type"))
			{
				// Type is read before Value so that the Value setter sees the final type when it
				// derives NumericValue.
				Type = (GradientPointType)System.Enum.Parse(typeof(GradientPointType), reader.GetAttribute("Type"));
			}
			if (reader.MoveToAttribute("Value"))
			{
				// Parsing uses the current culture, as WriteXml does, so a file written under one
				// decimal separator may not read under another.
				Value = float.Parse(reader.GetAttribute("Value"));
			}
			if (reader.MoveToAttribute("Color"))
			{
				// Colours are stored as a signed ARGB integer; a Color.Empty point is written as 0
				// and comes back Empty.
				int argb = int.Parse(reader.GetAttribute("Color"));
				Color = argb == 0 ? Color.Empty : Color.FromArgb(argb);
			}
			// Consumes the element only after its attributes are read, because moving past it
			// would lose them.
			reader.ReadStartElement(name);
		}

		/// <summary>
		/// This method is for internal use, see Microsoft's technical document 316881.
		/// You should not call this method, instead see <see cref="M:System.Xml.Serialization.XmlSerializer.Serialize(System.Xml.XmlWriter,System.Object)" />.
		/// </summary>
		/// <param name="writer">A writer from which to serialize the object.</param>
		public void WriteXml(XmlWriter writer)
		{
			// Only attributes are written; the element itself is opened and closed by the caller's
			// XmlSerializer.
			writer.WriteAttributeString("Type", Type.ToString());
			writer.WriteAttributeString("Value", Value.ToString());
			writer.WriteAttributeString("Color", Color.ToArgb().ToString());
		}
	}

	/// <summary>
	/// Specifies settings of gradient for a <see cref="T:C1.Win.RulesManager.IGradientRule" /> instance.
	/// This class contains the settings of gradient fill for a rule
	/// and is used for representing gradient rules.
	/// <see cref="T:C1.Win.RulesManager.IGradientRule" /> instances will reference instances of
	/// this class when dealing with their gradient settings.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GradientSettings : BaseNotifyPropertyChanged, System.ICloneable, IXmlSerializable
	{
		private GradientPoint[] _histogramPoints;

		private GradientPoint[] _iconPoints;

		private GradientPoint[] _backgroundPoints;

		private Color _histogramColor;

		private bool _isGradientHistogram;

		private IconListKey _iconListKey;

		private float _scale;

		internal float Scale
		{
			get
			{
				return _scale;
			}
			set
			{
				_scale = value;
			}
		}

		/// <summary>
		/// Gets or sets the color that is applied to histogram if <see cref="P:C1.Win.RulesManager.GradientSettings.IsGradientHistogram" /> is false.
		/// </summary>
		public Color HistogramColor
		{
			get
			{
				return _histogramColor;
			}
			set
			{
				SetProperty(ref _histogramColor, value, "HistogramColor");
			}
		}

		internal bool ShouldSerializeHistogramColor()
		{
			// An unset colour is left out of XML, so ReadXml leaves HistogramColor Empty when the
			// attribute is absent.
			return !_histogramColor.IsEmpty;
		}

		internal void ResetHistogramColor()
		{
			// Assigns the field directly, so a reset raises no property change notification.
			_histogramColor = Color.Empty;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the histogram points have gradient diversions.
		/// </summary>
		[DefaultValue(false)]
		public bool IsGradientHistogram
		{
			get
			{
				return _isGradientHistogram;
			}
			set
			{
				SetProperty(ref _isGradientHistogram, value, "IsGradientHistogram");
			}
		}

		/// <summary>
		/// Gets or sets the list of cell icons to use in decorations.
		/// </summary>
		[DefaultValue(IconListKey.None)]
		public IconListKey IconList
		{
			get
			{
				return _iconListKey;
			}
			set
			{
				SetProperty(ref _iconListKey, value, "IconList");
			}
		}

		/// <summary>
		/// Gets or sets the gradient points of histograms. For more information on gradient points see <see cref="T:C1.Win.RulesManager.GradientPoint" />.
		/// </summary>
		[DefaultValue(null)]
		public GradientPoint[] HistogramPoints
		{
			get
			{
				return _histogramPoints;
			}
			set
			{
				SetProperty(ref _histogramPoints, value, "HistogramPoints");
			}
		}

		/// <summary>
		/// Gets or sets the gradient points of icons. For more information on gradient points see <see cref="T:C1.Win.RulesManager.GradientPoint" />.
		/// </summary>
		[DefaultValue(null)]
		public GradientPoint[] IconPoints
		{
			get
			{
				return _iconPoints;
			}
			set
			{
				SetProperty(ref _iconPoints, value, "IconPoints");
			}
		}

		/// <summary>
		/// Gets or sets the gradient points of background. For more information on gradient points see <see cref="T:C1.Win.RulesManager.GradientPoint" />.
		/// </summary>
		[DefaultValue(null)]
		public GradientPoint[] BackgroundPoints
		{
			get
			{
				return _backgroundPoints;
			}
			set
			{
				SetProperty(ref _backgroundPoints, value, "BackgroundPoints");
			}
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// This method is for internal use, see Microsoft's technical document 316881.
		/// You should not call this method, instead see <see cref="M:System.Xml.Serialization.XmlSerializer.Deserialize(System.Xml.XmlReader)" />.
		/// </summary>
		/// <param name="reader">A reader from which to deserialize the object.</param>
		public void ReadXml(XmlReader reader)
		{
			string name = GetType().Name;
			if (reader.Name != name)
			{
				// Returns without reading when the reader is not on a GradientSettings element.
				return;
			}
			if (reader.MoveToAttribute("HistogramColor"))
			{
				HistogramColor = Color.FromArgb(int.Parse(reader.GetAttribute("HistogramColor")));
			}
			if (reader.MoveToAttribute("IsGradientHistogram"))
			{
				IsGradientHistogram = bool.Parse(reader.GetAttribute("IsGradientHistogram"));
			}
			if (reader.MoveToAttribute("IconList"))
			{
				IconList = (IconListKey)System.Enum.Parse(typeof(IconListKey), reader.GetAttribute("IconList"));
			}
			// A self-closing element carries only attributes; reading on would try to consume
			// child nodes that do not exist.
			reader.MoveToElement();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement(name);
			// The point lists are read in the fixed order HistogramPoints, IconPoints,
			// BackgroundPoints; a list out of that order is not read.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(GradientPoint[]));
			if (reader.IsStartElement("HistogramPoints"))
			{
				reader.ReadStartElement("HistogramPoints");
				HistogramPoints = (GradientPoint[])xmlSerializer.Deserialize(reader);
				// Closes the wrapper element only when the reader stands on its end tag after the
				// array has been read.
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
				}
			}
			if (reader.IsStartElement("IconPoints"))
			{
				reader.ReadStartElement("IconPoints");
				IconPoints = (GradientPoint[])xmlSerializer.Deserialize(reader);
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
				}
			}
			if (reader.IsStartElement("BackgroundPoints"))
			{
				reader.ReadStartElement("BackgroundPoints");
				BackgroundPoints = (GradientPoint[])xmlSerializer.Deserialize(reader);
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
				}
			}
			// Consumes the GradientSettings end tag so the caller continues after this element.
			if (reader.NodeType == XmlNodeType.EndElement)
			{
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// This method is for internal use, see Microsoft's technical document 316881.
		/// You should not call this method, instead see <see cref="M:System.Xml.Serialization.XmlSerializer.Serialize(System.Xml.XmlWriter,System.Object)" />.
		/// </summary>
		/// <param name="writer">A writer from which to serialize the object.</param>
		public void WriteXml(XmlWriter writer)
		{
			// Attributes are written before any child element, because XmlWriter cannot add
			// attributes once content has started.
			if (ShouldSerializeHistogramColor())
			{
				writer.WriteAttributeString("HistogramColor", HistogramColor.ToArgb().ToString());
			}
			// Only true is written; a missing attribute reads back as the default false.
			if (IsGradientHistogram)
			{
				writer.WriteAttributeString("IsGradientHistogram", IsGradientHistogram.ToString());
			}
			// The default list 0 is omitted, so a missing attribute keeps IconList at its default.
			if (IconList != 0)
			{
				writer.WriteAttributeString("IconList", IconList.ToString());
			}
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(GradientPoint[]));
			// A null list writes no element, while an empty array still writes an empty wrapper.
			if (HistogramPoints != null)
			{
				writer.WriteStartElement("HistogramPoints");
				xmlSerializer.Serialize(writer, HistogramPoints);
				writer.WriteEndElement();
			}
			if (IconPoints != null)
			{
				writer.WriteStartElement("IconPoints");
				xmlSerializer.Serialize(writer, IconPoints);
				writer.WriteEndElement();
			}
			if (BackgroundPoints != null)
			{
				writer.WriteStartElement("BackgroundPoints");
				xmlSerializer.Serialize(writer, BackgroundPoints);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Creates a copy of the gradient settings.
		/// </summary>
		public object Clone()
		{
			// Scale has no XML form; copying it here is how it is carried to a copy.
			GradientSettings gradientSettings = new GradientSettings();
			gradientSettings.Scale = Scale;
			gradientSettings.HistogramColor = HistogramColor;
			gradientSettings.IsGradientHistogram = IsGradientHistogram;
			if (HistogramPoints != null)
			{
				// Each array gets its own copy, so resizing or replacing items in the copy does
				// not change this instance; GradientPoint is a struct, so items are copied by
				// value.
				gradientSettings.HistogramPoints = new GradientPoint[HistogramPoints.Length];
				for (int i = 0; i < HistogramPoints.Length; i++)
				{
					gradientSettings.HistogramPoints[i] = HistogramPoints[i];
				}
			}
			gradientSettings.IconList = IconList;
			if (IconPoints != null)
			{
				gradientSettings.IconPoints = new GradientPoint[IconPoints.Length];
				for (int j = 0; j < IconPoints.Length; j++)
				{
					gradientSettings.IconPoints[j] = IconPoints[j];
				}
			}
			if (BackgroundPoints != null)
			{
				gradientSettings.BackgroundPoints = new GradientPoint[BackgroundPoints.Length];
				for (int k = 0; k < BackgroundPoints.Length; k++)
				{
					gradientSettings.BackgroundPoints[k] = BackgroundPoints[k];
				}
			}
			return gradientSettings;
		}
	}
}
