using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security.Cryptography;
using C1.FenleVel.Export;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Contains options that specify how C1PrintPreviewDialog behaves.
	/// </summary>
	[TypeConverter(typeof(C1.Win.FenleVel.ExportOptions.TypeConverter))]
	public class ExportOptions
	{
		#region Fields

		private ArrayList _externalList = new ArrayList();
		private string _defaultFormatKey = string.Empty;
		#endregion
		#region Constructors and Disposers
		/// <summary>
		/// Initializes a new instance of the <see cref="ExportOptions"/> class using default values.
		/// </summary>
		public ExportOptions()
		{
			// The list is built once, in registry order, and that order fixes every index used by
			// this class. Providers with a negative PreferredOrdinal are never offered, and the
			// same filter is repeated in GetStandardValues.
			foreach (ExportProvider current in ExportProviders.RegisteredProviders)
			{
				ExportProvider export = current;
				// create ExporterOptions object for each export provider which is visible for users
				if (current != null && current.PreferredOrdinal >= 0)
				{
					_externalList.Add(new ExporterOptions(export));
				}
			}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Designer save path. Only entries that differ from their provider defaults are returned.
		/// The first pass counts them so the array can be sized exactly, and the second fills it in
		/// list order. With no changes, this returns an empty array, not null.
		/// </summary>
		private ExporterOptions[] _GetExporterOptions()
		{
			int count = 0;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ShouldSerialize())
				{
					count++;
				}
			}
			ExporterOptions[] options = new ExporterOptions[count];
			int index = 0;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ShouldSerialize())
				{
					options[index++] = this[i];
				}
			}
			return options;
		}

		/// <summary>
		/// Designer load path. Entries are matched to the existing list by format key and copied in
		/// place, so the list never grows. An entry with no provider, or whose key matches no
		/// listed provider, is silently dropped.
		/// </summary>
		private void _SetExporterOptions(ExporterOptions[] options) // for serialization
		{
			foreach (ExporterOptions temp in options)
			{
				if (temp.ExportProvider != null)
				{
					int index = IndexByExportProviderFormatKey(temp.ExportProvider.FormatKey);
					if (index != -1)
					{
						this[index].AssignFrom(temp);
					}
				}
			}
		}
		#endregion
		#region Internal
		/// <summary>
		/// True when a default format key is set, even one that matches no listed provider, or when
		/// any single exporter differs from its provider defaults.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal bool ShouldSerialize()
		{
			if (!string.IsNullOrEmpty(DefaultFormatKey))
			{
				return true;
			}
			foreach (ExporterOptions temp in _externalList)
			{
				if (temp.ShouldSerialize())
					return true;
			}
			return false;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Sets <see cref="ExportOptions"/> instance properties to their default values.
		/// </summary>
		public void Reset()
		{
			foreach (ExporterOptions temp in _externalList)
			{
				temp.Reset();
			}
		}
		#endregion
		#region ExportProvider handling
		/// <summary>
		/// Returns the index (according to ExportOptions' index(Int32)) of the ExporterOptions instance
		/// corresponding to an ExportProvider.
		/// </summary>
		/// <param name="exportProvider">The export provider.</param>
		/// <returns>The index of the associated export options.</returns>
		public int IndexByExportProvider(ExportProvider exportProvider)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ExportProvider == exportProvider)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index (according to ExportOptions' index(Int32)) of the ExporterOptions instance
		/// corresponding to the given ExportProvider format key.
		/// </summary>
		public int IndexByExportProviderFormatKey(string exportProviderFormatKey)
		{
			for (int i = 0; i < Count; i++)
			{
				// Ordinal, case-sensitive string equality. If two providers share a key, only the
				// first one is found.
				if (this[i].ExportProvider.FormatKey == exportProviderFormatKey)
					return i;
			}
			return -1;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the default export provider used by the control by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DefaultValue("")]
		public string DefaultFormatKey
		{
			get { return _defaultFormatKey; }
			set { _defaultFormatKey = value; }
		}

		/// <summary>
		/// Gets or sets the default export provider used by the control by default.
		/// </summary>
		[TypeConverterAttribute(typeof(DefaultProviderTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExportProvider DefaultProvider
		{
			get
			{
				// An empty key or a key with no listed provider gives null here, even though
				// DefaultFormatKey keeps its text.
				ExporterOptions option = this[DefaultFormatKey];
				return option == null ? null : option.ExportProvider;
			}

			set
			{
				// A null provider is stored as the empty key, which DefaultFormatKey treats as "no
				// default".
				if (value != null)
				{
					DefaultFormatKey = value.FormatKey;
				}
				else
				{
					DefaultFormatKey = string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Count
		{
			get { return _externalList.Count; }
		}

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">index of the element.</param>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExporterOptions this[int index]
		{
			get { return (ExporterOptions)_externalList[index]; }
		}

		/// <summary>
		/// Returns the ExporterOptions associated with the specified ExportProvider type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExporterOptions this[Type exportProviderType]
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
					// This also matches subclasses of the given type, and the first listed match
					// is returned. A null type throws.
					if (exportProviderType.IsInstanceOfType(this[i].ExportProvider))
					{
						return this[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the ExporterOptions associated with the ExportProvider identified by the given format key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExporterOptions this[string exportProviderFormatKey]
		{
			get
			{
				int index = IndexByExportProviderFormatKey(exportProviderFormatKey);
				if (index == -1)
					return null;
				return this[index];
			}
		}
		#endregion
		#region ICustomTypeDescriptor-like converter
		// These are the converters that allow a bit more customization of the
		// designer props pane. They are associated with ExportOptions and ExporterOptions classes.
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Used for serialization.")]
		public ExporterOptions[] Content
		{
			get { return _GetExporterOptions(); }
			set { _SetExporterOptions(value); }
		}

		/// <summary>
		/// Provides a type converter for the <see cref="DefaultProvider"/> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected class DefaultProviderTypeConverter : ExportOptions.TypeConverter
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool IsValid(ITypeDescriptorContext context, object value)
			{
				return value is ExportProvider;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
			{
				if (type == typeof(string))
					return true;
				return base.CanConvertFrom(context, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
			{
				if (type == typeof(string))
					return true;
				return base.CanConvertTo(context, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				// A string is taken as a format key. The registry decides what is returned for a
				// key it does not know.
				if (value.GetType() == typeof(string))
				{
					string formatKey = (string)value;
					return ExportProviders.RegisteredProviders.FindExportProviderByFormatKey(formatKey);
				}
				return base.ConvertFrom(context, culture, value);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
			{
				// A null provider converts to the empty string, which mirrors what the
				// DefaultProvider setter stores for null.
				if (type == typeof(string))
				{
					ExportProvider provider = value as ExportProvider;
					if (provider == null)
						return string.Empty;
					return provider.FormatKey;
				}
				return base.ConvertTo(context, culture, value, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				List<ExportProvider> providers = new List<ExportProvider>();
				foreach (ExportProvider current in ExportProviders.RegisteredProviders)
				{
					if (current != null && current.PreferredOrdinal >= 0)
					{
						providers.Add(current);
					}
				}
				return new StandardValuesCollection(providers);
			}

			/// <summary>
			/// Only registered, user-visible providers can be chosen; typed text is not accepted as
			/// a new value.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
		}

		/// <summary>
		/// Provides a custom type converter for <see cref="ExportOptions"/> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class TypeConverter : System.ComponentModel.TypeConverter
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
			{
				return base.ConvertTo(context, culture, value, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributeFilter)
			{
				// Slot 0 holds DefaultProvider, and slots 1 to Count hold one entry per exporter
				// in list order. For example, three exporters give four descriptors.
				ExportOptions options = (ExportOptions)value;
				// create array to accomodate the returned props
				PropertyDescriptor[] props = new PropertyDescriptor[options.Count + 1];
				// create the attributes of DefaultProvider Property
				Attribute[] defProviderAttrs = new Attribute[2];
				defProviderAttrs[0] = new TypeConverterAttribute(typeof(ExportOptions.DefaultProviderTypeConverter));
				defProviderAttrs[1] = new DescriptionAttribute(Strings.Export.DefaultProviderDesc);
				// create Property for DefaultProvider
				props[0] = new DefaultProviderPropertyDescriptor(defProviderAttrs, context);
				int curIndex = 1;
				for (int i = 0; i < options.Count; i++)
				{
					// create the attributes for current ExporterOptions Property
					Attribute[] attributs = new Attribute[2];
					// A null ExportProvider here would throw. The constructors of ExporterOptions
					// prevent that.
					attributs[0] = new DescriptionAttribute(string.Format(Strings.Export.OptionsForExporterFmt, options[i].ExportProvider.FormatName));
					// Changing any exporter setting refreshes the whole grid, because visibility
					// of sibling properties depends on provider capabilities.
					attributs[1] = new RefreshPropertiesAttribute(RefreshProperties.All);
					// add descriptor for ExporterOptions
					props[curIndex++] = new ExporterOptionsPropertyDescriptor(options[i], attributs, context);
				}
				return new PropertyDescriptorCollection(props);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			#region Property Descriptors
			// These are PropertyDescriptor classes used to provide a "fake" readonly
			// designer property that when expanded shows information about ExportOptions' items.
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected class DefaultProviderPropertyDescriptor : SimplePropertyDescriptor
			{
				/// <summary>
				/// The descriptor name starts with a tab character, so it sorts ahead of the
				/// per-format entries, which are named by format key, whenever the grid orders
				/// properties by name. Because it is a plain name, it is never matched against a
				/// real member.
				/// </summary>
				[EditorBrowsable(EditorBrowsableState.Never)]
				public DefaultProviderPropertyDescriptor(Attribute[] attributes, ITypeDescriptorContext context) : base(typeof(ExportOptions), "\tDefaultProvider", typeof(ExportProvider), attributes)
				{
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override bool CanResetValue(Object component)
				{
					return true;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override void ResetValue(Object component)
				{
					((ExportOptions)component).DefaultProvider = null;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override bool ShouldSerializeValue(Object component)
				{
					return ((ExportOptions)component).DefaultProvider != null;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override Object GetValue(Object component)
				{
					return ((ExportOptions)component).DefaultProvider;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override void SetValue(Object component, Object value)
				{
					((ExportOptions)component).DefaultProvider = (ExportProvider)value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected class ExporterOptionsPropertyDescriptor : SimplePropertyDescriptor
			{
				private ExporterOptions _exportOptions;
				[EditorBrowsable(EditorBrowsableState.Never)]
				public ExporterOptionsPropertyDescriptor(ExporterOptions exporterOptions, Attribute[] attributes, ITypeDescriptorContext context) : base(typeof(ExportOptions), exporterOptions.ExportProvider.FormatKey, typeof(ExporterOptions), attributes)
				{
					// The captured instance is what is edited. The component passed to GetValue
					// and ResetValue is ignored.
					this._exportOptions = exporterOptions;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override bool CanResetValue(Object component)
				{
					return true;
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override void ResetValue(Object component)
				{
					_exportOptions.Reset();
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override bool ShouldSerializeValue(Object component)
				{
					return _exportOptions.ShouldSerialize();
				}

				[EditorBrowsable(EditorBrowsableState.Never)]
				public override Object GetValue(Object component)
				{
					// return a reference to this ExporterOptions
					return _exportOptions;
				}

				/// <summary>
				/// Nothing is replaced here, because the grid edits the returned ExporterOptions in
				/// place through its expandable converter.
				/// </summary>
				[EditorBrowsable(EditorBrowsableState.Never)]
				public override void SetValue(Object component, Object value)
				{
					// no need to set
				}
			}
			#endregion
		}
		#endregion
	}

	#region ExporterOptions
	/// <summary>
	/// Defines options to be used by an ExportProvider when exporting a document.
	/// </summary>
	/// <remarks>
	/// <para>The class contains settings related to the export option dialog displayed by an ExportProvider
	/// (see the <see cref="ExporterOptions.OptionsDialogClassName"/> and <see cref="ExporterOptions.ShowOptions"/>
	/// properties.</para>
	/// <para><see cref="ExportOptions"/> instances can be
	/// assigned to <see cref="C1PrintPreviewDialog"/> and <see cref="FenleVelPane"/> controls
	/// for customising the export features of the controls.</para>
	/// </remarks>
	/// <seealso cref="C1.Win.FenleVel.ExportOptions"/>
	[Serializable]
	[TypeConverter(typeof(ExporterOptions.TypeConverter))]
	public class ExporterOptions
	{
		internal const bool c_DefShowOptions = true;
		internal const bool c_DefEnabled     = true;

		#region Members

		private ExportProvider _exportProvider;
		private string _optionsDialogClassName;
		private bool _showOptions;
		private bool _preview;
		private bool _enabled;
		#endregion
		#region Constructors and Disposers
		/// <summary>
		/// Initializes a new instance of the <see cref="ExporterOptions"/> class using a given export provider.
		/// </summary>
		/// <param name="exportProvider">An instance of ExportProvider class.</param>
		public ExporterOptions(ExportProvider exportProvider)
		{
			// add check for ExportProvider object
			if (exportProvider == null)
			{
				throw new System.ArgumentException();
			}
			_exportProvider			= (ExportProvider)exportProvider;
			_enabled				= c_DefEnabled;
			// ShowOptions starts from the provider capability, not from c_DefShowOptions. A
			// provider that cannot show options starts with false.
			_showOptions			= _exportProvider.CanShowOptions;
			ResetPreview();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExporterOptions"/> class using the
		/// specified export provider and settings.
		/// </summary>
		/// <param name="exportProvider">An instance of ExportProvider class.</param>
		/// <param name="optionsDialogClassName">Up to the user - can be "" or null.</param>
		/// <param name="enabled">Determines whether or not given ExportProvider dialog will be shown.</param>
		/// <param name="showOptions">Determines whether or not given ExportProvider options will be shown.</param>
		/// <param name="preview">Determines whether or not given ExportProvider preview will be shown.</param>
		public ExporterOptions(ExportProvider exportProvider, string optionsDialogClassName, bool enabled, bool showOptions, bool preview)
		{
			// add check for ExportProvider object
			if (exportProvider == null)
			{
				throw new System.ArgumentException();
			}
			_exportProvider = exportProvider;
			// Rejects settings the provider cannot honour. The checks run before any field is
			// assigned, so a throw leaves no partial state beyond the provider reference.
			if (showOptions && !_exportProvider.CanShowOptions)
			{
				throw new System.ArgumentException();
			}
			if (preview && !_exportProvider.CanShowOptions)
			{
				throw new System.ArgumentException();
			}
			_optionsDialogClassName = optionsDialogClassName;
			_enabled				= enabled;
			_showOptions			= showOptions;
			_preview				= preview;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExporterOptions"/> class using the
		/// specified export provider and settings.
		/// </summary>
		/// <param name="exportProviderFormatKey">Format key of an ExportProvider instance registered in the system.</param>
		/// <param name="optionsDialogClassName">Up to the user - can be "" or <see langword="null"/>.</param>
		/// <param name="enabled">Determines whether or not given ExportProvider dialog will be shown.</param>
		/// <param name="showOptions">Determines whether or not given ExportProvider options will be shown.</param>
		/// <param name="preview">Determines whether or not given ExportProvider preview will be shown.</param>
		public ExporterOptions(string exportProviderFormatKey, string optionsDialogClassName, bool enabled, bool showOptions, bool preview)
			: this(ExportProviders.RegisteredProviders.FindExportProviderByFormatKey(exportProviderFormatKey),
			optionsDialogClassName, enabled, showOptions, preview)
		{
		}

		#endregion
		#region Internal

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal void ResetOptionsDialogClassName()
		{
			_optionsDialogClassName = null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal bool ShouldSerializeOptionsDialogClassName()
		{
			// An override is stored only when it is non-empty, the provider can show options and
			// has a default form, and the name differs from that default's full name. Anything
			// else counts as the default.
			return (_optionsDialogClassName != null) &&
				(_optionsDialogClassName.Length > 0) &&
				(_exportProvider.DefaultOptionsFormClass != null) &&
				_exportProvider.CanShowOptions &&
				(_optionsDialogClassName != _exportProvider.DefaultOptionsFormClass.FullName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal bool ShouldSerialize()
		{
			if (ShouldSerializeOptionsDialogClassName())
			{
				return true;
			}
			if (!_enabled)
			{
				return true;
			}
			if (ShouldSerializePreview())
			{
				return true;
			}
			// The default for ShowOptions is the provider capability, matching the constructor and
			// Reset.
			if (_showOptions != _exportProvider.CanShowOptions)
			{
				return true;
			}
			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal void Reset()
		{
			_enabled = c_DefEnabled;
			_showOptions = _exportProvider.CanShowOptions;
			ResetPreview();
			_optionsDialogClassName = null;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Copy properties from the source object.
		/// </summary>
		/// <param name="source">object to copy from</param>
		public virtual void AssignFrom(ExporterOptions source)
		{
			// This reads the public getters, so OptionsDialogClassName arrives already resolved.
			// The provider is not copied, and the fields are written directly, so the ShowOptions
			// setter check does not run.
			_optionsDialogClassName = source.OptionsDialogClassName;
			_enabled                = source.Enabled;
			_showOptions            = source.ShowOptions;
			_preview                = source.Preview;
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the class name of the export options dialog form.
		/// </summary>
		[C1Description("ExporterOptions.OptionsDialogClassName", "Gets or sets the class name of the export options dialog form.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(C1.Win.FenleVel.Design.ExporterOptionsDialogClassNameDropDownEditor), typeof(UITypeEditor))]
		public string OptionsDialogClassName
		{
			get
			{
				// The getter never returns null. It gives the override, else the provider's
				// default form full name, else the empty string.
				if (ShouldSerializeOptionsDialogClassName())
				{
					return _optionsDialogClassName;
				}

				if (_exportProvider.DefaultOptionsFormClass != null)
				{
					return _exportProvider.DefaultOptionsFormClass.FullName;
				}

				return string.Empty;
			}

			set
			{
				// Null or empty is always accepted, which clears the override. Any other name
				// requires a provider that can show options.
				if (value != null && value.Length > 0 && !_exportProvider.CanShowOptions)
				{
					throw new ArgumentException();
				}
				_optionsDialogClassName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the exporter appears in the default "file save"
		/// dialog of a <see cref="C1PrintPreviewControl"/>.
		/// </summary>
		/// <remarks>
		/// This can be used to allow the user to save in the standard formats (plain text,
		/// Excel, Html) and disable uncommon formats.
		/// </remarks>
		[DefaultValue(true)]
		[C1Description("ExporterOptions.Enabled", "Gets or sets a value indicating whether the exporter appears in the default \"file save\" dialog of a C1PrintPreviewControl.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value;	}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show the export options dialog to the user.
		/// </summary>
		[C1Description("ExporterOptions.ShowOptions", "Gets or sets a value indicating whether to show the export options dialog to the user.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ShowOptions
		{
			get { return _showOptions; }
			set
			{
				// Setting false is always allowed. Setting true throws when the provider has no
				// options dialog.
				if (value == true && !_exportProvider.CanShowOptions)
				{
					throw new ArgumentException();
				}
				_showOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to preview the exported document.
		/// </summary>
		[C1Description("ExporterOptions.Preview", "Gets or sets a value indicating whether to preview the exported document.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Preview
		{
			get { return _preview; }
			set { _preview = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializePreview()
		{
			// Preview is serialized only when it differs from the provider's
			// PreviewOutputFileByDefault.
			return !(this.Preview == _exportProvider.PreviewOutputFileByDefault);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void ResetPreview()
		{
			this.Preview = _exportProvider.PreviewOutputFileByDefault;
		}

		/// <summary>
		/// Gets the <see cref="ExportProvider"/> object associated with this <see cref="ExporterOptions"/>.
		/// </summary>
		[C1Description("ExporterOptions.ExportProvider", "Gets the ExportProvider object associated with this ExporterOptions.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ExportProvider ExportProvider
		{
			get { return _exportProvider; }
		}

		#endregion
		#region TypeConverter
		/// <summary>
		/// Provides a type converter for the <see cref="ExporterOptions"/> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class TypeConverter : ExpandableObjectConverter
		{
			private bool _CanShowProperty(PropertyDescriptor prop, ExporterOptions opts)
			{
				string name = prop.Name;
				// Preview, ShowOptions and OptionsDialogClassName are hidden unless the provider
				// can show options and has a default options form. All other properties are always
				// listed.
				return (name == "Preview" || name == "ShowOptions" || name=="OptionsDialogClassName") ?
					(opts.ExportProvider.CanShowOptions && (opts.ExportProvider.DefaultOptionsFormClass != null))
					: true;
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// Supporting InstanceDescriptor lets the designer write a constructor call into
				// generated code instead of setting properties one by one.
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;
				return base.CanConvertTo (context, destinationType);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
			{
				if (type == typeof(string))
				{
					// The collapsed grid row shows the provider's format name.
					return ((ExporterOptions)value).ExportProvider.FormatName;
				}
				
				if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is ExporterOptions)
				{
					ExporterOptions option = (ExporterOptions)value;
					System.Reflection.ConstructorInfo ci = typeof(ExporterOptions).GetConstructor(new Type[] { typeof(string), typeof(string), typeof(bool), typeof(bool), typeof(bool) });
					if (ci != null)
					{
						// The argument order must match the (string, string, bool, bool, bool)
						// constructor: format key, dialog class, enabled, show options, preview.
						// Loading goes back through that constructor's checks and the registry
						// lookup by key.
						return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { option.ExportProvider.FormatKey, option.OptionsDialogClassName, option.Enabled, option.ShowOptions, option.Preview });
					}
				}
				return base.ConvertTo(context, culture, value, type);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributeFilter)
			{
				PropertyDescriptorCollection cols = base.GetProperties(context, value, attributeFilter);
				ExporterOptions opts = (ExporterOptions)value;
				int cnt = 0;
				// There are two passes, so the array is sized exactly. The first counts the
				// visible descriptors and the second copies them in their original order.
				for (int i = 0; i < cols.Count; i++)
				{
					if (_CanShowProperty(cols[i],opts))
					{
						cnt++;
					}
				}
				PropertyDescriptor[] props = new PropertyDescriptor[cnt];
				int index = 0;
				for (int i = 0;i<cols.Count;i++)
				{
					if (_CanShowProperty(cols[i],opts))
					{
						props[index++] = cols[i];
					}
				}
				
				return new PropertyDescriptorCollection(props);
			}
		}
		#endregion
	}
	#endregion
	#region HistoryOptions

	/// <summary>
	/// Contains options that specify how the preview history behaves.
	/// </summary>
	/// <seealso cref="C1.Win.FenleVel.FenleVelPane.PreviewHistory"/>
	[ToolboxItem(false)]
	public class HistoryOptions : INotifyPropertyChanged, IComponent
	{
		internal const VisitedDocumentStorageEnum DefaultVisitedDocumentStorage = VisitedDocumentStorageEnum.Memory;
		internal const int DefaultMaxHistoryLength = 64;
		internal const int DefaultMaxVisitedDocuments = 10;
		/// <summary>
		/// These flags are the default set of tracked actions, and the same value is declared as
		/// DefaultValue on SavedActions so the designer skips it when unchanged.
		/// </summary>
		internal const HistorySavedActionsEnum DefaultSavedActions =
			  HistorySavedActionsEnum.Continuous
			| HistorySavedActionsEnum.PageLayout
			| HistorySavedActionsEnum.Rows
			| HistorySavedActionsEnum.Cols
			| HistorySavedActionsEnum.HideMarginsState
			| HistorySavedActionsEnum.ShowRulers
			| HistorySavedActionsEnum.ShowPrintableArea
			| HistorySavedActionsEnum.PrintingLayout
			| HistorySavedActionsEnum.PrinterSettings
			| HistorySavedActionsEnum.ZoomMode
			| HistorySavedActionsEnum.ZoomFactor
			| HistorySavedActionsEnum.StartPageChange
			| HistorySavedActionsEnum.HyperlinkJump
			| HistorySavedActionsEnum.Scroll
			| HistorySavedActionsEnum.TextSearch;

		private FenleVelPane _previewPane;

		private ISite _site;

		// IComponent event
		private event EventHandler _disposed;

		/// <summary>
		/// IComponent is implemented so the designer can site this object; Site is only stored and
		/// returned.
		/// </summary>
		event EventHandler IComponent.Disposed
		{
			add
			{
				_disposed += value;
			}
			remove
			{
				_disposed -= value;
			}
		}

		ISite IComponent.Site
		{
			get
			{
				return _site;
			}
			set
			{
				_site = value;
			}
		}

		/// <summary>
		/// This only raises Disposed and releases nothing. Calling it again raises the event again.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_disposed != null)
				_disposed(this, EventArgs.Empty);
		}

		private HistorySavedActionsEnum _historySavedActionsEnum = DefaultSavedActions;
		private int _maxHistoryLength = DefaultMaxHistoryLength;
		private VisitedDocumentStorageEnum _visitedDocumentStorage = DefaultVisitedDocumentStorage;
		private int _maxVisitedDocuments = DefaultMaxVisitedDocuments;

		#region Constructor / Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryOptions"/> class using default values.
		/// </summary>
		public HistoryOptions(FenleVelPane previewPane)
		{
			// A null pane is accepted here, but the SavedActions setter needs one when the value
			// actually changes.
			_previewPane = previewPane;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Raises the <see cref="HistoryOptions.PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">Name of the changed property.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (propertyChanged != null)
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Copies properties from the source object.
		/// </summary>
		/// <param name="source">An object to copy from.</param>
		public virtual void AssignFrom(HistoryOptions source)
		{
			// This goes through the setters, so range checks, change notifications and the pane
			// callback for SavedActions all apply. An invalid source value throws partway, after
			// the earlier properties have been copied.
			MaxHistoryLength = source.MaxHistoryLength;
			SavedActions = source.SavedActions;
			MaxVisitedDocuments = source.MaxVisitedDocuments;
			VisitedDocumentStorage = source.VisitedDocumentStorage;
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets a <see cref="FenleVelPane"/> control whose this HistoryOptions belongs.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public FenleVelPane PreviewPane
		{
			get
			{
				return _previewPane;
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of items stored in preview history.
		/// </summary>
		/// <value>
		/// The maximum number of items between 2 and Int32.MaxValue.
		/// </value>
		/// <exception cref="ArgumentException">If <see cref="MaxHistoryLength"/> is less than 2.</exception>
		/// <remarks>
		/// Use <see cref="MaxVisitedDocuments"/> parameter to control
		/// the number of stored visited documents.
		/// </remarks>
		[Browsable(true), 
		C1Description("HistoryOptions.MaxHistoryLength", "Gets or sets the maximum number of items stored in preview history."), 
		DefaultValue(DefaultMaxHistoryLength)]
		public int MaxHistoryLength
		{
			get
			{
				return _maxHistoryLength;
			}
			set
			{
				// The equality test comes first, so assigning the current value never throws and
				// never raises PropertyChanged.
				if (_maxHistoryLength == value)
					return;
				// The smallest accepted value is 2: assigning 1 or 0 throws, and assigning 2
				// succeeds.
				if (value <= 1)
					throw new ArgumentException(Strings.History.MaxHistoryLimit);
				_maxHistoryLength = value;
				OnPropertyChanged("MaxHistoryLength");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating which kinds of actions are saved in the preview history.
		/// </summary>
		[Browsable(true), 
		C1Description("HistoryOptions.SavedActions", "Gets or sets a value indicating which kinds of actions are saved in the preview history."), 
		DefaultValue(DefaultSavedActions)]
		public HistorySavedActionsEnum SavedActions
		{
			get
			{
				return _historySavedActionsEnum;
			}
			set
			{
				if (_historySavedActionsEnum == value)
					return;
				// The field is updated before the pane is told, so the pane sees the new value
				// through this object. PropertyChanged listeners are notified only after the pane
				// has handled the change.
				HistorySavedActionsEnum oldValue = _historySavedActionsEnum;
				_historySavedActionsEnum = value;
				PreviewPane.ApplyPendingHistory(oldValue, _historySavedActionsEnum);
				OnPropertyChanged("SavedActions");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how to store documents in the preview history.
		/// </summary>
		[Browsable(true), 
		C1Description("HistoryOptions.VisitedDocumentStorage", "Gets or sets a value indicating how to store documents in the preview history."), 
		DefaultValue(DefaultVisitedDocumentStorage)]
		public VisitedDocumentStorageEnum VisitedDocumentStorage
		{
			get
			{
				return _visitedDocumentStorage;
			}
			set
			{
				if (_visitedDocumentStorage == value)
					return;
				_visitedDocumentStorage = value;
				OnPropertyChanged("VisitedDocumentStorage");
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of stored visited documents.
		/// </summary>
		/// <value>
		/// The maximum number of stored visited documents.
		/// </value>
		/// <remarks>
		/// <para>Restored visited document can be used to restore a previously shown state.</para>
		/// <para>Using stored visited documents to restore has the following advantages:</para>
		/// <list type="bullet">
		/// <item><description>restoring is faster;</description></item>
		/// <item><description>working with print lists' tree view navigation;</description></item>
		/// <item><description>document outline is always accessible;</description></item>
		/// </list>
		/// </remarks>
		[Browsable(true), 
		C1Description("HistoryOptions.MaxVisitedDocuments", "Gets or sets the maximum number of stored visited documents."), 
		DefaultValue(DefaultMaxVisitedDocuments)]
		public int MaxVisitedDocuments
		{
			get
			{
				return _maxVisitedDocuments;
			}
			set
			{
				if (_maxVisitedDocuments == value)
					return;
				// As with MaxHistoryLength, the smallest accepted value is 2, but this setter
				// throws ArgumentOutOfRangeException instead.
				if (value <= 1)
					throw new ArgumentOutOfRangeException(Strings.History.MaxVisitedLimit);
				_maxVisitedDocuments = value;
				OnPropertyChanged("MaxVisitedDocuments");
			}
		}

		#endregion

		// INotifyPropertyChanged event
		private event PropertyChangedEventHandler propertyChanged;

		/// <seealso cref="INotifyPropertyChanged.PropertyChanged"/>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				propertyChanged += value;
			}
			remove
			{
				propertyChanged -= value;
			}
		}
	}

	#endregion
}
