using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.InputPanel;
using C1.Util.Licensing;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides a default implementation for displaying a <see cref="C1.Win.InputPanel.C1InputPanel"/> in the details area of a <see cref="C1.Win.FlexGrid.C1FlexGrid"/>.
    /// </summary>
    /// <remarks>
    /// The lifetime of a C1InputPanelRowDetail object is controlled by the <see cref="IC1FlexGridRowDetail"/> interface. 
    /// Its methods are called by the FlexGrid (grid), rather than the application.
    /// </remarks>
    [ToolboxItem(false)]
    public class C1InputPanelRowDetail : UserControl, IC1FlexGridRowDetail
    {
        const int _marginSize = 4;
        /// <summary>
        /// A bit in EditOptions. When it is set, field changes are not committed one by one.
        /// </summary>
        const int NoCommitOnGridFocusLeave = 16;
        static object _BrandingLock = new object();
        static bool? _C1Brand = null;
        BindingSource _bindingSource;
        C1FlexGrid _parentGrid;
        bool _commitEditsOnGridFocus;
        private IContainer components;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1InputPanelRowDetail"/> class.
        /// </summary>
        public C1InputPanelRowDetail()
        {
            // The check is skipped after one success; a throwing check leaves _C1Brand null, so
            // the next instance checks again.
            if (!_C1Brand.HasValue)
            {
                lock (_BrandingLock)
                {
                    ProviderInfo.RequestLicense(typeof(C1InputPanelRowDetail), this);
                    _C1Brand = true;
                }
            }

            InitializeComponent();
        }

        #endregion

        #region IC1FlexGridRowDetail method - Setup/UpdateSize

        /// <summary>
        /// Sets up the design components.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        public virtual void Setup(C1FlexGrid parentGrid, int rowIndex)
        {
            // Binds only once; a panel that already has a source ignores later calls.
            if (parentGrid == null || C1InputPanel.DataSource != null)
            {
                return;
            }

            var items = C1InputPanel.Items;
            // Captured before DataSource is assigned, so the change that assignment makes to Items
            // can be detected below.
            var itemsCount = items.Count;
            var dataMember = parentGrid.DataMember;
            var dataSource = parentGrid.DataSource;

            if (dataSource == null)
            {
                return;
            }
            // A BindingSource of its own over the same source and member. Its Position follows
            // this row without moving the parent grid's current row.
            _bindingSource = new BindingSource(dataSource, dataMember);
            _parentGrid = parentGrid;
            var dataIndex = parentGrid.Rows[rowIndex].DataIndex;
            try
            {
                // A negative DataIndex falls back to the first record.
                _bindingSource.Position = dataIndex < 0 ? 0 : dataIndex;
            }
            catch(Exception exc)
            {
                // A failure to position is reported through the grid's error event, and the panel
                // is left unbound.
                var args = new C1.Win.FlexGrid.GridErrorEventArgs(-1, -1, exc, false);
                if (parentGrid != null) parentGrid.RaiseGridError(args);
                return;
            }
            var bindingContext = parentGrid.BindingContext;
            if (bindingContext != null)
            {
                var manager = bindingContext[dataSource, dataMember] as CurrencyManager;
                if (manager != null)
                {
                    // Copies the parent list's sort onto this binding, but only when both lists
                    // support sorting.
                    var parentList = manager.List as IBindingListView;
                    var detailList = _bindingSource.List as IBindingListView; 
                    if (parentList != null && detailList != null
                        && parentList.SupportsSorting
                        && detailList.SupportsSorting)
                        detailList.ApplySort(parentList.SortDescriptions);
                }
                C1InputPanel.DataSource = _bindingSource;
            }

            // if items were removed - it was already populated
            if (itemsCount != items.Count)
            {
                // remove header
                if (items[0] is InputGroupHeader)
                {
                    // Leading generated items are removed in the order header, navigator,
                    // separator, since a row detail edits only its one row.
                    items.RemoveAt(0);
                }
                // remove Navigator
                if (items[0] is InputDataNavigator)
                {
                    items.RemoveAt(0);
                }
                // remove InputSeparator
                if (items[0] is InputSeparator)
                {
                    items.RemoveAt(0);
                }
            }
            else // we should only set data binding
            {
                // Items defined in advance keep their own sources. Only components with a
                // DataField and no source get the panel's source.
                foreach (var item in items)
                {
                    var component = item as InputComponent;

                    if (component != null &&
                        !string.IsNullOrEmpty(component.DataField) &&
                        component.DataSource == null)
                    {
                        component.DataSource = C1InputPanel.DataSource;
                    }
                }
            }

            // Per-change commits are on unless EditOptions has the NoCommitOnGridFocusLeave bit.
            var commit = (((int)parentGrid.EditOptions & NoCommitOnGridFocusLeave) == 0);
            if (commit == true)
            {
                _commitEditsOnGridFocus = true;
                foreach (var item in items)
                {
                    var component = item as InputComponent;
                    if (component != null)
                        component.ChangeCommitted += Component_ChangeCommitted;
                }
            }
        }

        void Component_ChangeCommitted(object sender, EventArgs e)
        {
            // Pushes the pending edit to the underlying record after each committed field change.
            // A value the record refuses is reported through the grid's error event, as in Setup,
            // and the fields get the record's values back.
            try
            {
                _bindingSource.EndEdit();
            }
            catch (Exception exc)
            {
                _bindingSource.CancelEdit();
                _parentGrid.RaiseGridError(new C1.Win.FlexGrid.GridErrorEventArgs(-1, -1, exc, false));
            }
        }

        /// <summary>
        /// Adjusts the size of a <see cref="C1InputPanelRowDetail"/> object.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        /// <param name="proposedSize">Proposed size for the <see cref="C1InputPanelRowDetail"/> object.</param>
        public virtual void UpdateSize(C1FlexGrid parentGrid, int rowIndex, Size proposedSize)
        {
            Size size = Size.Empty;
            size.Width = proposedSize.Width;

            var items = C1InputPanel.Items;
            if (items != null && items.Count > 0)
            {
                ((Framework.XView)C1InputPanel).Element.Layout();

                // Layout runs first so the item bounds are current. The height is the last item's
                // bottom plus twice the BorderStyle value plus 4. For example, 200 with
                // FixedSingle (1) gives 206. With no items the height stays 0.
                size.Height = items[items.Count - 1].Bounds.Bottom + 2 * (int)BorderStyle + _marginSize;
            }

            Size = size;
        }

        /// <summary>
        /// The grid calls this method before the detail object is removed.
        /// </summary>
        /// <param name="parentGrid"><see cref="C1FlexGrid"/> object that the method populates.</param>
        /// <param name="rowIndex">Row containing related currency manager.</param>
        public virtual void Removing(C1FlexGrid parentGrid, int rowIndex)
        {
            // Detaches the handlers added in Setup. Clearing the flag makes repeated calls do
            // nothing.
            if (_commitEditsOnGridFocus)
            {
                foreach (var item in C1InputPanel.Items)
                {
                    var c = item as InputComponent;
                    if (c != null)
                        c.ChangeCommitted -= Component_ChangeCommitted;
                }
                _commitEditsOnGridFocus = false;
            }

        }

        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by the C1InputPanelRowDetail and optionally releases the managed resources.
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

        private void InitializeComponent()
        {
            this.C1InputPanel = new C1.Win.InputPanel.C1InputPanel();
            ((System.ComponentModel.ISupportInitialize)(this.C1InputPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // C1InputPanel
            // 
            this.C1InputPanel.AutoSizeElement = ((C1.Framework.AutoSizeElement)((C1.Framework.AutoSizeElement.Width | C1.Framework.AutoSizeElement.Height)));
            this.C1InputPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.C1InputPanel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.C1InputPanel.Location = new System.Drawing.Point(0, 0);
            this.C1InputPanel.Name = "C1InputPanel";
            this.C1InputPanel.Size = new System.Drawing.Size(240, 150);
            this.C1InputPanel.TabIndex = 0;
            // 
            // C1InputPanelRowDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.C1InputPanel);
            this.Name = "C1InputPanelRowDetail";
            this.Size = new System.Drawing.Size(240, 150);
            ((System.ComponentModel.ISupportInitialize)(this.C1InputPanel)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Gets the default <see cref="C1.Win.InputPanel.C1InputPanel"/> object.
        /// </summary>
        protected C1.Win.InputPanel.C1InputPanel C1InputPanel;
    }
}
