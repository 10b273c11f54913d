using C1.Win.FlexGrid.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// A header band. It raises PropertyChanged for its own properties, and for Children whenever
    /// the child collection changes.
    /// </summary>
    public class Band : IBand, ICloneable, INotifyPropertyChanged
    {
        private string _name;
        private string _caption;
        private Image _image;
        private string _collapseTo;
        private bool _collapsed;
        private int _colSpan;
        private bool _visible = true;
        private int _rowSpan = 1;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [C1Description("Generic.PropertyChanged", "Occurs when a property value changes.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the band name.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("Band.Name", "Banded column name.")]
        [DefaultValue(null)]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Gets or sets the band caption displayed in the column headers.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Band.Caption", "Text of the band's header cell.")]
        public string Caption
        {
            // When no caption is set, the band name is shown instead.
            get { return _caption ?? Name; }
            set { SetProperty(ref _caption, value); }
        }

        /// <summary>
        /// The caption is serialized only when it was set explicitly, not when it falls back to
        /// Name.
        /// </summary>
        internal bool ShouldSerializeCaption() => _caption != null;

        internal void ResetCaption() => _caption = null;

        /// <summary>
        /// Gets or sets the band image displayed in the column headers.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Band.Image", "Image of the band's header cell.")]
        [DefaultValue(null)]
        public Image Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether band area is visible.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Band.Visible", "Indicates whether to display the band and its children.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return _visible; }
            set { SetProperty(ref _visible, value); }
        }

        /// <summary>
        /// Gets or sets the minimum count of rows.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Band.RowSpan", "Minimum rows number occupied by the band.")]
        [DefaultValue(1)]
        public int RowSpan
        {
            get { return _rowSpan; }
            set { SetProperty(ref _rowSpan, value); }
        }

        /// <summary>
        /// Gets or sets the maximum count of columns.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("Band.ColSpan", "Maximum columns number occupied by the band.")]
        [DefaultValue(0)]
        public int ColSpan
        {
            get { return _colSpan; }
            set { SetProperty(ref _colSpan, value); }
        }

        /// <summary>
        /// Gets or sets a bound column name that will be displayed when the band is collapsed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("Band.CollapseTo", "Indicates which column will be displayed when the band is collapsed.")]
        [DefaultValue(null)]
        public string CollapseTo
        {
            get { return _collapseTo; }
            set { SetProperty(ref _collapseTo, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether band children are collapsed in the column header.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("Band.IsCollapsed", "Indicates whether the band is collapsed.")]
        [DefaultValue(false)]
        public bool IsCollapsed
        {
            get { return _collapsed; }
            set { SetProperty(ref _collapsed, value); }
        }

        /// <summary>
        /// Gets the list of children bands
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("Band.Children", "Collection of child bands and columns.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("C1.Win.FlexGrid.BandedView.Design.FlexGridBandCollectionEditor", typeof(UITypeEditor))]
        public IBandCollection Children { get; }


        public Band()
        {
            Children = new BandCollection();
            Children.CollectionChanged += OnCollectionChanged;
        }

        public Band(string name, string caption = null) : this()
        {
            Name = name;
            // A caption equal to the name is not stored, so it keeps following later changes to
            // Name.
            if (caption != name)
            {
                Caption = caption;
            }
        }

        public Band(string name, string caption, params IBand[] children) : this(name, caption)
        {
            children.ForEach(child => Children.Add(child));
        }

        /// <summary>
        /// Copies only the column's name and caption.
        /// </summary>
        public Band(Column column) : this(column.Name, column.Caption) { }

        /// <summary>
        /// Deep copy. Children are cloned one by one, and an inherited caption stays unset.
        /// </summary>
        internal Band(Band band) : this(band.Name)
        {
            CollapseTo = band.CollapseTo;
            IsCollapsed = band.IsCollapsed;
            Visible = band.Visible;
            ColSpan = band.ColSpan;
            RowSpan = band.RowSpan;
            Image = band.Image;
            if (band.ShouldSerializeCaption())
            {
                Caption = band.Caption;
            }

            band.Children.ForEach(child => Children.Add((IBand)child.Clone()));
        }


        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the change event only when the value really changes. The caller's member name
        /// supplies the property name.
        /// </summary>
        private void SetProperty<TProp>(ref TProp prop, TProp value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException(Strings.Errors.EmptyPropertyName, nameof(propertyName));

            if (!Equals(prop, value))
            {
                prop = value;
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Children)));
        }

        #region ICloneable

        public virtual object Clone()
        {
            return new Band(this);
        }

        #endregion
    }

    [Editor("C1.Win.FlexGrid.BandedView.Design.FlexGridBandCollectionEditor", typeof(UITypeEditor))]
    public class BandCollection : ObservableCollection<IBand>, IBandCollection
    {

        /// <summary>
        /// Returns the first band with that name, or null. Names are not required to be unique.
        /// </summary>
        public IBand this[string name] => this.FirstOrDefault(band => band.Name == name);

        public IBand Add(string name) => Add(name, null);

        /// <summary>
        /// A null column is ignored and returns null, so nothing is added.
        /// </summary>
        public IBand Add(Column column)
        {
            if (column == null)
            {
                return null;
            }

            return column.Name != column.Caption
                ? Add(column.Name, column.Caption)
                : Add(column.Name);
        }

        public IBand Add(string name, string caption)
        {
            Band band = new Band(name, caption);
            Add(band);
            return band;
        }

        public void AddRange(IEnumerable<IBand> collection) => collection.ForEach(item => Add(item));

        public void AddRange(params string[] childNames) => childNames.ForEach(name => Add(name));
    }
}
