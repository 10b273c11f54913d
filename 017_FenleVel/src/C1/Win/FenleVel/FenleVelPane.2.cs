using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using C1.Util;
using C1.FenleVel;
using C1.Win.FenleVel.Localization;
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
			if (iw == null || (action & HistorySavedActionsEnum.DocumentOpen) != 0)
			{
				docname = string.Format(Strings.History.UnnamedDocumentCaption, iv++);
				im.PrepareSave(ref docname, ref hasAutoName);
			}
			else
			{
				docname = iw.DocumentCaption;
			}

			VisitedDocument newdoc = new VisitedDocument();
			newdoc.DocumentCaption = docname;
			newdoc.HasAutoDocumentCaption = hasAutoName;
			newdoc.UserAction = action;

			if (OnVisitedDocumentAdding(newdoc))
			{
				while (iz.Count >= HistoryOptions.MaxVisitedDocuments)
				{
					iz.RemoveAt(0);
				}
				iz.D_Add(newdoc);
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
			if (jb == null)
				return true;
			VisitedDocumentAddingEventArgs e = new VisitedDocumentAddingEventArgs(visitedDocument);
			jb(this, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Invokes the <see cref="SaveVisitedDocument"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void OnSaveVisitedDocument(ref object userData)
		{
			if (jc == null)
				throw new WinPreviewException(Strings.PreviewPane.SaveVisitedDocEventNotDefined);
			SaveVisitedDocumentEventArgs e = new SaveVisitedDocumentEventArgs(userData);
			jc(this, e);
			userData = e.UserData;
		}

		/// <summary>
		/// Invokes the <see cref="LoadVisitedDocument"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void OnLoadVisitedDocument(object userData, ref object document)
		{
			if (jd == null)
				throw new WinPreviewException(Strings.PreviewPane.LoadVisitedDocEventNotDefined);
			LoadVisitedDocumentEventArgs e = new LoadVisitedDocumentEventArgs(userData);
			jd(this, e);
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
			if (je == null)
				return true;
			HistoryItemAddingEventArgs e = new HistoryItemAddingEventArgs(historyItem);
			je(this, e);
			return !e.Cancel;
		}
		#endregion

		#region --- D_ methods

		internal void SetCurrentVisitedDocument(VisitedDocument newDoc, bool changeViewState)
		{
			if (iw == newDoc)
				return;
			if (newDoc != null && newDoc.Pane != this)
				throw new System.ArgumentException();

			using (new LayoutSection(this, HistorySavedActionsEnum.None))
			{
				this.EnsureDocumentStorage();
				if (newDoc == null)
				{
					this.ApplyDocument(null);
					iw = null;
					ja = null;
				}
				else
				{
					this.SetDocumentObject(newDoc.Storage.CreateDocument());
					iw = newDoc;
					ViewHistoryItem relatedHistoryItem = null;
					foreach (ViewHistoryItem hist in iy)
					{
						if (hist.VisitedDocument == iw)
						{
							relatedHistoryItem = hist;
							break;
						}
					}
					if (relatedHistoryItem == null || (changeViewState && (Math.Abs(relatedHistoryItem.ViewState.PreviewScrollPosition.X) >= 1.0f || Math.Abs(relatedHistoryItem.ViewState.PreviewScrollPosition.Y) >= 1.0f)))
						AddCurrentViewStateToHistory(HistorySavedActionsEnum.DocumentOpen, string.Format(Strings.History.DocumentOpen, newDoc.GetFullDocumentCaption()), true);
					else
						ja = relatedHistoryItem;
				}
			}
			OnPropertyChanged("CurrentVisitedDocument");
		}

		internal void EnsureDocumentStorage()
		{
			if (iw == null
				|| iw.Storage != null
				|| im == null
				|| im is NullDocumentHandler)
				return;

			iw.Storage = im.CreateVisitedStorage();
		}

		internal void RecordDocumentOpen(HistorySavedActionsEnum historyUserAction)
		{
            if (IsInDesignMode)
                return;
			if (iu > 0)
				return;

			if (im == null
				|| im is NullDocumentHandler
				|| (HistoryOptions.SavedActions&historyUserAction) == 0)
				iw = null;
			else
				iw = CreateVisitedDocument(historyUserAction);

			if (iw == null)
			{
				jg = historyUserAction;
				for (int i = iy.Count - 1; i >= 0; i--)
					if (iy[i].VisitedDocument == null)
						iy.RemoveAt(i);
				AddViewStateToHistory(historyUserAction, Strings.History.DocumentOpenNoCaption, ViewState.CreateFromPreviewPane(this));
			}
			else
			{
				jg = HistorySavedActionsEnum.None;
				AddCurrentViewStateToHistory(historyUserAction, string.Format(Strings.History.DocumentOpen, iw.GetFullDocumentCaption()), true);
			}
			OnPropertyChanged("CurrentVisitedDocument");
		}

		internal void ApplyPendingHistory(HistorySavedActionsEnum userAction, HistorySavedActionsEnum historyUserAction)
		{
			if (iw == null && (historyUserAction & jg) != 0)
			{
				iw = CreateVisitedDocument(HistorySavedActionsEnum.DocumentOpen);
				if (iw != null)
				{
					foreach (ViewHistoryItem hist in iy)
						hist.VisitedDocument = iw;
				}
				OnPropertyChanged("CurrentVisitedDocument");
			}
			if ((historyUserAction & jf) != 0)
				AddCurrentViewStateToHistory(jf, jh, false);
		}

		internal int UnnamedDocumentCount
		{
			get { return iv; }
			set { iv = value; }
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
				jf = userAction;
				jh = historyItemCaption;
				return null;
			}
			//Truncate history
			int lastEntry = this.CurrentHistoryEntryIndex;
			for (int i = iy.Count - 1; i > lastEntry; --i)
				iy.RemoveAt(i);

			while (iy.Count >= HistoryOptions.MaxHistoryLength)
				ViewHistory.RemoveAt(0);
			ja = newHistoryItem;
			iy.D_Add(newHistoryItem);

			OnPropertyChanged("CurrentHistoryEntry");
			jf = HistorySavedActionsEnum.None;
			jh = null;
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
			if (iu > 0 || im == null || im is NullDocumentHandler)
				return null;

			if ((HistoryOptions.SavedActions & userAction) == 0)
			{
				jf = userAction;
				jh = historyItemCaption;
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
			this.iu++;
		}

		/// <summary>
		/// Unlocks the history and saves changes as one item.
		/// The subscribers to HistoryItemAdding will receive an event.
		/// </summary>
		/// <param name="userAction">Determines whether to take advantage of HistoryOptions.SavedActions in event handlers</param>
		public void UnlockHistory(HistorySavedActionsEnum userAction, string historyItemCaption)
		{
			if (this.iu > 0)
				this.iu--;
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
			get { return iu > 0; }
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
				return ix;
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
				return iz;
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
				return iy;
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
				if (iw != null)
					return iw.Index;
				return -1;
			}
			set
			{
				if (value >= iz.Count || value < -1)
					throw new ArgumentException();
				if(value==-1)
					CurrentVisitedDocument=null;
				else
					CurrentVisitedDocument = iz[value];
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
				return iw;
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
				return ja;
			}
			set
			{
				if (ja == value)
					return;
				if (value == null || value.Pane != this)
					throw new ArgumentException();
				using (new LayoutSection(this, HistorySavedActionsEnum.None))
				{
					if (value.VisitedDocument != null)
						this.SetCurrentVisitedDocument(value.VisitedDocument, false);
					value.ViewState.CopyToPreviewPane(this);
				}
				kg++;
				try
				{
					this.PreviewScrollPosition = value.ViewState.PreviewScrollPosition;
				}
				finally
				{
					kg--;
				}
				ja = value;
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
				if (ja != null)
					return ja.Index;
				else
					return -1;
			}
			set
			{
				if (value >= iy.Count || value < 0)
					throw new ArgumentException();
				this.CurrentHistoryEntry = iy[value];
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
				jb += value;
			}
			remove
			{
				jb -= value;
			}
		}

		/// <summary>
		/// Occurs when a document needs to be saved to the storage (memory/disk).
		/// </summary>
		public event SaveVisitedDocumentEventHandler SaveVisitedDocument
		{
			add
			{
				jc += value;
			}
			remove
			{
				jc -= value;
			}
		}

		/// <summary>
		/// Occurs when a new document needs to be loaded from the storage.
		/// </summary>
		public event LoadVisitedDocumentEventHandler LoadVisitedDocument
		{
			add
			{
				jd += value;
			}
			remove
			{
				jd -= value;
			}
		}

		/// <summary>
		/// Occurs when a history item is being added
		/// </summary>
		public event HistoryItemAddingEventHandler HistoryItemAdding
		{
			add
			{
				je += value;
			}
			remove
			{
				je -= value;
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
			if (jt)
				return;

			C1HyperlinkInfo newHyperlink = this.FindHyperlink(new Point(e.X, e.Y));
			if (jj == null && newHyperlink == null)
				return;
			if (jj != null && newHyperlink != null && jj == newHyperlink)
			{
				if (allowHyperlinkTo)
					OnHyperlinkMouseMove(e, jj);
				return;
			}
			if (jj != null)
				OnHyperlinkMouseLeave(jj);
			jj = newHyperlink;

			if (jj != null)
			{
				OnHyperlinkMouseEnter(jj);
				if (jj != null)
					this.StatusText = jj.StatusText;
				else
					this.StatusText = string.Empty;
			}
			else
				this.StatusText = string.Empty;
		}

		private void D_MouseDown(MouseEventArgs e)
		{
			if (jt)
				return;
			this.D_MouseMove(e, false);
			jl = new System.Drawing.Point(e.X, e.Y);
			jk = jj;
			if (jk != null)
				OnHyperlinkMouseDown(e, jk);
		}

		private bool D_MouseUp(MouseEventArgs e)
		{
			if (jt)
				return false;

			try
			{
				jt = true;

				this.D_MouseMove(e, false);
				if (jj == null)
					return false;

				this.EndMouseOperation(true);
				if (jj != null)
					this.SetHyperlinkState(jj, jj.State & ~C1HyperlinkStateEnum.MouseDown);

				bool fired = false;
				OnHyperlinkMouseUp(e, jj);
				if (jk != null && jj != null
					&& jk == jj
					&& Math.Abs(jl.X - e.X) <= 1 && Math.Abs(jl.Y - e.Y) <= 1)
				{
					C1HyperlinkInfo newHyperlink = jj;
					jj = null;
					jk = null;
					OnHyperlinkJump(newHyperlink);
					jj = this.FindHyperlink(new Point(e.X, e.Y));
					if (jj != null)
					{
						this.SetHyperlinkState(jj, jj.State | C1HyperlinkStateEnum.MouseHover);
						this.StatusText = jj.StatusText;
					}
					else
						this.StatusText = string.Empty;
					jk = null;
					fired = true;
				}
				jl = System.Drawing.Point.Empty;
				return fired;
			}
			finally
			{
				jt = false;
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
			if (jj != null)
			{
				OnHyperlinkMouseLeave(jj);
				jj = null;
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
			if (js != null)
				js(this, new HyperlinkEventArgs(hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseEnter"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseEnter(C1HyperlinkInfo hyperlinkInfo)
		{
			if (this.ko == MouseOpEnum.None || this.ko == MouseOpEnum.Select)
				this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State | C1HyperlinkStateEnum.MouseHover);

			if (jn != null)
				jn(this, new HyperlinkEventArgs(hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseLeave"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseLeave(C1HyperlinkInfo hyperlinkInfo)
		{
			this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State & ~(C1HyperlinkStateEnum.MouseHover | C1HyperlinkStateEnum.MouseDown));
			if (jm != null)
				jm(this, new HyperlinkEventArgs(hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkJump"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkJump(C1HyperlinkInfo hyperlinkInfo)
		{
			if (jo != null)
			{
				HyperlinkJumpEventArgs e = new HyperlinkJumpEventArgs(hyperlinkInfo.Hyperlink);
				jo(this, e);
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
			if (this.ko == MouseOpEnum.None || this.ko == MouseOpEnum.Select)
				this.SetHyperlinkState(hyperlinkInfo, hyperlinkInfo.State | C1HyperlinkStateEnum.MouseDown);
			if (jp != null)
				jp(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseUp"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseUp(MouseEventArgs e, C1HyperlinkInfo hyperlinkInfo)
		{
			if (jq != null)
				jq(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		/// <summary>
		/// Invokes the <see cref="HyperlinkMouseMove"/> event handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnHyperlinkMouseMove(MouseEventArgs e, C1HyperlinkInfo hyperlinkInfo)
		{
			if (jr != null)
				jr(this, new HyperlinkMouseEventArgs(e, hyperlinkInfo.Hyperlink));
		}

		#endregion

		#region --- Private Methods

		internal bool ScrollToAnchor(string anchorName, bool addCurrentViewToHistoryIfExists)
		{
			C1AnchorInfo anchorInfo = this.im.FindAnchor(anchorName);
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
				pageBase.m_hyperlinkInfo = im.GetHyperlinks2(pageIndex);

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
			if (im.TryFindLocation(documentLocation, out pageIndex, out docrect)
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
				this.jm += value;
			}
			remove
			{
				this.jm -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse pointer starts to hover above the hyperlink.
        /// </summary>
		public event HyperlinkEventHandler HyperlinkMouseEnter
		{
			add
			{
				this.jn += value;
			}
			remove
			{
				this.jn -= value;
			}
		}

		/// <summary>
        /// Occurs when hyperlink is clicked (i.e. the mouse button jumping to hyperlink).
        /// </summary>
		public event HyperlinkJumpEventHandler HyperlinkJump
		{
			add
			{
				this.jo += value;
			}
			remove
			{
				this.jo -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse button is pressed above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseDown
		{
			add
			{
				this.jp += value;
			}
			remove
			{
				this.jp -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse button is released above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseUp
		{
			add
			{
				this.jq += value;
			}
			remove
			{
				this.jq -= value;
			}
		}

		/// <summary>
        /// Occurs when mouse pointer is moving above a hyperlink.
        /// </summary>
		public event HyperlinkMouseEventHandler HyperlinkMouseMove
		{
			add
			{
				this.jr += value;
			}
			remove
			{
				this.jr -= value;
			}
		}

		/// <summary>
        /// Occurs when hyperlink that refers to <see cref="C1LinkTargetUser"/> destination is clicked.
        /// </summary>
		public event HyperlinkEventHandler UserHyperlinkJump
		{
			add
			{
				js += value;
			}
			remove
			{
				js -= value;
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
				return ju;
			}
		}

        private void D_KeyMapChange()
        {
            if (HandleKeyboard)
            {
                if (ju == null)
                    ju = new KeyMapStack();
                else
                    ju.Clear();
                ju.Push(D_CreateDefaultKeyMap());
            }
            else
                if (ju != null)
                    ju = null;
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
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y + kc.SmallChange);
			return true;
		}

		/// <summary>
		/// Scrolls one line down.
		/// </summary>
		public bool DoScrollDown()
		{
			ScrollToPosition(PreviewScrollPosition.X, PreviewScrollPosition.Y - kc.SmallChange);
			return true;
		}

		/// <summary>
		/// Scrolls one step to the left.
		/// </summary>
		public bool DoScrollLeft()
		{
			ScrollToPosition(PreviewScrollPosition.X + kb.SmallChange, PreviewScrollPosition.Y);
			return true;
		}
		#endregion
    }
}
