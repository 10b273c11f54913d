using C1.Util.Licensing;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides a default implementation for displaying a <see cref="C1FlexGrid"/> in the details area of another <see cref="C1FlexGrid"/>.
    /// </summary>
    /// <remarks>
    /// The lifetime of a C1FlexGridRowDetail object is controlled by the <see cref="IC1FlexGridRowDetail"/> interface. 
    /// Its methods are called by the FlexGrid (grid), rather than the user.
    /// </remarks>
    [ToolboxItem(false)]
    public class C1FlexGridRowDetail : UserControl, IC1FlexGridRowDetail
    {
        static object _BrandingLock = new object();
        static bool? _C1Brand = null;
        private IContainer components;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGridRowDetail"/> class.
        /// </summary>
        public C1FlexGridRowDetail()
        {
            // RequireLicense throws for unlicensed states and leaves _C1Brand null. In that case
            // the next instance runs the check again; after one success, later instances skip it.
            if (!_C1Brand.HasValue)
            {
                lock (_BrandingLock)
                {
                    ProviderInfo.RequestLicense(typeof(C1FlexGridRowDetail), this);
                    _C1Brand = true;
                }
            }
            InitializeComponent();
        }

        #endregion

        #region IC1FlexGridRowDetail method - Setup/UpdateSize/Removing

        /// <summary>
        /// Releases the unmanaged resources used by the C1FlexGridRowDetail and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///    <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets data context to the actual row.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        public virtual void Setup(C1FlexGrid parentGrid, int rowIndex)
        {
            if (parentGrid == null)
                return;
            var dataSource = parentGrid.DataSource;
            if (dataSource == null)
                return;
            // Binds only once; later calls on an already bound detail do nothing.
            if (C1FlexGrid.DataSource != null)
                return;

            Column col = null;
            // The first column whose data type is a list supplies the child records. byte[] is
            // excluded because it is binary data, not a collection.
            foreach (Column c in parentGrid.Cols)
            {
                var t = c.DataType;
                if ((t != null) && (typeof(System.Collections.IList).IsAssignableFrom(t)) && (t != typeof(byte[])))
                {
                    col = c;
                    break;
                }
            }
            // When no column qualifies, the nested grid is given a null source.
            dataSource = col == null ? null : col[rowIndex];
            C1FlexGrid.DataSource = dataSource;
        }

        /// <summary>
        /// Adjusts the size of a <see cref="C1FlexGridRowDetail"/> object.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        /// <param name="proposedSize">Proposed size for the <see cref="C1FlexGridRowDetail"/> object.</param>
        public virtual void UpdateSize(C1FlexGrid parentGrid, int rowIndex, Size proposedSize)
        {
            Size size = Size.Empty;
            size.Width = proposedSize.Width;
            // The height fits every row. For example, a last row bottom of 120, a scroll bar
            // height of 17 and 4 gives 141. The width is taken from the proposal as is.
            size.Height = SystemInformation.HorizontalScrollBarHeight + C1FlexGrid.Rows[C1FlexGrid.Rows.Count - 1].Bottom + 4;
            Size = size;
        }

        /// <summary>
        /// The grid calls this method before the detail object is removed.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        public virtual void Removing(C1FlexGrid parentGrid, int rowIndex)
        {

        }

        #endregion

        private void InitializeComponent()
        {
            this.C1FlexGrid = new C1.Win.FlexGrid.C1FlexGrid();
            ((System.ComponentModel.ISupportInitialize)(this.C1FlexGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // C1FlexGrid
            // 
            this.C1FlexGrid.ColumnInfo = "10,1,0,0,0,-1,Columns:";
            this.C1FlexGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.C1FlexGrid.Location = new System.Drawing.Point(0, 0);
            this.C1FlexGrid.Name = "C1FlexGrid";
            this.C1FlexGrid.Size = new System.Drawing.Size(240, 150);
            this.C1FlexGrid.TabIndex = 0;
            // 
            // C1FlexGridRowDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.C1FlexGrid);
            this.Name = "C1FlexGridRowDetail";
            this.Size = new System.Drawing.Size(240, 150);
            ((System.ComponentModel.ISupportInitialize)(this.C1FlexGrid)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Gets the default grid object.
        /// </summary>
        protected C1FlexGrid C1FlexGrid;
    }
}
