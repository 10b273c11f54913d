using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using C1.Framework;
using C1.Win;
using C1.Win.Util;
using System.Linq;

using C1.Win.RulesManager.Model;
namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a conditional formatting rule encapsulating expressions with item style settings and other properties.
	/// </summary>
	public class Rule : BaseNotifyPropertyChanged, IRule
	{
		private ItemRangeCollection m_appliesTo;
		private string m_name;
		private string m_expression;
		private bool m_stopIfTrue;
		private IItemStyleEx m_style;
		private bool m_enabled = true;
	
		/// <summary>
		/// Constructor using instance prototype.
		/// </summary>
		/// <param name="prototype">The instance prototype. </param>
		public Rule(Rule prototype): this()
		{
			this.Name = prototype.Name;
			this.Expression = prototype.Expression;
			this.StopIfTrue = prototype.StopIfTrue;
			this.Enabled = prototype.Enabled;

			if(prototype.AppliesTo != null)
				this.AppliesTo.AddRange((ItemRangeCollection) prototype.AppliesTo.Clone());
			// The style is cloned through ICloneable. A null style stays null, and a style that is
			// not ICloneable throws on the cast.
			this.Style = (IItemStyleEx)((ICloneable) prototype.Style)?.Clone();
		}

		/// <summary>
		/// The constructor without parameters.
		/// </summary>
		public Rule()
		{
			this.AppliesTo = new ItemRangeCollection();
			// Changes to the collection are raised as AppliesTo property changes. The prototype
			// constructor adds copies of its ranges to this collection.
			this.AppliesTo.ListChanged += new ListChangedEventHandler(this.appliesTo_ListChanged);
		}

		/// <summary>
		/// Gets or sets the rule name.
		/// </summary>
		[DefaultValue(null)]
		public string Name
		{
			get
			{
				return this.m_name;
			}
			set
			{
				this.SetProperty(ref this.m_name, value, "Name");
			}
		}

		/// <summary>
		/// Gets or sets the list of items which rule applies to.
		/// </summary>
		[Editor("C1.Win.RulesManager.Design.SelectionRangeUITypeEditor", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ItemRangeCollection AppliesTo
		{
			get
			{
				return this.m_appliesTo;
			}
			private set
			{
				this.SetProperty(ref this.m_appliesTo, value, "AppliesTo");
			}
		}

		internal bool ShouldSerializeAppliesTo()
		{
			// The collection is created in every constructor, so Count is safe here.
			return this.AppliesTo.Count > 0;
		}

		internal void ResetAppliesTo()
		{
			this.AppliesTo.Clear();
		}

		/// <summary>
		/// Gets or sets the style for the matching items.
		/// </summary>
		[DefaultValue(null)]
		public IItemStyleEx Style
		{
			get
			{
				return this.m_style;
			}
			set
			{
				this.SetProperty(ref this.m_style, value, "Style");
			}
		}

		/// <summary>
		/// Gets or sets the expression used by rule to evaluate items.
		/// </summary>
		[DefaultValue(null)]
		public string Expression
		{
			get
			{
				return this.m_expression;
			}
			set
			{
				this.SetProperty(ref m_expression, value, "Expression");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this should be the final rule to process if the rule's expression evaluates to True.
		/// </summary>
		[DefaultValue(false)]
		public bool StopIfTrue
		{
			get
			{
				return this.m_stopIfTrue;
			}
			set
			{
				this.SetProperty(ref this.m_stopIfTrue, value, "StopIfTrue");
			}
		}

		/// <summary>
		/// Gets or sets whether rule is enabled.
		/// </summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get
			{
				return this.m_enabled;
			}
			set
			{
				this.SetProperty(ref this.m_enabled, value, "Enabled");
			}
		}

		/// <summary>
		/// Gets a value indicating if both Style/Expression are set to render.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsValid
		{
			get
			{
				return Style != null && !string.IsNullOrEmpty(m_expression);
			}
		}

		private void appliesTo_ListChanged(object sender, ListChangedEventArgs e)
		{
			this.OnPropertyChanged("AppliesTo");
		}

		/// <summary>
		/// Makes a deep copy of current <see cref="Rule"/> object. 
		/// </summary>
		public object Clone()
		{
			return new Rule(this);
		}

		/// <summary>
		/// Gets default XML schema for serialization.
		/// </summary>
		/// <returns>Returns XML schema. </returns>
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader">A <see cref="XmlReader"/> stream from which to deserialize the object. </param>
		public void ReadXml(XmlReader reader)
		{
			string name = this.GetType().Name;
			if (reader.Name != name)
				return;
			bool isEmpty = reader.IsEmptyElement;
			if (reader.MoveToAttribute("Name"))
				this.Name = reader.GetAttribute("Name");
			if (reader.MoveToAttribute("Expression"))
				this.Expression = reader.GetAttribute("Expression");
			if (reader.MoveToAttribute("StopIfTrue"))
				this.StopIfTrue = bool.Parse(reader.GetAttribute("StopIfTrue"));
			if (reader.MoveToAttribute("Enabled"))
				this.Enabled = bool.Parse(reader.GetAttribute("Enabled"));
			// Attributes must be read before the start element is consumed.
			reader.ReadStartElement(name);
			if (reader.IsStartElement("AppliesTo"))
			{
				if (!reader.IsEmptyElement)
				{
					using (XmlReader range = reader.ReadSubtree())
					{
						// Ranges that were loaded replace the existing ones; an empty AppliesTo
						// element keeps them.
						AppliesTo.Clear();
						XmlSerializer rangeXmlSerializer;
						// A range read leaves the reader on the node after it, which is read only when no
						// range was.
						do
						{
							rangeXmlSerializer = null;
							// The element name picks the concrete range type, and unknown names
							// are skipped.
							switch (reader.Name)
							{
								case "CustomItemRange":
									rangeXmlSerializer = new XmlSerializer(typeof(CustomItemRange));
									break;
								case "FieldRange":
									rangeXmlSerializer = new XmlSerializer(typeof(FieldRange));
									break;
								case "ItemRange":
									rangeXmlSerializer = new XmlSerializer(typeof(ItemRange));
									break;
							}
							if (rangeXmlSerializer != null)
								AppliesTo.Add((IItemRange)rangeXmlSerializer.Deserialize(range));
						} while (rangeXmlSerializer != null && !range.EOF || range.Read());
					}
					if (reader.NodeType == XmlNodeType.EndElement)
						reader.ReadEndElement();
				}
				else
				{
					reader.ReadStartElement("AppliesTo");
				}
			}
			if (reader.IsStartElement(typeof(ItemStyle).Name))
			{
				var xmlSerializer = new XmlSerializer(typeof(ItemStyle));
				// Only ItemStyle can be read back, even though WriteXml serializes whatever
				// runtime type Style has.
				Style = (ItemStyle)xmlSerializer.Deserialize(reader);
			}
			if (!isEmpty)
				reader.ReadEndElement();
		}

		/// <summary>
		/// Converts a object to <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> stream to which the object is serialized. </param>
		public void WriteXml(XmlWriter writer)
		{
			if (this.Name != null)
			{
				writer.WriteAttributeString("Name", this.Name);
			}
			if (this.Expression != null)
			{
				writer.WriteAttributeString("Expression", this.Expression);
			}
			// Only values that differ from the defaults, false and true, are written.
			if (this.StopIfTrue)
			{
				writer.WriteAttributeString("StopIfTrue", this.StopIfTrue.ToString());
			}
			if (!this.Enabled)
			{
				writer.WriteAttributeString("Enabled", this.Enabled.ToString());
			}
			// AppliesTo is never null once constructed, so an AppliesTo element is always written,
			// even when it is empty.
			if (this.AppliesTo != null)
			{
				writer.WriteStartElement("AppliesTo");
				foreach (IItemRange range in this.AppliesTo)
				{
					var xmlSerializer = new XmlSerializer(range.GetType());
					xmlSerializer.Serialize(writer, range);
				}
				writer.WriteEndElement();
			}
			if (this.Style != null)
			{
				var xmlSerializer = new XmlSerializer((this.Style).GetType());
				xmlSerializer.Serialize(writer, this.Style);
			}
		}
	}
}
