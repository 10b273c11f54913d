using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Displays a tree representing the outline nodes (bookmarks) of 
	/// the connected preview pane. 
	/// </summary>
	/// <remarks>
	/// Use the <b>PreviewPane</b> property to specify the connected
	///	preview pane. You can also place the outline view on top of the preview pane,
	///	and it will automatically connect to it. If you need to connect the outline view to a 
	///	pane that is already in-use, set its <b>PreviewPane</b> to null first 
	///	and then connect it to another pane.
	/// </remarks>
	[C1Description("FenleVelOutlineView", "Displays a tree representing the outline nodes of the connected preview pane.")]
	[ToolboxItem(true)]
	[Designer("C1.Win.Design.C1ControlDesigner")]
	[ToolboxBitmap(typeof(FenleVelOutlineView), "FenleVelOutlineView.png")]
	[DesignTimeVisible(true)]
	public class FenleVelOutlineView : System.Windows.Forms.TreeView, INotifyPropertyChanged, Themes.Shared.IC1ThemeControl
	{
		/// <summary>
		/// Value-type key holding the page index a tree node leads to; PageIndex -1 (None) means
		/// the node has no page.
		/// </summary>
		private struct OutlineKey // minimal structure to hold outline node data
		{
			public OutlineKey(int pageIdx)
			{
				PageIndex = pageIdx;
			}

			/// <summary>
			/// Equality through the operators compares only PageIndex, and GetHashCode hashes only
			/// PageIndex.
			/// </summary>
			public override bool Equals(object obj)
			{
				return base.Equals(obj);
			}

			public static bool operator ==(OutlineKey left, OutlineKey right)
			{
				return left.PageIndex == right.PageIndex;
			}

			public static bool operator !=(OutlineKey left, OutlineKey right)
			{
				return left.PageIndex != right.PageIndex;
			}

			public override int GetHashCode()
			{
				return PageIndex.GetHashCode();
			}

			/// <summary>
			/// Static and writable, so callers copy it before changing PageIndex; Tag() works on a
			/// local copy.
			/// </summary>
			public static OutlineKey None = new OutlineKey(-1); // returned when a node has no page

			public int PageIndex;
		}

		#region ** fields

		private FenleVelPane	_preview;
		private bool			_expandAll;
		private bool			_followPreviewPage;
		/// <summary>
		/// Set only while a C1PrintDocument is still generating; OnLayoutDone reads it and clears
		/// it.
		/// </summary>
		private C1PrintDocument _lastPrintDoc;	// to check if rendering is completed
		private C1MultiDocument _lastMultiDoc;
		private PropertyChangedEventHandler	_pcHandler; // property changed event handler
		#endregion

		#region ** constructor/disposal

		/// <summary>
		/// Creates a new instance of the <see cref="FenleVelOutlineView"/> class.
		/// </summary>
		public FenleVelOutlineView()
		{
			C1.Util.Licensing.ProviderInfo.RequestLicense(typeof(FenleVelOutlineView), this);
		}
		
		/// <summary>
		/// Releases all resources used by the <see cref="FenleVelOutlineView"/>.
		/// </summary>
		/// <param name="disposing">
		/// A value indicating whether the method has been called directly or indirectly by
		/// a user's code. Managed and unmanaged resources will be disposed if <b>true</b>,
		/// managed resources only if <b>false</b>.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unhooks the pane's events so the pane does not keep this control alive or call
				// into it after disposal.
				Disconnect();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region ** private methods

		// connect to the preview control
		private void Connect()
		{
			if (PreviewPane == null)
				return;

			// Connect and Disconnect must subscribe and unsubscribe the same three handlers, or
			// stale handlers stay on the pane.
			PreviewPane.PropertyChanged += new PropertyChangedEventHandler(OnPreviewPanePropertyChanged);
			PreviewPane.Pages.PagesChanging += new PagesChangeEventHandler(OnPagesChanging);
			PreviewPane.Pages.PagesChanged += new PagesChangeEventHandler(OnPagesChanged);

			CreateOutline();
		}

		// disconnect from the preview control
		private void Disconnect()
		{
			if (PreviewPane == null)
				return;

			PreviewPane.PropertyChanged -= new PropertyChangedEventHandler(OnPreviewPanePropertyChanged);
			PreviewPane.Pages.PagesChanging -= new PagesChangeEventHandler(OnPagesChanging);
			PreviewPane.Pages.PagesChanged -= new PagesChangeEventHandler(OnPagesChanged);

			// The tree belongs to the pane's document, so it is emptied as soon as the pane is
			// detached.
			ClearTree();
			DetachDocumentHandlers();
		}

		// removes all nodes
		private void ClearTree()
		{
			Nodes.Clear();
		}

		// removes pending document end handlers
		private void DetachDocumentHandlers()
		{
			if (_lastPrintDoc != null)
			{
				_lastPrintDoc.DocumentEnded -= new EventHandler(OnLayoutDone);
				_lastPrintDoc = null;
			}
			if (_lastMultiDoc != null)
			{
				_lastMultiDoc.DocumentEnded -= new EventHandler(OnMultiLayoutDone);
				_lastMultiDoc = null;
			}
		}

		// converts outlines to tree nodes (and calls itself recursively)
		private void AddNodes(C1MultiDocument doc, OutlineNodeCollection outlines, TreeNodeCollection tnc)
		{
			foreach (OutlineNode node in outlines)
			{
				TreeNode tn = new TreeNode(node.Caption);
				// Nodes without a link target keep a null Tag; Tag() maps them to OutlineKey.None,
				// so clicking them does nothing.
				if (node.LinkTarget != null) // the link target may be missing
					tn.Tag = node.LinkTarget.GetDocumentLocation(-1, doc);
				tnc.Add(tn);

				if (node.HasChildren)
					AddNodes(doc, node.Children, tn.Nodes);
			}
		}

		// creates a tree based on the preview document's outlines
		private void AddTreeNodes(C1MultiDocument doc)
		{
			OutlineNodeCollection newOutlines = doc.MakeOutlines();

			AddNodes(doc, newOutlines, Nodes);
		}

		// fills the tree with nodes from the preview pane
		private void CreateOutline()
		{
			// Clearing comes before the null check, so setting PreviewPane to null also leaves an
			// empty tree.
			ClearTree();
			DetachDocumentHandlers();

			if (PreviewPane == null)
				return;

			C1PrintDocument pd = Utils.AsC1PrintDocument(PreviewPane.Document);
			if (pd != null)
			{
				// remove handler just in case
				if (_lastPrintDoc != null)
				{
					_lastPrintDoc.DocumentEnded -= new EventHandler(OnLayoutDone);
					_lastPrintDoc = null;
				}

				// Outlines are read only after generation ends; building them mid-generation would
				// give an incomplete tree.
				if (pd.IsGenerating)
				{
					// plain C1PrintDocument: wait for it to finish rendering before creating the outlines
					_lastPrintDoc = pd;
					_lastPrintDoc.DocumentEnded += new EventHandler(OnLayoutDone);
				}
				else
					AddNodes(Nodes, pd.Outlines, pd); // always generated, use now...
			}
			else if (PreviewPane.Document is C1MultiDocument)
			{
				C1MultiDocument doc = (C1MultiDocument)PreviewPane.Document;

				// remove document handler just in case
				if (_lastMultiDoc != null)
				{
					_lastMultiDoc.DocumentEnded -= new EventHandler(OnMultiLayoutDone);
					_lastMultiDoc = null;
				}

				// Same deferral for a multi-document still in layout; OnMultiLayoutDone rebuilds
				// the tree once DocumentEnded fires.
				if (doc.BusyState == BusyStateEnum.Layout)
				{
					// C1MultiDocument: wait for it to finish rendering before creating the outlines
					_lastMultiDoc = doc;
					_lastMultiDoc.DocumentEnded += new EventHandler(OnMultiLayoutDone);
				}
				else
					AddTreeNodes(doc); // done, use it now
			}
			else if (PreviewPane.Document is System.Collections.IEnumerable)
			{
				// Any other enumerable document is treated as a sequence of pages, and only
				// Metafile items give outline nodes.
				AddTreeNodes((System.Collections.IEnumerable)PreviewPane.Document);
			}

			// expand tree if requested
			if (ExpandTree)
				ExpandAll();
		}


		// preview document done
		private void OnMultiLayoutDone(object s, EventArgs e)
		{
			// Unsubscribes first so this handler runs once per deferred build.
			_lastMultiDoc.DocumentEnded -= new EventHandler(OnMultiLayoutDone);

			// update tree
			ClearTree();
			AddTreeNodes(_lastMultiDoc);
			_lastMultiDoc = null;

			if (ExpandTree)
				ExpandAll();
		}

		// print document done
		private void OnLayoutDone(object s, EventArgs e)
		{
			_lastPrintDoc.DocumentEnded -= new EventHandler(OnLayoutDone);

			// Clears again because the tree may hold nodes added since the wait began.
			ClearTree();
			AddNodes(Nodes, _lastPrintDoc.Outlines, _lastPrintDoc); // we're done, use now...
			_lastPrintDoc = null;

			if (ExpandTree)
				ExpandAll();
		}

		// populate tree with outlines of C1PrintDocument
		private void AddNodes(TreeNodeCollection tnc, OutlineNodeCollection outlines, C1PrintDocument doc)
		{
			foreach (OutlineNode bm in outlines)
			{
				TreeNode tn = new TreeNode();
				tn.Text = bm.Caption;
				if (bm.LinkTarget != null)
					tn.Tag = bm.LinkTarget.GetDocumentLocation(-1, doc);
				tnc.Add(tn);

				// Recurses through tnc[tnc.Count - 1], which is the node just added; an empty
				// Children collection ends the recursion.
				AddNodes(tnc[tnc.Count - 1].Nodes, bm.Children, doc);
			}
		}

		// populate tree with hyperlinks from EMF streams (EMF-based)
		private void AddTreeNodes(System.Collections.IEnumerable emfPages)
		{
			// idx counts every item, including non-metafile ones, so it stays the page position in
			// the enumeration.
			int idx = 0;
			foreach (object o in emfPages)
			{
				Metafile mf = o as Metafile;
				if (mf != null)
				{
					MetafileHyperlinksHelper emfh = new MetafileHyperlinksHelper();
					EmfOutlineHeader[] headers = emfh.GetOutlines(mf, idx, PreviewPane.DpiX, PreviewPane.DpiY);
					foreach (EmfOutlineHeader header in headers)
						AddNode(header);
				}
				idx++;
			}
		}

		/// <summary>
		/// Reads the page from either tag kind; a null node or an unrecognised tag gives None (-1).
		/// </summary>
		private static OutlineKey Tag(TreeNode tn)
		{
			OutlineKey tag = OutlineKey.None;
			if (tn != null)
			{
				if (tn.Tag is DocumentLocation)
					tag.PageIndex = ((DocumentLocation)tn.Tag).PageIndex;
				else if (tn.Tag is EmfOutlineHeader)
					tag.PageIndex = ((EmfOutlineHeader)tn.Tag).PageIdx;
			}
			return tag;
		}

		/// <summary>
		/// Depth-first pre-order search, so a parent on the page is found before its children and
		/// earlier siblings before later ones.
		/// </summary>
		private static TreeNode FirstNodeForPage(TreeNodeCollection tnc, int page)
		{
			foreach (TreeNode tn in tnc)
			{
				OutlineKey tag = Tag(tn);
				if (tag.PageIndex == page)
					return tn;

				TreeNode found = FirstNodeForPage(tn.Nodes, page);
				if (found != null)
					return found;
			}
			return null;
		}

		// select node if StartPageIdx has changed
		private void UpdateSelection()
		{
			if (PreviewPane == null)
				return;

			OutlineKey tag = Tag(SelectedNode);
			// The selection moves only when the current node does not already point at the shown
			// page, so a selected child on the same page stays selected.
			if (tag == OutlineKey.None || tag.PageIndex != PreviewPane.StartPageIdx)
			{
				TreeNode tn = FirstNodeForPage(Nodes, PreviewPane.StartPageIdx);
				// If no node matches the page, the current selection is left as it is.
				if (tn != null)
					SelectedNode = tn;
			}
		}

		// update selection when preview stuff changes
		void OnPreviewPanePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Document":
					CreateOutline();
					break;

				case "StartPageIdx":
					// Selection updates are skipped while hidden; OnVisibleChanged catches up when
					// the control is shown again.
					if (FollowPreviewPage && Visible)
						UpdateSelection();
					break;
			}
		}

		// follow page change when visible
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && FollowPreviewPage)
				UpdateSelection();
		}

		private void OnPagesChanging(object s, PagesChangeEventArgs e)
		{
		}

		// rebuild tree when the pages are reset
		private void OnPagesChanged(object s, PagesChangeEventArgs e)
		{
			switch (e.PagesChangeType)
			{
				// Only a full reset rebuilds the tree; other change kinds leave it alone.
				case PagesChangeTypeEnum.Reset:
					SuspendLayout();
					CreateOutline();
					ResumeLayout(true);
					break;
			}
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseClick(e);

			if (PreviewPane == null)
				return;

			OutlineKey tag = Tag(e.Node);
			// Nodes without a page are ignored, so clicking them never sets StartPageIdx to -1.
			if (tag != OutlineKey.None)
				PreviewPane.StartPageIdx = tag.PageIndex;
		}

		/// <summary>
		/// Adds an EMF-based outline node to the tree.
		/// </summary>
		/// <param name="outlineHeader">The outline header to add.</param>
		private void AddNode(EmfOutlineHeader outlineHeader)
		{
			// get the preceding node, if any
			TreeNode precedingNode = FindPrecedingNode(Nodes, 1, outlineHeader);
			bool lastNode = false;
			if (precedingNode != null)
			{
				TreeNode tn = precedingNode;
				// check if precedingNode is the last one in the tree
				lastNode = (tn.NextNode == null);
				// Walks up while each node is the last child; lastNode ends true only if the node
				// and all its ancestors are last, so it is the final entry of the whole tree.
				for (; ((lastNode) && (tn.Parent != null)); tn = tn.Parent, lastNode = (tn.NextNode == null))
				{
				}
			}
			// A repeated heading (same page, level and text) that is at the end of the tree is
			// merged rather than added again.
			if (precedingNode != null && lastNode)
			{
				// last node; check whether it came from the same page
				EmfOutlineHeader eoh = precedingNode.Tag as EmfOutlineHeader;
				if (eoh != null)
					// if it's a new page, make set the nodes' page field in a way 
					// that will make it lead to the next page when clicked
					eoh.PageIdx = Math.Max(outlineHeader.PageIdx, eoh.PageIdx);
			}
			else
			{
				// find where to add the node
				TreeNodeCollection tnc;
				int idx;
				if (FindInsertPosition(outlineHeader.PageIdx, outlineHeader.Level, out tnc, out idx))
				{
					// create the node and insert it
					TreeNode tn = new TreeNode(outlineHeader.Text);
					tn.Tag = outlineHeader;
					tnc.Insert(idx, tn);
				}
			}
		}

		/// <summary>
		/// Starts at level 1 for root nodes and adds one per depth, so a match needs the same tree
		/// depth as outlineHeader.Level.
		/// </summary>
		private TreeNode FindPrecedingNode(TreeNodeCollection tnc, int level, EmfOutlineHeader outlineHeader)
		{
			foreach (TreeNode tn in tnc)
			{
				// get the header
				EmfOutlineHeader eoh = tn.Tag as EmfOutlineHeader;
				if (eoh != null)
				{
					// see if it's information we're looking for
					if ((eoh.PageIdx == outlineHeader.PageIdx) && (level == outlineHeader.Level) &&
						(tn.Text == outlineHeader.Text))
					{
						// found it
						return tn;
					}
					// go deeper
					TreeNode rslt = FindPrecedingNode(tn.Nodes, level + 1, outlineHeader);
					if (rslt != null)
						return rslt;
				}
			}
			return null;
		}

		// enumerate all EMF-based TreeNodes (recursively)
		private void EnumAllNodes(TreeNodeCollection tnc, List<TreeNode> result)
		{
			foreach (TreeNode tn in tnc)
			{
				EmfOutlineHeader eoh = tn.Tag as EmfOutlineHeader;
				if (eoh != null)
				{
					result.Add(tn);
					EnumAllNodes(tn.Nodes, result);
				}
			}
		}

		/// <summary>
		/// Relies on EnumAllNodes giving pre-order, which matches tree order when nodes were
		/// inserted in page order.
		/// </summary>
		private bool FindInsertPosition(int pageIdx, int level, out TreeNodeCollection parentNodeCollection, out int index)
		{
			// Get all nodes in the tree, in the order they were originally added
			List<TreeNode> lstNodes = new List<TreeNode>();
			EnumAllNodes(Nodes, lstNodes);

			// Find a node that starts with a greater page number
			int i;
			// Example: pages [0,0,2,5] with pageIdx 2 stop at i = 3, and i-- then picks the last
			// node on page 2 or earlier.
			for (i = 0; (i < lstNodes.Count) && (((EmfOutlineHeader)lstNodes[i].Tag).PageIdx <= pageIdx); i++)
			{
			}
			if (i == 0)
			{
				// No node starts on this or an earlier page, add at the start of the root
				parentNodeCollection = Nodes;
				index = 0;
			}
			else
			{
				// Found a lesser or equal page, go back to its node
				i--;
				EmfOutlineHeader eoh = (EmfOutlineHeader)lstNodes[i].Tag;
				int curLvl = eoh.Level;
				if (curLvl == level)
				{
					// Found a node of the same level, insert after it
					parentNodeCollection = (lstNodes[i].Parent == null) ? Nodes : lstNodes[i].Parent.Nodes;
					index = lstNodes[i].Index + 1;
				}
				else if (curLvl < level)
				{
					// Found a node on a higher level, should insert inside it
					parentNodeCollection = lstNodes[i].Nodes;
					// Appends as the last child, so a deeper heading goes under the nearest
					// earlier shallower node.
					index = parentNodeCollection.Count;
				}
				else
				{
					// Look for a node with the same level
					int j;
					// Goes back to the nearest earlier node with the same level and inserts as its
					// next sibling.
					for (j = i; (j >= 0) && (((EmfOutlineHeader)lstNodes[j].Tag).Level != level); j--)
					{
					}
					if (j < 0)
					{
						// This is impossible
						parentNodeCollection = null;
						index = -1;
						// Returning false makes AddNode drop the header.
						return false;
					}
					else
					{
						// Found one, insert after it
						parentNodeCollection = (lstNodes[j].Parent == null) ? Nodes : lstNodes[j].Parent.Nodes;
						index = lstNodes[j].Index + 1;
					}
				}
			}
			return true;
		}

		#endregion

		#region ** events

		/// <summary>
		/// Occurs when a property of the outline view that is not inherited from the base class changes.
		/// </summary>
		[C1Description("FenleVelOutlineView.PropertyChanged", "Occurs when a property of the outline view that is not inherited from the base class changes.")]
		[C1Category("PropertyChanged")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _pcHandler+=value; }
			remove { _pcHandler-=value; }
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged" /> event with the provided arguments.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (_pcHandler != null)
				_pcHandler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region ** properties
		/// <summary>
		/// Gets the collection of tree nodes in the outline view.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public TreeNodeCollection Nodes
		{
			get { return base.Nodes; }
		}

		/// <summary>
		/// Gets or sets the preview pane to which the
		/// outline is connected.
		/// </summary>
		/// <remarks>
		/// Use the <b>PreviewPane</b> property if you do not place
		/// the outline view on top of the preview pane, or should you
		/// wish to relink this outline view to a different pane.
		/// <para>
		/// The outline view is linked to a new pane by first unlinking
		/// it from its current pane, if any (<b>PreviewPane</b> should
		/// be set to null), and then setting the <b>PreviewPane</b>
		/// property to reference the new pane.
		/// </para>
		/// </remarks>
		[C1Description("FenleVelOutlineView.PreviewPane", "Gets or sets the preview pane to which this outline view is connected.")]
		[C1Category("Preview")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FenleVelPane PreviewPane
		{
			get { return _preview; }
			set
			{
				if (_preview == value)
					return;

				Disconnect();
				_preview = value;
				Connect();
				OnPropertyChanged("PreviewPane");
			}
		}

		protected internal bool ShouldSerializePreviewPane() { return PreviewPane != null && Util.GetParentPreviewControl(this) == null; }
		protected internal void ResetPreviewPane() { PreviewPane = null; }


		/// <summary>
		/// Gets or sets a value indicating whether to expand the tree when the 
		/// outline is displayed for the first time.
		/// </summary>
		/// <remarks>
		/// The initial state of the outline tree is collapsed by default.
		/// This property allows to specify that the tree should be expanded
		/// when it is initially displayed.
		/// Expanding the entire tree may compromise the performance of
		/// some viewers, so use it with caution.
		/// </remarks>
		[C1Description("FenleVelOutlineView.ExpandTree", "Gets or sets a value indicating whether to expand the tree when the outline is displayed for the first time.")]
		[C1Category("Preview")]
		[DefaultValue(false)]
		public bool ExpandTree
		{
			get { return _expandAll; }
			set
			{
				if (_expandAll != value)
				{
					_expandAll = value;
					if (_expandAll)
						ExpandAll();
					else
						CollapseAll();
					OnPropertyChanged("ExpandTree");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether outline selection should follow pages in <see cref="FenleVelPane"/>.
		/// </summary>
		[C1Description("FenleVelOutlineView.FollowPreviewPage", "Gets or sets a value indicating whether selection follows the current preview page (StartPageIdx).")]
		[C1Category("Preview")]
		[DefaultValue(false)]
		public bool FollowPreviewPage
		{
			get { return _followPreviewPage; }
			set
			{
				if (_followPreviewPage != value)
				{
					_followPreviewPage = value;
					if (_followPreviewPage)
						UpdateSelection();
					OnPropertyChanged("FollowPreviewPage");
				}
			}
		}
		#endregion

		#region ** style

		#region ** properties

		internal bool ShouldSerializeItemHeight()
		{
			// FontHeight + 3 and 19 are the values used as defaults here; only values that differ
			// are serialized.
			return ItemHeight != FontHeight + 3;
		}

		internal void ResetItemHeight()
		{
			ItemHeight = FontHeight + 3;
		}

		internal bool ShouldSerializeIndent()
		{
			return Indent != 19;
		}

		internal void ResetIndent()
		{
			Indent = 19;
		}

		internal bool ShouldSerializeForeColor()
		{
			return ForeColor != SystemColors.WindowText;
		}

		internal bool ShouldSerializeBackColor()
		{
			return BackColor != SystemColors.Window;
		}

		internal bool ShouldSerializeLineColor()
		{
			return LineColor != Color.Black;
		}

		internal void ResetLineColor()
		{
			LineColor = Color.Black;
		}

		private void ResetStyle()
		{
			ResetFont();
			ResetBackColor();
			ResetForeColor();
			ResetLineColor();
		}
        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object theme)
        {
            if (theme == null)
            {
                ResetStyle();
                return;
            }

            ThemeReader info = new ThemeReader(theme);
            this.Font = info.GetFont(@"FenleVel\FenleVelOutlineView\Font", Control.DefaultFont);
            // The themed back colour goes through ToOpaqueColor; the fore and line colours are
            // used as read.
            BackColor = FenleVelPane.ToOpaqueColor(info.GetColor(@"FenleVel\FenleVelOutlineView\BackColor", SystemColors.Window));
            ForeColor = info.GetColor(@"FenleVel\FenleVelOutlineView\ForeColor", SystemColors.WindowText);
            LineColor = info.GetColor(@"FenleVel\FenleVelOutlineView\LineColor", Color.Black);
        }

        #endregion
		}
}
