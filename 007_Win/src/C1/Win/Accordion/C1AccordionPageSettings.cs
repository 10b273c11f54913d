using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using C1.Win.Accordion.Localization;

namespace C1.Win.Accordion
{
    /// <summary>
    /// Provides settings for the user interface of C1Accordion. The C1Accordion.PageSettings property provides access to the settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class C1AccordionPageSettings : INotifyPropertyChanged
	{
		#region Attributes

		/// <summary>
		/// Both icon options start shown, matching their DefaultValue of true.
		/// </summary>
		private bool _showIcon = true;
		private bool _showExpandIcon = true;
		private bool _showCloseButton;
		private bool _needToHighlightWholeHeader = true;
		/// <summary>
		/// A null image means no custom image is set. Null is also the DefaultValue, so a null
		/// image never counts in HasSerializableChanges.
		/// </summary>
		private Image _closeIconImage;
		private Image _expandRightIconImage;
		private Image _expandDownIconImage;
		private Image _collapseDownIconImage;
		private Image _collapseRightIconImage;

        #endregion

		#region Ctor 

		/// <summary>
		/// Default constructor
		/// </summary>
		public C1AccordionPageSettings()
		{
		}

		#endregion

		#region Public members

        /// <summary>
        /// Indicates whether icons will be shown in the headers of the C1AccordionPage.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPageSettings.ShowIcon", "A value that determines whether pages icons are displayed.")]
        [DefaultValue(true)]
        public bool ShowIcon
        {
            get { return _showIcon; }
            // Setters go through SetField, so PropertyChanged fires only when the new value
            // differs from the stored one.
            set { SetField(ref _showIcon, value); }
        }

        /// <summary>
        /// Indicates whether expand icon will be shown in the headers of the C1AccordionPage.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPageSettings.ShowExpandIcon", "A value that determines whether expand icons are displayed.")]
        [DefaultValue(true)]
        public bool ShowExpandIcon
        {
            get { return _showExpandIcon; }
            set { SetField(ref _showExpandIcon, value); }
        }

        /// <summary>
        /// A value that indicates whether close button appears on the pages. The close icon image can be set by the <see cref="CloseIconImage"/> property.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPageSettings.ShowCloseButton", "A value that determines whether close button should be displayed in C1AccordionPage header.")]
        [DefaultValue(false)]
        public bool ShowCloseButton
        {
          get { return _showCloseButton; }
          set { SetField(ref _showCloseButton, value); }
        }

        /// <summary>
        /// A value that indicates whether the whole C1AccordionPage's header should be highlighted or only the icons or text.
        /// </summary>
        /// <remarks>
        ///  This property only affects the clickable area of the C1AccordionPage's header. 
        /// If <b>C1AccordionPageSettings.HighlightWholeHeader</b> is <i>true</i>, the whole header button appears highlighted, otherwise only the header's content.
        /// </remarks>
        [C1Category("Appearance")]
        [C1Description("C1AccordionPageSettings.HighlightWholeHeader", "A value that determines whether C1AccordionPage header or also expand-collapse icons should be highlighted when moving the mouse over the C1AccordionPage header.")]
        [DefaultValue(true)]
        public bool HighlightWholeHeader
        {
            get { return _needToHighlightWholeHeader; }
            set { SetField(ref _needToHighlightWholeHeader, value); }
        }

        /// <summary>
        /// Gets or sets the image displayed in the header of an collapsed C1AccordionPage when ExpandDirection is set to <b>ExpandDirection.Down</b>.
        /// </summary>        
        [C1Description("C1AccordionPageSettings.ExpandDownIconImage", "Gets or sets the image displayed in the header of an collapsed C1AccordionPage when ExpandDirection is set to ExpandDirection.Down.")]
        [DefaultValue(null)]
        public Image ExpandDownIconImage
        {
            get { return _expandDownIconImage; }
            set { SetField(ref _expandDownIconImage, value); }
        }

        /// <summary>
        /// Gets or sets the image displayed in the header of an expanded C1AccordionPage when ExpandDirection is set to <b>ExpandDirection.Down</b>.
        /// </summary>        
        [C1Description("C1AccordionPageSettings.ExpandDownIconImage", "Gets or sets the image displayed in the header of an expanded C1AccordionPage when ExpandDirection is set to ExpandDirection.Down.")]
        [DefaultValue(null)]
        public Image CollapseDownIconImage
        {
            get { return _collapseDownIconImage; }
            set { SetField(ref _collapseDownIconImage, value); }
        }

        /// <summary>
        /// Gets or sets the image displayed in the header of an collapsed C1AccordionPage when ExpandDirection is set to <b>ExpandDirection.Right</b>.
        /// </summary>        
        [C1Description("C1AccordionPageSettings.ExpandRightIconImage", "Gets or sets the image displayed in the header of an collapsed C1AccordionPage when ExpandDirection is set to ExpandDirection.Right.")]
        [DefaultValue(null)]
        public Image ExpandRightIconImage
        {
            get { return _expandRightIconImage; }
            set { SetField(ref _expandRightIconImage, value); }
        }

        /// <summary>
        /// Gets or sets the image displayed in the header of an expanded C1AccordionPage when ExpandDirection is set to <b>ExpandDirection.Right</b>.
        /// </summary>        
        [C1Description("C1AccordionPageSettings.CollapseRightIconImage", "Gets or sets the image displayed in the header of an expanded C1AccordionPage when ExpandDirection is set to ExpandDirection.Right.")]
        [DefaultValue(null)]
        public Image CollapseRightIconImage
        {
            get { return _collapseRightIconImage; }
            set { SetField(ref _collapseRightIconImage, value); }
        }

        /// <summary>
        /// Gets or sets an image that will be shown in the C1AccordionPage header as close icon when <see cref="ShowCloseButton"/> property is set to <i>true</i>.
        /// </summary>
        [C1Description("C1AccordionPageSettings.CloseIconImage", "Gets or sets an image shown in C1AccordionPage header as close icon  when C1AccordionPageSettings.ShowCloseButton is true.")]
        [DefaultValue(null)]
        public Image CloseIconImage
        {
            get { return _closeIconImage; }
            set { SetField(ref _closeIconImage, value); }
        }

        /// <summary>
        /// Returns true as soon as one property that is not hidden from the designer differs from
        /// its DefaultValue, as judged by ShouldSerializeValue. Example: setting ShowCloseButton to
        /// true makes it return true, and after Reset it returns false.
        /// </summary>
        internal bool HasSerializableChanges()
		{
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(this))
            {
                // Hidden properties are skipped even when their value has changed.
                if (descriptor.SerializationVisibility != DesignerSerializationVisibility.Hidden &&
                    descriptor.ShouldSerializeValue(this))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets all settings to their default values.
        /// </summary>
        public void Reset()
        {
            // Each assignment goes through its setter. An event is raised, in this order, only for
            // settings that differ from the default.
            ShowIcon = true;
            ShowExpandIcon = true;
            ShowCloseButton = false;
            HighlightWholeHeader = true;
            ExpandDownIconImage = null;
            CollapseDownIconImage = null;
            ExpandRightIconImage = null;
            CollapseRightIconImage = null;
            CloseIconImage = null;
        }

        /// <exclude/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when properties value changes.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets value of the given field and call OnPropertyChanged.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false and raise no event, so assigning a property its current
            // value is silent.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // propertyName was filled in by the calling setter and is passed on explicitly.
            // Without it, CallerMemberName here would supply "SetField".
            OnPropertyChanged(propertyName);
            // True tells the caller that the field actually changed.
            return true;
        }

        #endregion


	}
}
