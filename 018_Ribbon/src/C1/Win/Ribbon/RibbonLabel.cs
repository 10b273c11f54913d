using System;
using System.Drawing;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Automation.Provider;
using C1.Util.Win;
using C1.Win.Ribbon.Localization;
using C1.Framework;
using C1.Win.Accessibility;
using System.Windows.Automation;

namespace C1.Win.Ribbon
{
	/// <summary>
	/// Represents a control within a RibbonTab used to display text and small image.
	/// </summary>
    public class RibbonLabel : RibbonIconItem
    {
		#region Construction

		/// <summary>
		/// Create a new instance of a <see cref="RibbonLabel"/> class.
		/// </summary>
		public RibbonLabel()
			: this(string.Empty, null)
		{
		}

		/// <summary>
		/// Create a new instance of a <see cref="RibbonLabel"/> class.
		/// </summary>
		/// <param name="text">Item text.</param>
		public RibbonLabel(string text)
			: this(text, null)
		{
		}

		/// <summary>
		/// Create a new instance of a <see cref="RibbonLabel"/> class.
		/// </summary>
		/// <param name="text">Item text.</param>
		/// <param name="smallImage">Item image.</param>
		public RibbonLabel(string text, Image smallImage)
			: base(smallImage, null)
		{
			// The text is assigned after the base constructor, which stores it in the shared
			// label.
			Text = text;
		}
		#endregion

		#region RibbonItem members
		internal override void CreateXRibbonElement()
		{
			// The label uses a ScrollAnchor element. XRibbonLabel casts to that type, so the two
			// must stay in sync.
			XRibbonElement = new ScrollAnchor(this);
		}

		internal override void CreateSharedItem()
		{
			// Text, MinTextWidth and MaxTextWidth all live in this SharedLabel. The SharedLabel
			// property casts to it.
			SharedItem = new SharedLabel(XRibbonLabel);
		}

		/// <include file='CIRibbonItem.xml' path='CIRibbonItem/InitializeNew/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void InitializeNew(RibbonItemCollection collection)
		{
			// A label added in the designer gets the localized default caption.
			Text = Strings.MiscStrings.Label;
		}

		internal override RibbonItemTypeCode GetItemTypeCode()
		{
			return RibbonItemTypeCode.Label;
		}

		internal override string GetDisplayText()
		{
			return Text;
		}
		#endregion

		#region Serialization

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Load"/>.</para>
        /// </summary>
        /// <param name="node">An <see cref="XmlNode"/> containing tag information.</param>
        /// <param name="rc">Reference to <see cref="ISupportDeserialization"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Load(XmlNode node, ISupportDeserialization rc)
		{
			// Common and base icon-item attributes are read before the label-specific ones.
			LoadCommon(node);
			base.Load(node);

			// Missing attributes fall back to an empty string and to 0, the same defaults that
			// Save omits.
			Text = XmlUtil.Read(node, "text", String.Empty);
			// A width of 0 is the default, and Save does not write it.
			MaxTextWidth = XmlUtil.Read(node, "maxTextWidth", 0);
			MinTextWidth = XmlUtil.Read(node, "minTextWidth", 0);
		}
		
        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Save"/>.</para>
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Save(XmlWriter writer)
		{
			// Unlike the container, the label writes its own "labelControl" element, so SaveCommon
			// emits attributes on it.
			writer.WriteStartElement("labelControl");
			SaveCommon(writer);
			// A value equal to the given default is not written, which keeps the XML minimal and
			// matches the defaults in Load.
			XmlUtil.Write(writer, "text", Text, string.Empty);
			XmlUtil.Write(writer, "maxTextWidth", MaxTextWidth, 0);
			XmlUtil.Write(writer, "minTextWidth", MinTextWidth, 0);
			// Extra attributes must come before WriteEndElement closes the element.
			ExtraSaving(writer);
			writer.WriteEndElement();
		}
		#endregion

		#region Public
		/// <summary>
		/// Gets or sets the text associated with the label.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonLabel.Text", "Gets or sets the text associated with the label.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				// The text is held by the shared label, so items that share it see the same value.
				return SharedLabel.Text;
			}
			set
			{
				SharedLabel.Text = value;
			}
		}

		/// <summary>
		/// The minimum width of label text, in pixels.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonLabel.MinTextWidth", "The minimum width of label text, in pixels.")]
		[DefaultValue(0)]
		[Localizable(true)]
		public int MinTextWidth
		{
			get
			{
				return SharedLabel.MinTextWidth;
			}
			set
			{
				SharedLabel.MinTextWidth = value;
			}
		}

		/// <summary>
		/// The maximum width of label text, in pixels.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonLabel.MaxTextWidth", "The maximum width of label text, in pixels.")]
		[DefaultValue(0)]
		[Localizable(true)]
		public int MaxTextWidth
		{
			get
			{
				return SharedLabel.MaxTextWidth;
			}
			set
			{
				SharedLabel.MaxTextWidth = value;
			}
		}
		#endregion

        #region Restrictions
		/// <summary>This property is not supported and does not have any effect.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override Image LargeImage
        {
            get
            {
                // A label has only a small image. The getter always returns null and assignments
                // are dropped.
                return null;
            }
            set
            {
            }
        }

		/// <summary>This property is not supported and does not have any effect.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public override TextImageRelation TextImageRelation
		{
			get
			{
				// This is fixed at Automatic, and the setter does nothing.
				return TextImageRelation.Automatic;
			}
			set
			{

			}
		}

		/// <summary>
		/// Gets or sets a value indicating a group size where this item is always forced to be visible.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override SupportedGroupSizing SupportedGroupSizing
		{
			get
			{
				// This always reads Any, whatever value is assigned.
				return SupportedGroupSizing.Any;
			}
			set
			{

			}
		}
		#endregion

        #region Tools
        private ScrollAnchor XRibbonLabel
        {
            get
            {
                // This cast relies on CreateXRibbonElement having created a ScrollAnchor.
                return (ScrollAnchor)XRibbonElement;
            }
        }
        private SharedLabel SharedLabel
        {
            get
            {
                // This cast relies on CreateSharedItem having created a SharedLabel.
                return (SharedLabel)SharedItem;
            }
        }
		#endregion
	}
}
