using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using C1.Framework;

using C1.Win.RulesManager.Model;

namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a range of items which is used when defining a rule. 
	/// </summary>
	public class CustomItemRange : BaseNotifyPropertyChanged, IItemRange, IEquatable<IItemRange>
	{

		private int m_firstItem;
		private int m_lastItem;
        /// <summary>
        /// A set keeps field names unique; duplicates from any input collapse into a single entry.
        /// </summary>
        private HashSet<string> m_fields;

		/// <summary>
		/// Constructor without parameters.
		/// </summary>
		public CustomItemRange()
		{
            this.m_fields = new HashSet<string>();
		}

		/// <summary>
		/// Constructor using instance prototype.
		/// </summary>
		/// <param name="prototype">The instance prototype. </param>
		public CustomItemRange(CustomItemRange prototype) : this(prototype.FirstItem, prototype.LastItem, prototype.Fields)
		{
		}

		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		/// <param name="first">Item index where the range begins. </param>
		/// <param name="last">Item index where the range ends. </param>
		/// <param name="fields">The fields this range applies to in the .NET managed collection, like "[Transactions.0][Transactions.1]". </param>
		public CustomItemRange(int first, int last, IEnumerable<string> fields)
			: this()
		{
			this.FirstItem = first;
			this.LastItem = last;
			this.SetFields(fields);
		}

		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		/// <param name="first">Item index where the range begins. </param>
		/// <param name="last">Item index where the range ends. </param>
		/// <param name="fields">The fields this range applies to in the .NET managed collection, like "[Transactions.0][Transactions.1]". </param>
		public CustomItemRange(int first, int last, params string[] fields)
			: this()
		{
			this.FirstItem = first;
			this.LastItem = last;
			this.SetFields(fields);
		}

        /// <summary>
        /// Constructor with parameters. The range parameter should be specified as a string
        /// with the following format: "firstItem : endItem : [fieldName1],[fieldName2],……".
        /// This version of the constructor is primarily for use by the design-time infrastructure.
        /// </summary>
		public CustomItemRange(string range) : this()
		{
            if (string.IsNullOrEmpty(range)) 
                return;
            var items = range.Split(':');
            if (items.Length < 3) return;

            // A failed parse leaves the value at 0. These fields are written directly, so the
            // setter's non-negative check and change notification are bypassed and negative
            // numbers are kept.
            int.TryParse(items[0], out m_firstItem);
            int.TryParse(items[1], out m_lastItem);
            // Only names wrapped in brackets are kept. Example: "1:5:[A],[B]" gives rows 1..5 with
            // fields A and B; an entry without brackets is dropped.
            foreach (var a in items[2].Split(','))
            {
                string field = GetFieldName(a);
                if (!string.IsNullOrEmpty(field))
                    m_fields.Add(field);
            }
        }

        private string GetFieldName(string a)
        {
            // The text between the first '[' and the first ']' is taken. Empty brackets or a ']'
            // before the '[' gives null.
            int startIndex = a.IndexOf('[') + 1;
            int endIndex = a.IndexOf(']');
            if (startIndex > 0 && endIndex > startIndex)
                return a.Substring(startIndex, endIndex - startIndex);

            return null;
        }

        private void SetFields(IEnumerable<string> a)
		{
            m_fields.Clear();
			if (a == null)
				return;

			foreach (var s in a)
			{
				if (!string.IsNullOrEmpty(s))
					m_fields.Add(s);
			}
		}

        /// <summary>
        /// Returns a string that represents the current range. The string
        /// result has the following format: "firstItem : endItem : [fieldName1],[fieldName2],……".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}", m_firstItem, this.m_lastItem, string.Join(",", this.m_fields.Select(x => "[" + x + "]")));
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
					this.SetProperty(ref this.m_firstItem, value, "FirstItem");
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
					this.SetProperty(ref this.m_lastItem, value, "LastItem");
			}
		}

		/// <summary>
		/// Gets or sets the field names of the range.
		/// </summary>
		[DefaultValue(null)]
		public string[] Fields 
		{
			get
			{
                // An empty set is reported as null, not as an empty array; WriteXml and Equals
                // both depend on this.
                if (this.m_fields.Count == 0)
                    return null;

                string[] ret = new string[this.m_fields.Count];
                this.m_fields.CopyTo(ret, 0);
                return ret;
			}
			set
			{
                this.SetFields(value);
				this.OnPropertyChanged("Fields");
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
			LastItem = lastItem;
			SetFields(fields);
		}

		/// <summary>
		/// Returns a value that determines whether the item is in the range.
		/// </summary>
		/// <param name="item">Item index to determine if/where included in the range. </param>
		/// <param name="field">The field of the item. </param>
		/// <returns>true if the <paramref name="item"/> falls in the range, otherwise, false. </returns>
		public bool IsInRange(int item, string field)
		{
			// Both the field and the item index must match. The bounds are ordered first, so a
			// range given as first=5, last=2 still covers items 2..5.
			if (this.m_fields.Contains(field))
			{
				var minimum = Math.Min(FirstItem, LastItem);
				var maximum = Math.Max(FirstItem, LastItem);
				return item >= minimum && item <= maximum;
			}
			return false;
		}
	
		/// <summary>
		/// Makes a deep copy of current <see cref="CustomItemRange"/> object.
		/// </summary>
		/// <returns>A copy of the current range. </returns>
		public object Clone()
		{
			return new CustomItemRange(this);
		}

		/// <summary>
		/// Returns a value that indicates whether current instance has the same value as another instance.
		/// </summary>
		/// <param name="other">An <see cref="IItemRange"/> object to compare. </param>
		/// <returns>true if the two values are the same; otherwise, false. </returns>
		public bool Equals(IItemRange other)
		{
			var instance = other as CustomItemRange;
			if (instance != null)
			{
                var fields = instance.Fields;
                if (fields == null)
                    return this.m_fields.Count == 0 && instance.FirstItem == FirstItem && instance.LastItem == LastItem;
                // Equal counts plus a subset check give set equality in any order, since both
                // sides are free of duplicates.
                if (fields.Length == this.m_fields.Count)
                    return this.m_fields.IsSubsetOf(instance.Fields) && instance.FirstItem == FirstItem && instance.LastItem == LastItem;
			}
			return false;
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
			// The hash comes from the object identity, so two ranges that compare equal can still
			// hash differently.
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
			// Attributes must be read before this call moves past the start element.
			reader.ReadStartElement(name);
			if (reader.IsStartElement("Fields"))
			{
				reader.ReadStartElement("Fields");
				var xmlSerializer = new XmlSerializer(typeof(string[]));
				// Deserializing the string array replaces every field, and null or empty names are
				// dropped by SetFields.
				this.Fields = (string[]) xmlSerializer.Deserialize(reader);
				if (reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();
			}
			if (reader.NodeType == XmlNodeType.EndElement)
				reader.ReadEndElement();
		}

		/// <summary>
		/// Converts an instance of a <see cref="IItemRange"/> to an <see cref="XmlWriter"/> object.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> object. </param>
		public void WriteXml(XmlWriter writer)
		{
            // Values equal to 0 are passed as the default, so a missing attribute reads back as
            // the initial 0.
            XmlUtil.Write(writer, "FirstItem", FirstItem, 0);
            XmlUtil.Write(writer, "LastItem", LastItem, 0);
            if (Fields != null)
			{
				writer.WriteStartElement("Fields");
				var xmlSerializer = new XmlSerializer(typeof(string[]));
				xmlSerializer.Serialize(writer, this.Fields);
				writer.WriteEndElement();
			}
		}
		#endregion
	}
}
