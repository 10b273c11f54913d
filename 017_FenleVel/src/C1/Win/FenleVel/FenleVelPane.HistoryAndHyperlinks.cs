using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using C1.Util;
using C1.FenleVel;
using C1.Win.Themes.Shared;


namespace C1.Win.FenleVel
{
	/// <summary>
	/// Represents the barebones control showing the preview of the associated document.
	/// To add functionality, other FenleVel components can be connected to this control.
	/// </summary>
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize, ICollectionOwner, IC1ThemeControl
	{
		#region --- Private Methods

		private VisitedDocument CreateVisitedDocument(HistorySavedActionsEnum action)
		{
			bool hasAutoName = true;
			string docname;
			if (currentVisitedDocument == null || (action & HistorySavedActionsEnum.DocumentOpen) != 0)
			{
				docname = string.Format(Strings.History.UnnamedDocumentCaption, defaultPageCount++);
				currentDocument.PrepareSave(ref docname, ref hasAutoName);
			}
			else
			{
				docname = currentVisitedDocument.DocumentCaption;
			}

			VisitedDocument newdoc = new VisitedDocument();
			newdoc.DocumentCaption = docname;
			newdoc.HasAutoDocumentCaption = hasAutoName;
			newdoc.UserAction = action;

			if (OnVisitedDocumentAdding(newdoc))
			{
				while (visitedDocuments.Count >= HistoryOptions.MaxVisitedDocuments)
				{
					visitedDocuments.RemoveAt(0);
				}
				visitedDocuments.D_Add(newdoc);
			}
			else
				newdoc = null;
			return newdoc;
		}
		#endregion

		#region --- Protected event and virtual methods
		
		/// <summary>
		/// Invokes the <see cref="VisitedDocumentAdding"/> event handler.
		/// </summary>
		/// <param name="visitedDocument">The <see cref="VisitedDocument"/> object that is to be added.</param>
		/// <returns>True if all subscribers succeded.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual bool OnVisitedDocumentAdding(VisitedDocument visitedDocument)
		{
			if (visitedDocumentAdding == null)
				return true;
			VisitedDocumentAddingEventArgs e = new VisitedDocumentAddingEventArgs(visitedDocument);
			visitedDocumentAdding(this, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Invokes the <see cref="SaveVisitedDocument"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void OnSaveVisitedDocument(ref object userData)
		{
			if (saveVisitedDocument == null)
				throw new WinPreviewException(Strings.PreviewPane.SaveVisitedDocEventNotDefined);
			SaveVisitedDocumentEventArgs e = new SaveVisitedDocumentEventArgs(userData);
			saveVisitedDocument(this, e);
			userData = e.UserData;
		}

		/// <summary>
		/// Invokes the <see cref="LoadVisitedDocument"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void OnLoadVisitedDocument(object userData, ref object document)
		{
			if (loadVisitedDocument == null)
				throw new WinPreviewException(Strings.PreviewPane.LoadVisitedDocEventNotDefined);
			LoadVisitedDocumentEventArgs e = new LoadVisitedDocumentEventArgs(userData);
			loadVisitedDocument(this, e);
			document = e.Document;
		}

		/// <summary>
		/// Invokes the <see cref="HistoryItemAdding"/> event handler.
		/// </summary>
		/// <param name="historyItem">The <see cref="ViewHistoryItem"/> object that is to be added.</param>
		/// <returns>True if all subscribers succeded.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual bool OnHistoryItemAdding(ViewHistoryItem historyItem)
		{
			if (historyItemAdding == null)
				return true;
			HistoryItemAddingEventArgs e = new HistoryItemAddingEventArgs(historyItem);
			historyItemAdding(this, e);
			return !e.Cancel;
		}
		#endregion

		#region --- D_ methods

		internal void SetCurrentVisitedDocument(VisitedDocument newDoc, bool changeViewState)
		{
			if (currentVisitedDocument == newDoc)
				return;
			if (newDoc != null && newDoc.Pane != this)
				throw new System.ArgumentException();

			using (new LayoutSection(this, HistorySavedActionsEnum.None))
			{
				this.EnsureDocumentStorage();
				if (newDoc == null)
				{
					this.ApplyDocument(null);
					currentVisitedDocument = null;
					currentViewHistoryItem = null;
				}
				else
				{
					this.SetDocumentObject(newDoc.Storage.CreateDocument());
					currentVisitedDocument = newDoc;
					ViewHistoryItem relatedHistoryItem = null;
					foreach (ViewHistoryItem hist in viewHistoryItems)
					{
						if (hist.VisitedDocument == currentVisitedDocument)
						{
							relatedHistoryItem = hist;
							break;
						}
					}
					if (relatedHistoryItem == null || (changeViewState && (Math.Abs(relatedHistoryItem.ViewState.PreviewScrollPosition.X) >= 1.0f || Math.Abs(relatedHistoryItem.ViewState.PreviewScrollPosition.Y) >= 1.0f)))
						AddCurrentViewStateToHistory(HistorySavedActionsEnum.DocumentOpen, string.Format(Strings.History.DocumentOpen, newDoc.GetFullDocumentCaption()), true);
					else
						currentViewHistoryItem = relatedHistoryItem;
				}
			}
			OnPropertyChanged("CurrentVisitedDocument");
		}

		internal void EnsureDocumentStorage()
		{
			if (currentVisitedDocument == null
				|| currentVisitedDocument.Storage != null
				|| currentDocument == null
				|| currentDocument is NullDocumentHandler)
				return;

			currentVisitedDocument.Storage = currentDocument.CreateVisitedStorage();
		}

		internal void RecordDocumentOpen(HistorySavedActionsEnum historyUserAction)
		{
            if (IsInDesignMode)
                return;
			if (initCount > 0)
				return;

			if (currentDocument == null
				|| currentDocument is NullDocumentHandler
				|| (HistoryOptions.SavedActions&historyUserAction) == 0)
				currentVisitedDocument = null;
			else
				currentVisitedDocument = CreateVisitedDocument(historyUserAction);

			if (currentVisitedDocument == null)
			{
				historyLoadedAction = historyUserAction;
				for (int i = viewHistoryItems.Count - 1; i >= 0; i--)
					if (viewHistoryItems[i].VisitedDocument == null)
						viewHistoryItems.RemoveAt(i);
				AddViewStateToHistory(historyUserAction, Strings.History.DocumentOpenNoCaption, ViewState.CreateFromPreviewPane(this));
			}
			else
			{
				historyLoadedAction = HistorySavedActionsEnum.None;
				AddCurrentViewStateToHistory(historyUserAction, string.Format(Strings.History.DocumentOpen, currentVisitedDocument.GetFullDocumentCaption()), true);
			}
			OnPropertyChanged("CurrentVisitedDocument");
		}

		internal void ApplyPendingHistory(HistorySavedActionsEnum userAction, HistorySavedActionsEnum historyUserAction)
		{
			if (currentVisitedDocument == null && !(currentDocument is NullDocumentHandler) && (historyUserAction & historyLoadedAction) != 0)
			{
				currentVisitedDocument = CreateVisitedDocument(HistorySavedActionsEnum.DocumentOpen);
				if (currentVisitedDocument != null)
				{
					foreach (ViewHistoryItem hist in viewHistoryItems)
						if (hist.VisitedDocument == null)
							hist.VisitedDocument = currentVisitedDocument;
				}
				OnPropertyChanged("CurrentVisitedDocument");
			}
			if ((historyUserAction & historySavedAction) != 0)
				AddCurrentViewStateToHistory(historySavedAction, historyFileName, false);
		}

		internal int UnnamedDocumentCount
		{
			get { return defaultPageCount; }
			set { defaultPageCount = value; }
		}

		#endregion

		#region --- Public Methods

		#region ViewHistory & relatives

		/// <summary>
		/// Adds the specified viewState to history. Subscribers to HistoryItemAdding will receive an event.
		/// </summary>
		public ViewHistoryItem AddViewStateToHistory(HistorySavedActionsEnum userAction, string historyItemCaption, ViewState viewState)
		{
			ViewHistoryItem newHistoryItem = new ViewHistoryItem();
			newHistoryItem.ViewState = viewState;
			newHistoryItem.UserAction = userAction;
			newHistoryItem.VisitedDocument = CurrentVisitedDocument;
			newHistoryItem.Caption = historyItemCaption;

			if (!OnHistoryItemAdding(newHistoryItem))
			{
				historySavedAction = userAction;
				historyFileName = historyItemCaption;
				return null;
			}
			//Truncate history
			int lastEntry = this.CurrentHistoryEntryIndex;
			for (int i = viewHistoryItems.Count - 1; i > lastEntry; --i)
				viewHistoryItems.RemoveAt(i);

			while (viewHistoryItems.Count >= HistoryOptions.MaxHistoryLength)
				ViewHistory.RemoveAt(0);
			currentViewHistoryItem = newHistoryItem;
			viewHistoryItems.D_Add(newHistoryItem);

			OnPropertyChanged("CurrentHistoryEntry");
			historySavedAction = HistorySavedActionsEnum.None;
			historyFileName = null;
			return newHistoryItem;
		}

		/// <summary>
		/// Adds the current ViewState to history, if the changes are not trivial or force is set to true.
		/// Subscribers to the HistoryItemAdding event will receive notification.
		/// </summary>
		public ViewHistoryItem AddCurrentViewStateToHistory(HistorySavedActionsEnum userAction, string historyItemCaption, bool force)
		{
            if (IsInDesignMode)
                return null;
			if (initCount > 0 || currentDocument == null || currentDocument is NullDocumentHandler)
				return null;

			if ((HistoryOptions.SavedActions & userAction) == 0)
			{
				historySavedAction = userAction;
				historyFileName = historyItemCaption;
				return null;
			}

			ViewState newViewState = ViewState.CreateFromPreviewPane(this);
			if (!force && CurrentHistoryEntry != null && CurrentHistoryEntry.ViewState == newViewState)
				return null;
			return AddViewStateToHistory(userAction, historyItemCaption, newViewState);
		}

		/// <summary>
		/// Locks the history in the current state
		/// </summary>
		public void LockHistory()
		{
			this.initCount++;
		}

		/// <summary>
		/// Unlocks the history and saves changes as one item.
		/// The subscribers to HistoryItemAdding will receive an event.
		/// </summary>
		/// <param name="userAction">Determines whether to take advantage of HistoryOptions.SavedActions in event handlers</param>
		public void UnlockHistory(HistorySavedActionsEnum userAction, string historyItemCaption)
		{
			if (this.initCount > 0)
				this.initCount--;
			AddCurrentViewStateToHistory(userAction, historyItemCaption, false);
		}

		/// <summary>
		/// Moves one step forward through the history
		/// </summary>
		public void HistoryForward()
		{
			if (this.CurrentHistoryEntryIndex < ViewHistory.Count - 1)
				this.CurrentHistoryEntryIndex++;
		}

		/// <summary>
		/// Moves one step backwards through the history
		/// </summary>
		public void HistoryBack()
		{
			if (this.CurrentHistoryEntryIndex > 0)
				this.CurrentHistoryEntryIndex--;
		}

		/// <summary>
		/// Indicates whether history is locked (this means that history changes are ignored).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsHistoryLocked
		{
			get { return initCount > 0; }
		}
		#endregion

		#endregion

		#region --- Public Properties

		#region ViewHistory & relatives

		/// <summary>
		/// Returns the <see cref="HistoryOptions"/> object determining how history is saved,
		/// for this document.
		/// </summary>
		[Browsable(true), C1Category("Preview"), C1Description("FenleVelPane.HistoryOptions", "Gets the HistoryOptions object determining how history is saved for the current FenleVelPane.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public HistoryOptions HistoryOptions
		{
			get
			{
				return historyOptions;
			}
		}

		/// <summary>
		/// Returns the collection of <see cref="VisitedDocument"/> objects representing the virtual files.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VisitedDocumentCollection VisitedDocuments
		{
			get
			{
				return visitedDocuments;
			}
		}

		/// <summary>
		/// Returns the collection of <see cref="ViewHistoryItem"/> objects representing various
		/// saved document states (e.g. page index, page layout, caption) view history items.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ViewHistoryItemCollection ViewHistory
		{
			get
			{
				return viewHistoryItems;
			}
		}

		/// <summary>
		/// Gets the index of the document being edited.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentVisitedDocumentIndex
		{
			get
			{
				if (currentVisitedDocument != null)
					return currentVisitedDocument.Index;
				return -1;
			}
			set
			{
				if (value >= visitedDocuments.Count || value < -1)
					throw new ArgumentException();
				if(value==-1)
					CurrentVisitedDocument=null;
				else
					CurrentVisitedDocument = visitedDocuments[value];
			}
		}

		/// <summary>
		/// Returns the current <see cref="VisitedDocument"/> object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VisitedDocument CurrentVisitedDocument
		{
			get
			{
				return currentVisitedDocument;
			}
			set
			{
				SetCurrentVisitedDocument(value, true);
			}
		}

		/// <summary>
		/// Gets or sets the current history entry, allowing to jump to a specified history item.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ViewHistoryItem CurrentHistoryEntry
		{
			get
			{
				return currentViewHistoryItem;
			}
			set
			{
				if (currentViewHistoryItem == value)
					return;
				if (value == null || value.Pane != this)
					throw new ArgumentException();
				using (new LayoutSection(this, HistorySavedActionsEnum.None))
				{
					if (value.VisitedDocument != null)
						this.SetCurrentVisitedDocument(value.VisitedDocument, false);
					value.ViewState.CopyToPreviewPane(this);
				}
				initCount++;
				try
				{
					this.PreviewScrollPosition = value.ViewState.PreviewScrollPosition;
				}
				finally
				{
					initCount--;
				}
				currentViewHistoryItem = value;
				OnPropertyChanged("CurrentHistoryEntry");
			}
		}

		/// <summary>
		/// Gets the index of the current history entry.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentHistoryEntryIndex
		{
			get
			{
				if (currentViewHistoryItem != null)
					return currentViewHistoryItem.Index;
				else
					return -1;
			}
			set
			{
				if (value >= viewHistoryItems.Count || value < 0)
					throw new ArgumentException();
				this.CurrentHistoryEntry = viewHistoryItems[value];
				OnPropertyChanged("CurrentHistoryEntryIndex");
			}
		}
		#endregion

		#endregion

		#region -- Public Events

		#region ViewHistory stuff

		/// <summary>
		/// Occurs when a new VisitedDocument item is being added.
		/// </summary>
		public event VisitedDocumentAddingEventHandler VisitedDocumentAdding
		{
			add
			{
				visitedDocumentAdding += value;
			}
			remove
			{
				visitedDocumentAdding -= value;
			}
		}

		/// <summary>
		/// Occurs when a document needs to be saved to the storage (memory/disk).
		/// </summary>
		public event SaveVisitedDocumentEventHandler SaveVisitedDocument
		{
			add
			{
				saveVisitedDocument += value;
			}
			remove
			{
				saveVisitedDocument -= value;
			}
		}

		/// <summary>
		/// Occurs when a new document needs to be loaded from the storage.
		/// </summary>
		public event LoadVisitedDocumentEventHandler LoadVisitedDocument
		{
			add
			{
				loadVisitedDocument += value;
			}
			remove
			{
				loadVisitedDocument -= value;
			}
		}

		/// <summary>
		/// Occurs when a history item is being added
		/// </summary>
		public event HistoryItemAddingEventHandler HistoryItemAdding
		{
			add
			{
				historyItemAdding += value;
			}
			remove
			{
				historyItemAdding -= value;
			}
		}
		#endregion

		#endregion

		#region ICollectionOwner implementation

		void ICollectionOwner.OnClear(object collection)
		{
		}

		void ICollectionOwner.OnClearComplete(object collection)
		{
		}

		void ICollectionOwner.OnInsert(object collection, int index, object value)
		{
		}

		void ICollectionOwner.OnInsertComplete(object collection, int index, object value)
		{
		}

		void ICollectionOwner.OnRemove(object collection, int index, object value)
		{
		}

		void ICollectionOwner.OnRemoveComplete(object collection, int index, object value)
		{
		}

		void ICollectionOwner.OnSet(object collection, int index, object oldValue, object newValue)
		{
		}

		void ICollectionOwner.OnSetComplete(object collection, int index, object oldValue, object newValue)
		{
		}
		#endregion

        #region HyperLink Handling
        private void SetHyperlinkState(C1HyperlinkInfo info, C1HyperlinkStateEnum newState)
		{
			if (info.State == newState)
				return;
			info.State = newState;
			foreach (C1HyperlinkInfo.Area area in info.Areas)
				if (area.PageIndex < Pages.Count)
				{
					Pages[area.PageIndex].RefreshImage();
					this.Invalidate();
				}
		}

		private void D_MouseMove(MouseEventArgs e, bool allowHyperlinkTo)
		{
			if (isHyperlinkActive)
				return;

			C1HyperlinkInfo newHyperlink = this.FindHyperlink(new Point(e.X, e.Y));
			if (hoveredHyperlink == null && newHyperlink == null)
				return;
			if (hoveredHyperlink != null && newHyperlink != null && hoveredHyperlink == newHyperlink)
			{
				if (allowHyperlinkTo)
					OnHyperlinkMouseMove(e, hoveredHyperlink);
				return;
			}
			if (hoveredHyperlink != null)
				OnHyperlinkMouseLeave(hoveredHyperlink);
			hoveredHyperlink = newHyperlink;

			if (hoveredHyperlink != null)
			{
				OnHyperlinkMouseEnter(hoveredHyperlink);
				if (hoveredHyperlink != null)
					this.StatusText = hoveredHyperlink.StatusText;
				else
					this.StatusText = string.Empty;
			}
			else
				this.StatusText = string.Empty;
		}

		private void D_MouseDown(MouseEventArgs e)
		{
			if (isHyperlinkActive)
				return;
			this.D_MouseMove(e, false);
			lastMouseLocation = new System.Drawing.Point(e.X, e.Y);
			pressedHyperlink = hoveredHyperlink;
			if (pressedHyperlink != null)
				OnHyperlinkMouseDown(e, pressedHyperlink);
		}

		private bool D_MouseUp(MouseEventArgs e)
		{
			if (isHyperlinkActive)
				return false;

			try
			{
				isHyperlinkActive = true;

				this.D_MouseMove(e, false);
				if (hoveredHyperlink == null)
					return false;

				this.EndMouseOperation(true);
				if (hoveredHyperlink != null)
					this.SetHyperlinkState(hoveredHyperlink, hoveredHyperlink.State & ~C1HyperlinkStateEnum.MouseDown);

				bool fired = false;
				OnHyperlinkMouseUp(e, hoveredHyperlink);
				if (pressedHyperlink != null && hoveredHyperlink != null
					&& pressedHyperlink == hoveredHyperlink
					&& Math.Abs(lastMouseLocation.X - e.X) <= 1 && Math.Abs(lastMouseLocation.Y - e.Y) <= 1)
				{
					C1HyperlinkInfo newHyperlink = hoveredHyperlink;
					hoveredHyperlink = null;
					pressedHyperlink = null;
					OnHyperlinkJump(newHyperlink);
					hoveredHyperlink = this.FindHyperlink(new Point(e.X, e.Y));
					if (hoveredHyperlink != null)
					{
						this.SetHyperlinkState(hoveredHyperlink, hoveredHyperlink.State | C1HyperlinkStateEnum.MouseHover);
						this.StatusText = hoveredHyperlink.StatusText;
					}
					else
						this.StatusText = string.Empty;
					pressedHyperlink = null;
					fired = true;
				}
				lastMouseLocation = System.Drawing.Point.Empty;
				return fired;
			}
			finally
			{
				isHyperlinkActive = false;
			}
		}

		private void D_HyperlinkJump(C1HyperlinkInfo hyperlinkInfo)
		{
			this.SetHyperlinkState(hyperlinkInfo, (hyperlinkInfo.State | C1HyperlinkStateEnum.Visited) & ~(C1HyperlinkStateEnum.MouseHover | C1HyperlinkStateEnum.MouseDown));
			this.FollowLinkTarget(hyperlinkInfo.LinkTarget, hyperlinkInfo.Hyperlink);
		}

		#endregion

		#region --- Protected event and virtual methods
		/// <summary>
		/// Invokes the event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnMouseLeave(EventArgs e)
		{
			if (hoveredHyperlink != null)
			{
				OnHyperlinkMouseLeave(hoveredHyperlink);
				hoveredHyperlink = null;
				this.StatusText = string.Empty;
			}
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Invokes the <see cref="UserHyperlinkJump"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnUserHyperlinkJump(C1Hyperlink hyperlink)
		{
			if (hyperlinkClick != null)
				hyperlinkClick(this, new HyperlinkEventArgs(hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseEnter"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseEnter(C1HyperlinkInfo hyperlinkInfo)
		{
			if (this.mouseOperation == MouseOpEnum.None || this.mouseOperation == MouseOpEnum.Select)
				this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State | C1HyperlinkStateEnum.MouseHover);

			if (hyperlinkEnter != null)
				hyperlinkEnter(this, new HyperlinkEventArgs(hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseLeave"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseLeave(C1HyperlinkInfo hyperlinkInfo)
		{
			this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State & ~(C1HyperlinkStateEnum.MouseHover | C1HyperlinkStateEnum.MouseDown));
			if (hyperlinkLeave != null)
				hyperlinkLeave(this, new HyperlinkEventArgs(hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkJump"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkJump(C1HyperlinkInfo hyperlinkInfo)
		{
			if (hyperlinkJump != null)
			{
				HyperlinkJumpEventArgs e = new HyperlinkJumpEventArgs(hyperlinkInfo.Hyperlink);
				hyperlinkJump(this, e);
				if (e.Cancel)
					return;
			}
			this.D_HyperlinkJump(hyperlinkInfo);
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseDown"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseDown(MouseEventArgs e, C1HyperlinkInfo hyperlinkInfo)
		{
			if (this.mouseOperation == MouseOpEnum.None || this.mouseOperation == MouseOpEnum.Select)
				this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State | C1HyperlinkStateEnum.MouseDown);
			if (hyperlinkMouseDown != null)
				hyperlinkMouseDown(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseUp"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseUp(MouseEventArgs e, C1HyperlinkInfo hyperlinkInfo)
		{
			if (hyperlinkMouseUp != null)
				hyperlinkMouseUp(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseMove"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseMove(MouseEventArgs e, C1HyperlinkInfo hyperlinkInfo)
		{
			if (hyperlinkMouseMove != null)
				hyperlinkMouseMove(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		#endregion

		#region --- Private Methods

		internal bool ScrollToAnchor(string anchorName, bool addCurrentViewToHistoryIfExists)
		{
			C1AnchorInfo anchorInfo = this.currentDocument.FindAnchor(anchorName);
			if (anchorInfo == null)
				return false;

			Point clientPt;
			if (!this.DocumentToClient(anchorInfo.PageIndex, anchorInfo.Point.ToPointF(), out clientPt))
				return false;
			if (addCurrentViewToHistoryIfExists && this.CurrentHistoryEntry != null)
			{
				this.LockHistory();
				this.MakeClientVisible(clientPt);
				this.UnlockHistory(HistorySavedActionsEnum.None, null);
				this.CurrentHistoryEntry.ViewState = ViewState.CreateFromPreviewPane(this);
			}
			else
			{
				this.LockHistory();
				this.MakeClientVisible(clientPt);
				this.UnlockHistory(HistorySavedActionsEnum.HyperlinkJump, string.Format(Strings.History.HyperlinkJump, anchorName));
			}
			return true;
		}

		internal void FollowLinkTarget(C1LinkTarget linkTarget, C1Hyperlink hyperlink)
		{
			if (linkTarget is C1LinkTargetExternalAnchor)
			{
				string fileName = ((C1LinkTargetExternalAnchor)linkTarget).DocumentFileName;
				string newAnchor = ((C1LinkTargetExternalAnchor)linkTarget).AnchorName;
				if (fileName.Length == 0)
					return;
				C1PrintDocument newDoc = null;
				try
				{
					newDoc = LoadPrintDocument(fileName);
					newDoc.Load(fileName);
				}
				catch
				{
					newDoc = null;
				}
				if (newDoc != null)
				{
					Document = newDoc;
					this.ScrollToAnchor(newAnchor, true);
				}
			}
			else if (linkTarget is C1LinkTargetAnchor)
				this.GotoAnchor(((C1LinkTargetAnchor)linkTarget).AnchorName);
			else if (linkTarget is C1LinkTargetFile)
			{
				C1LinkTargetFile file = (C1LinkTargetFile)linkTarget;
				C1.Util.Win.Win32.ShellExecute(IntPtr.Zero, file.Command, file.FileName, file.Parameters, file.Directory, 10);
			}
			else if (linkTarget is C1LinkTargetUser)
			{
				this.OnUserHyperlinkJump(hyperlink);
			}
			else if (linkTarget is C1LinkTargetPage)
			{
				C1LinkTargetPage newPage = (C1LinkTargetPage)linkTarget;
				switch (newPage.PageJumpType)
				{
					case PageJumpTypeEnum.FirstPage:
						this.StartPageIdx = 0;						
						break;
					case PageJumpTypeEnum.LastPage:
						this.StartPageIdx = this.Pages.Count - 1;
						break;
					case PageJumpTypeEnum.NextPage:
						this.StartPageIdx++;
						break;
					case PageJumpTypeEnum.PreviousPage:
						this.StartPageIdx--;
						break;
					case PageJumpTypeEnum.RelativePage:
						this.StartPageIdx += newPage.PageNo;
						break;
					case PageJumpTypeEnum.SpecificPage:
						this.StartPageIdx = newPage.PageNo - 1;
						break;
				}
			}
			else if (linkTarget is C1LinkTargetDocumentLocation)
			{
				C1LinkTargetDocumentLocation newDocLocation = (C1LinkTargetDocumentLocation)linkTarget;				
				this.GotoDocumentLocation(newDocLocation.DocumentLocation, ((hyperlink == null) ? string.Empty : hyperlink.StatusText));
			}
		}

		#endregion

		#region --- Public Methods

        /// <summary>
        /// Finds hyperlink located in the given point.
        /// </summary>
        /// <param name="ptClient">Point (in client coordinates) to look hyperlink in.</param>
        /// <returns>Hyperlink info.</returns>
		public C1HyperlinkInfo FindHyperlink(Point ptClient)
		{
			PointF ptDocument;
			int pageIndex;
			if (!this.ClientToDocument(ptClient, out pageIndex, out ptDocument))
				return null;

			PreviewPageBase pageBase = Pages[pageIndex];
			if (pageBase.m_hyperlinkInfo == null)
				pageBase.m_hyperlinkInfo = currentDocument.GetHyperlinks(pageIndex);

			if (pageBase.m_hyperlinkInfo != null)
				return pageBase.m_hyperlinkInfo.FindHyperlink(pageIndex, (PointD)ptDocument);
			return null;
		}
		
		/// <summary>
		/// Scrolls to the specified document location.
		/// </summary>
		/// <param name="documentLocation">A valid <see cref="IDocumentLocation"/> object.</param>
		public void GotoDocumentLocation(IDocumentLocation documentLocation)
		{
			this.GotoDocumentLocation(documentLocation, null);
		}

		/// <summary>
		/// Scrolls to the specified document loaction.
		/// </summary>
		/// <param name="documentLocation">A valid <see cref="IDocumentLocation"/> object.</param>
		/// <param name="historyItemCaption">A string (this becomes a part of the history item) describing the jump.</param>
		public void GotoDocumentLocation(IDocumentLocation documentLocation, string historyItemCaption)
		{
			int pageIndex;
			RectangleF docrect;
			Rectangle newrect;
			if (currentDocument.TryFindLocation(documentLocation, out pageIndex, out docrect)
				&& this.DocumentToClient(pageIndex, docrect, out newrect))
			{
				if (string.IsNullOrEmpty(historyItemCaption))
					historyItemCaption = string.Format(C1.FenleVel.Localization.Strings.DocumentLocation.Page, documentLocation.PageNo);
				this.LockHistory();
				this.MakeClientVisible(newrect);
				this.UnlockHistory(HistorySavedActionsEnum.HyperlinkJump, string.Format(Strings.History.HyperlinkJump, historyItemCaption));
			}
		}

		/// <summary>
		/// Goes to the specified anchor in document.
		/// </summary>
		/// <param name="anchorName">Name of the destination anchor.</param>
		/// <returns>True if anchor was found.</returns>
		public bool GotoAnchor(string anchorName)
		{
			return this.ScrollToAnchor(anchorName, false);
		}

		#endregion

		#region Hyperlink

		/// <summary>
        /// Occurs when mouse pointer is no longer hovering above the hyperlink.
        /// </summary>
		public event HyperlinkEventHandler HyperlinkMouseLeave
		{
			add
			{
				this.hyperlinkLeave += value;
			}
			remove
			{
				this.hyperlinkLeave -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse pointer starts to hover above the hyperlink.
        /// </summary>
		public event HyperlinkEventHandler HyperlinkMouseEnter
		{
			add
			{
				this.hyperlinkEnter += value;
			}
			remove
			{
				this.hyperlinkEnter -= value;
			}
		}

		/// <summary>
        /// Occurs when hyperlink is clicked (i.e. the mouse button jumping to hyperlink).
        /// </summary>
		public event HyperlinkJumpEventHandler HyperlinkJump
		{
			add
			{
				this.hyperlinkJump += value;
			}
			remove
			{
				this.hyperlinkJump -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse button is pressed above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseDown
		{
			add
			{
				this.hyperlinkMouseDown += value;
			}
			remove
			{
				this.hyperlinkMouseDown -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse button is released above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseUp
		{
			add
			{
				this.hyperlinkMouseUp += value;
			}
			remove
			{
				this.hyperlinkMouseUp -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse pointer is moving above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseMove
		{
			add
			{
				this.hyperlinkMouseMove += value;
			}
			remove
			{
				this.hyperlinkMouseMove -= value;
			}
		}

		/// <summary>
        /// Occurs when hyperlink that refers to <see cref="C1LinkTargetUser"/> destination is clicked.
        /// </summary>
		public event HyperlinkEventHandler UserHyperlinkJump
		{
			add
			{
				hyperlinkClick += value;
			}
			remove
			{
				hyperlinkClick -= value;
			}
		}
		#endregion

		#region Keyboard

		/// <summary>
		/// Gets the current keyboard map.
		/// </summary>
		[Browsable(false)]
		public KeyMapStack KeyMapStack
		{
			get
			{
				return keyMapStack;
			}
		}

        private void D_KeyMapChange()
        {
            if (HandleKeyboard)
            {
                if (keyMapStack == null)
                    keyMapStack = new KeyMapStack();
                else
                    keyMapStack.Clear();
                keyMapStack.Push(D_CreateDefaultKeyMap());
            }
            else
                if (keyMapStack != null)
                    keyMapStack = null;
        }

		private KeyMap D_CreateDefaultKeyMap()
		{
			KeyMap result = new KeyMap();
			result.AddHandler(Keys.Escape, new KeyMap.DoAction(DoEscape));

			result.AddHandler(Keys.Home, new KeyMap.DoAction(DoScrollTop));
			result.AddHandler(Keys.End, new KeyMap.DoAction(DoScrollBottom));
			result.AddHandler(Keys.PageUp, new KeyMap.DoAction(DoScrollPageUp));
			result.AddHandler(Keys.PageDown, new KeyMap.DoAction(DoScrollPageDown));
			result.AddHandler(Keys.Up, new KeyMap.DoAction(DoScrollUp));
			result.AddHandler(Keys.Down, new KeyMap.DoAction(DoScrollDown));
			result.AddHandler(Keys.Up | Keys.Shift, new KeyMap.DoAction(DoScrollUp));
			result.AddHandler(Keys.Down | Keys.Shift, new KeyMap.DoAction(DoScrollDown));
			result.AddHandler(Keys.Left | Keys.Shift, new KeyMap.DoAction(DoScrollLeft));
			result.AddHandler(Keys.Right | Keys.Shift, new KeyMap.DoAction(DoScrollRight));
			result.AddHandler(Keys.Left, new KeyMap.DoAction(DoGoPreviousPage));
			result.AddHandler(Keys.Right, new KeyMap.DoAction(DoGoNextPage));

			result.AddHandler(Keys.A | Keys.Control, new KeyMap.DoAction(DoSelectAll));
			result.AddHandler(Keys.C | Keys.Control, new KeyMap.DoAction(DoCopySelection));
			result.AddHandler(Keys.Insert | Keys.Control, new KeyMap.DoAction(DoCopySelection));

			result.AddHandler(Keys.Add | Keys.Control, new KeyMap.DoAction(DoZoomIn));
			result.AddHandler(Keys.Subtract | Keys.Control, new KeyMap.DoAction(DoZoomOut));

			result.AddHandler(Keys.Left | Keys.Alt, new KeyMap.DoAction(DoGoHistoryBack));
			result.AddHandler(Keys.Right | Keys.Alt, new KeyMap.DoAction(DoGoHistoryForward));
			result.AddHandler(Keys.BrowserBack, new KeyMap.DoAction(DoGoHistoryBack));
			result.AddHandler(Keys.BrowserForward, new KeyMap.DoAction(DoGoHistoryForward));
			return result;
		}

		/// <summary>
		/// Resets the current tool and clears the selection.
		/// </summary>
		public bool DoEscape()
		{
			FenleVelToolsIntegrator integrator = ToolsIntegrator;
			if (integrator != null)
				integrator.ResetToHandMode();
			SelectionClear();
			return true;
		}

		/// <summary>
		/// Scrolls to the top of the document.
		/// </summary>
		public bool DoScrollTop()
		{
			ScrollToPosition(int.MaxValue, int.MaxValue);
			return true;
		}

		/// <summary>
		/// Scrolls to the bottom of the document.
		/// </summary>
		public bool DoScrollBottom()
		{
			ScrollToPosition(int.MinValue, int.MinValue);
			return true;
		}

		/// <summary>
		/// Scrolls one screen up.
		/// </summary>
		public bool DoScrollPageUp()
		{
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y + (float)(PreviewRectangle.Height / ZoomFactor));
			return true;
		}

		/// <summary>
		/// Scrolls one screen down.
		/// </summary>
		public bool DoScrollPageDown()
		{
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y - (float)(PreviewRectangle.Height / ZoomFactor));
			return true;
		}

		/// <summary>
		/// Scrolls one line up.
		/// </summary>
		public bool DoScrollUp()
		{
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y + verticalScrollBar.SmallChange);
			return true;
		}

		/// <summary>
		/// Scrolls one line down.
		/// </summary>
		public bool DoScrollDown()
		{
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y - verticalScrollBar.SmallChange);
			return true;
		}

		/// <summary>
		/// Scrolls one step to the left.
		/// </summary>
		public bool DoScrollLeft()
		{
			ScrollToPosition(PreviewScrollPosition.X + horizontalScrollBar.SmallChange, PreviewScrollPosition.Y);
			return true;
		}
		#endregion
    }
}
