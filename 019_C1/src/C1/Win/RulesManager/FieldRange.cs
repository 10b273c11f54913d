using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using C1.Win.RulesManager.Model;

namespace C1.Win.RulesManager
{
	/// <summary>
	/// Represents a range of items which is used when defining a rule. 
	/// </summary>
	public class FieldRange : BaseNotifyPropertyChanged, IItemRange, IEquatable<IItemRange>
	{
		private HashSet<string> m_fields;

		/// <summary>
		/// Constructor without parameters.
		/// </summary>
		public FieldRange()
		{
            this.m_fields = new HashSet<string>();
		}

		/// <summary>
		/// Constructor using instance prototype.
		/// </summary>
		/// <param name="prototype">The instance prototype. </param>
        public FieldRange(FieldRange prototype) : this(prototype.Fields)
        {
        }
			
		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		/// <param name="fields">The fields this range applies to in the .NET managed collection, like "[Transactions.0][Transactions.1]". </param>
        public FieldRange(params string[] fields) : this()
		{
            SetFields(fields);
		}

		/// <summary>
		/// Constructor with parameters.
		/// </summary>
		/// <param name="fields">The fields this range applies to in the .NET managed collection, like "[Transactions.0][Transactions.1]". </param>
        public FieldRange(IEnumerable<string> fields)
            : this()
		{
			SetFields(fields);
		}

        /// <summary>
        /// Constructor with parameters. The range parameter should be specified as a string
        /// with the following format: "[fieldName1],[fieldName2],……".
        /// This version of the constructor is primarily for use by the design-time infrastructure.
        /// </summary>
        public FieldRange(string range) : this()
		{
            if (string.IsNullOrEmpty(range)) 
                return;
            // Each comma-separated entry must be bracketed. Example: "[A],[B]" gives fields A and
            // B.
            foreach (var a in range.Split(','))
            {
                string field = GetFieldName(a);
                if (!string.IsNullOrEmpty(field))
                    m_fields.Add(field);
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
                // An empty set is reported as null, which makes WriteXml skip the Fields element.
                if (this.m_fields.Count == 0)
                    return null;

                string[] ret = new string[this.m_fields.Count];
                this.m_fields.CopyTo(ret, 0);
                return ret;
            }
            set
            {
                SetFields(value);
                this.OnPropertyChanged("Fields");
            }
        }
        
		/// <summary>
		/// Sets the range of items. 
		/// </summary>
		/// <param name="fields">The name of fields. </param>
        public void SetRange(int firstItem, int lastItem, params string[] fields)
		{
			// The item indices are accepted only to satisfy the interface and are ignored.
			Fields = fields;
		}

		/// <summary>
		/// Returns a value that determines whether the item is in the range.
		/// </summary>
        /// <param name="item">Obsolete parameter</param>
        /// <param name="field">The field of the item. </param>
		/// <returns>true if the field falls in the range, otherwise, false. </returns>
		public bool IsInRange(int item, string field)
		{
			// Only the field name is tested; the item index plays no part.
			return this.m_fields.Contains(field);
		}

        /// <summary>
        /// Returns a string that represents the current range. The string
        /// result has the following format: "[fieldName1],[fieldName2],……".
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", this.m_fields.Select(x => "[" + x + "]"));
        }

        private string GetFieldName(string a)
        {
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
		/// Makes a deep copy of current <see cref="FieldRange"/> object.
		/// </summary>
		/// <returns>A copy of the current range. </returns>
		public object Clone()
		{
			return new FieldRange(this);
		}

		/// <summary>
		/// Returns a value that indicates whether current instance has the same value as another instance.
		/// </summary>
		/// <param name="other">An <see cref="IItemRange"/> object to compare. </param>
		/// <returns>true if the two values are the same; otherwise, false. </returns>
		public bool Equals(IItemRange other)
		{
			var instance = other as FieldRange;
            if (instance != null)
			{
                var fields = instance.Fields;
                if (fields == null)
                    return this.m_fields.Count == 0;
                // Equal counts plus a subset check give order-independent equality of the two
                // sets.
                if (fields.Length == this.m_fields.Count)
                    return this.m_fields.IsSubsetOf(fields);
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
			// This type has no attributes, so the start element is consumed at once.
			reader.ReadStartElement(name);
			if (reader.IsStartElement("Fields"))
			{
				reader.ReadStartElement("Fields");
				var xmlSerializer = new XmlSerializer(typeof(string[]));
                this.Fields = (string[])xmlSerializer.Deserialize(reader);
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
