using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
 
using C1.Framework;
using C1.Win.RulesManager.Model;
using System;
using System.ComponentModel;
namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a range of items which is used when defining a rule. 
	/// </summary>
	public class ItemRange : BaseNotifyPropertyChanged, IItemRange, IEquatable<IItemRange>
	{

		private int m_firstItem;
		private int m_lastItem;

		/// <summary>
		/// Constructor without parameters.
		/// </summary>
		public ItemRange()
		{
		}

		/// <summary>
		/// Constructor using instance prototype.
		/// </summary>
		/// <param name="prototype">The instance prototype. </param>
		public ItemRange(ItemRange prototype)
			: this(prototype.FirstItem, prototype.LastItem)
		{
		}

		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		/// <param name="first">Item index where the range begins. </param>
		/// <param name="last">Item index where the range ends. </param>
		public ItemRange(int first, int last)
		{
			this.FirstItem = first;
			this.LastItem = last;
		}

        /// <summary>
        /// Constructor with parameters. The range parameter should be specified as a string
        /// with the following format: "firstItem : endItem".
        /// This version of the constructor is primarily for use by the design-time infrastructure.
        /// </summary>
		public ItemRange(string range) : this()
		{
            if (string.IsNullOrEmpty(range))
				return;
			var items = range.Split(':');
            // The text must be exactly "first:last", otherwise both values stay 0.
            if (items.Length != 2) 
				return;

            // Unlike the setters, a failed parse stores -1 here, which bypasses the non-negative
            // rule and the change notification.
            if (!int.TryParse(items[0], out m_firstItem))
                m_firstItem = -1;

            if (!int.TryParse(items[1], out m_lastItem))
                m_lastItem = -1;
		}

		/// <summary>
		/// Gets or sets the first item index applies format.
		/// </summary>
		[DefaultValue(0)]
		public int FirstItem 
		{
			get
			{
				return this.m_firstItem;
			}
			set 
			{
				// Negative values are ignored silently, and the previous value is kept.
				if (value >= 0)
				{
                    this.SetProperty(ref this.m_firstItem, value, "FirstItem");
				}
			}
		}


		/// <summary>
		/// Gets or sets the last item index applies format.
		/// </summary>
		[DefaultValue(0)]
		public int LastItem 
		{ 
			get
			{
				return this.m_lastItem;
			}
			set 
			{ 
				if (value >= 0)
				{
                    this.SetProperty(ref this.m_lastItem, value, "LastItem");
				}
			}
		}

		
		/// <summary>
		/// Sets the range of items. 
		/// </summary>
		/// <param name="firstItem">The start index of the group of items. </param>
		/// <param name="lastItem">The end index of the group of items. </param>
		/// <param name="fields">The name of fields. </param>
		public void SetRange(int firstItem, int lastItem, params string[] fields)
		{
			FirstItem = firstItem;
			// The fields argument exists only for the interface and is ignored.
			LastItem = lastItem;
		}

		/// <summary>
		/// Returns a value that determines whether the item is in the range.
		/// </summary>
		/// <param name="item">Item index to determine if/where included in the range. </param>
		/// <param name="field">The field of the item. </param>
		/// <returns>true if the <paramref name="item"/> falls in the range, otherwise, false. </returns>
		public bool IsInRange(int item, string field)
		{
			// Ordering the bounds lets a reversed range such as 5..2 still cover 2..5. The field
			// name is ignored.
			var minimum = Math.Min(FirstItem, LastItem);
			var maximum = Math.Max(FirstItem, LastItem);
			return item >= minimum && item <= maximum;
		}

        /// <summary>
        /// Returns a string that represents the current range. The string
        /// result has the following format: "firstItem : endItem".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}", this.m_firstItem, this.m_lastItem);
        }

		/// <summary>
		/// Makes a deep copy of current <see cref="ItemRange"/> object.
		/// </summary>
		/// <returns>A copy of the current range. </returns>
		public object Clone()
		{
			return new ItemRange(this);
		}

		/// <summary>
		/// Returns a value that indicates whether current instance has the same value as another instance.
		/// </summary>
		/// <param name="other">An <see cref="IItemRange"/> object to compare. </param>
		/// <returns>true if the two values are the same; otherwise, false. </returns>
		public bool Equals(IItemRange other)
		{
			var instance = other as ItemRange;
			return instance != null ? (instance.FirstItem == FirstItem && instance.LastItem == LastItem) : false;
		}

		/// <summary>
		/// Gets the <see cref="IItemRange.Fields"/>, <see cref="IItemRange.FirstItem"/> and <see cref="IItemRange.LastItem"/> for further comparing with another <see cref="IItemRange"/>.
		/// </summary>
		/// <param name="other">An <see cref="IItemRange"/> object to compare. </param>
		/// <returns>true if the two values are the same; otherwise, false. </returns>
		public override bool Equals(object other)
		{
			return this.Equals(other as IItemRange);
		}

		/// <summary>
		/// Gets a hash code value for the ItemRange.
		/// </summary>
		/// <returns>A hash code value for the ItemRange. </returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region XmlSerialization

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Initializes the current object using <see cref="XmlReader"/> object.
		/// </summary>
		/// <param name="reader">The <see cref="XmlReader"/> object. </param>
		public void ReadXml(XmlReader reader)
		{
			string name = this.GetType().Name;
			if (reader.Name != name)
				return;
			if (reader.MoveToAttribute("FirstItem"))
				this.FirstItem = int.Parse(reader.GetAttribute("FirstItem"));
			if (reader.MoveToAttribute("LastItem"))
				this.LastItem = int.Parse(reader.GetAttribute("LastItem"));
			// The attributes are read first, because this call moves the reader past them.
			reader.ReadStartElement(name);
		}

		/// <summary>
		/// Converts an instance of a <see cref="IItemRange"/> to an <see cref="XmlWriter"/> object.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> object. </param>
		public void WriteXml(XmlWriter writer)
		{
            XmlUtil.Write(writer, "FirstItem", FirstItem, 0);
            XmlUtil.Write(writer, "LastItem", LastItem, 0);
		}
		#endregion
	}
}
