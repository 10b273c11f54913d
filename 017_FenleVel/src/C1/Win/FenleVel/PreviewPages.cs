using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// A page shown by the <see cref="FenleVelPane"/>.
	/// </summary>
	public abstract class PreviewPageBase
	{
		internal C1HyperlinkInfoCollection m_hyperlinkInfo;
		private MetafileLayout _layout;

		/// <summary>
		/// Gets the image of the page.
		/// </summary>
		public abstract Image GetImage(bool renderInputControls);

		/// <summary>
		/// Drops what was made from the page image, so that it is made anew.
		/// </summary>
		public virtual void RefreshImage()
		{
			_layout = null;
			m_hyperlinkInfo = null;
		}

		/// <summary>
		/// The metafile whose text records give the text layout of the page; null for a bitmap.
		/// </summary>
		internal virtual Metafile GetTextMetafile()
		{
			return GetImage(false) as Metafile;
		}

		/// <summary>
		/// Gets the text layout of the page (made once); a page whose metafile the platform can't
		/// read (Mono has no Graphics.EnumerateMetafile) has no text.
		/// </summary>
		internal MetafileLayout GetTextLayout(float dpiX, float dpiY)
		{
			if (_layout == null)
			{
				try
				{
					_layout = new MetafileLayout(GetTextMetafile(), dpiX, dpiY);
				}
				catch (NotImplementedException)
				{
					_layout = new MetafileLayout(null, dpiX, dpiY);
				}
			}
			return _layout;
		}
	}

	/// <summary>
	/// A page that is a given image.
	/// </summary>
	public class PreviewPageSimple : PreviewPageBase
	{
		private Image _image;

		public PreviewPageSimple(Image image)
		{
			_image = image;
		}

		public override Image GetImage(bool renderInputControls)
		{
			return _image;
		}
	}

	/// <summary>
	/// A page that is an image item of a list, by index.
	/// </summary>
	public class PreviewPageExternal : PreviewPageBase
	{
		private IList _list;

		public PreviewPageExternal(IList list, int index)
		{
			_list = list;
			Index = index;
		}

		/// <summary>Gets or sets the index of the page's item in the list.</summary>
		public int Index { get; set; }

		public override Image GetImage(bool renderInputControls)
		{
			return Index >= 0 && Index < _list.Count ? _list[Index] as Image : null;
		}
	}

	/// <summary>
	/// A page of a print-engine document (a <see cref="C1PrintDocument"/> or a <see cref="C1MultiDocument"/>).
	/// </summary>
	public abstract class PreviewPageDocBase : PreviewPageBase
	{
		private const float ImageDpi = 144f;

		private object _document;
		private int _pageIndex;
		private Image _image;

		protected PreviewPageDocBase(object document, int pageIndex, SmoothingMode smoothingMode)
		{
			_document = document;
			_pageIndex = pageIndex;
		}

		/// <summary>
		/// Makes the page as a metafile (with its text and link records).
		/// </summary>
		protected virtual Metafile MakeMetafile(bool renderInputControls)
		{
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			{
				if (_document is C1MultiDocument)
					return ((C1MultiDocument)_document).GetPageMetafile(_pageIndex, new PageDrawParams());
				return ((C1PrintDocument)_document).Pages[_pageIndex].AsMetafile(g, new PageDrawParams());
			}
		}

		internal override Metafile GetTextMetafile()
		{
			return MakeMetafile(false);
		}

		/// <summary>
		/// Gets the page drawn by the engine into a bitmap (made once).
		/// </summary>
		public override Image GetImage(bool renderInputControls)
		{
			if (_image == null)
			{
				if (_document is C1MultiDocument)
					_image = ((C1MultiDocument)_document).GetPageImage(_pageIndex, ImageDpi);
				else
					_image = ((C1PrintDocument)_document).Pages[_pageIndex].AsImage(ImageDpi);
			}
			return _image;
		}

		public override void RefreshImage()
		{
			base.RefreshImage();
			_image = null;
		}
	}

	/// <summary>
	/// A page of a <see cref="C1PrintDocument"/>.
	/// </summary>
	public class PreviewPageC1Doc : PreviewPageDocBase
	{
		public PreviewPageC1Doc(C1PrintDocument document, int pageIndex, SmoothingMode smoothingMode)
			: base(document, pageIndex, smoothingMode)
		{
		}
	}

	/// <summary>
	/// The pages of a <see cref="FenleVelPane"/>. Changes are announced by <see cref="PagesChanging"/>
	/// and <see cref="PagesChanged"/>; between <see cref="BeginUpdate()"/> and <see cref="EndUpdate"/>
	/// they are announced once.
	/// </summary>
	public class PreviewPages : IEnumerable
	{
		private List<PreviewPageBase> _pages = new List<PreviewPageBase>();
		private int _updateCount;
		private bool _appending;

		/// <summary>Occurs before the pages change.</summary>
		public event PagesChangeEventHandler PagesChanging;

		/// <summary>Occurs after the pages changed.</summary>
		public event PagesChangeEventHandler PagesChanged;

		/// <summary>Gets the number of pages.</summary>
		public int Count { get { return _pages.Count; } }

		/// <summary>Gets whether there are no pages.</summary>
		public bool IsEmpty { get { return _pages.Count == 0; } }

		/// <summary>Gets or sets the page at the index.</summary>
		public PreviewPageBase this[int index]
		{
			get { return _pages[index]; }
			set
			{
				Changing(PagesChangeTypeEnum.PageChanged, index, -1);
				_pages[index] = value;
				Changed(PagesChangeTypeEnum.PageChanged, index, -1);
			}
		}

		/// <summary>Adds a page at the end.</summary>
		public void Add(PreviewPageBase page)
		{
			Changing(PagesChangeTypeEnum.PageAppended, _pages.Count, -1);
			_pages.Add(page);
			Changed(PagesChangeTypeEnum.PageAppended, _pages.Count - 1, -1);
		}

		/// <summary>Inserts a page at the index.</summary>
		public void Insert(int index, PreviewPageBase page)
		{
			Changing(PagesChangeTypeEnum.PageAdded, index, -1);
			_pages.Insert(index, page);
			Changed(PagesChangeTypeEnum.PageAdded, index, -1);
		}

		/// <summary>Removes the page at the index.</summary>
		public void RemoveAt(int index)
		{
			Changing(PagesChangeTypeEnum.PageDeleted, -1, index);
			_pages.RemoveAt(index);
			Changed(PagesChangeTypeEnum.PageDeleted, -1, index);
		}

		/// <summary>Removes all pages.</summary>
		public void Clear()
		{
			Changing(PagesChangeTypeEnum.Reset, -1, -1);
			_pages.Clear();
			Changed(PagesChangeTypeEnum.Reset, -1, -1);
		}

		/// <summary>Starts a batch of changes, announced once as a reset.</summary>
		public void BeginUpdate()
		{
			BeginUpdate(false);
		}

		/// <summary>Starts a batch of changes, announced once: as an append when <paramref name="append"/>, else as a reset.</summary>
		public void BeginUpdate(bool append)
		{
			if (_updateCount++ == 0)
			{
				_appending = append;
				OnPagesChanging(new PagesChangeEventArgs(append ? PagesChangeTypeEnum.PageAppended : PagesChangeTypeEnum.Reset));
			}
		}

		/// <summary>Ends a batch of changes.</summary>
		public void EndUpdate()
		{
			if (_updateCount > 0 && --_updateCount == 0)
				OnPagesChanged(new PagesChangeEventArgs(_appending ? PagesChangeTypeEnum.PageAppended : PagesChangeTypeEnum.Reset));
		}

		/// <summary>Starts a batch of changes (see <see cref="BeginUpdate(bool)"/>).</summary>
		public void SuspendRefresh(bool append)
		{
			BeginUpdate(append);
		}

		/// <summary>Ends a batch of changes.</summary>
		public void ResumeRefresh()
		{
			EndUpdate();
		}

		/// <summary>
		/// Gets copies of the page images.
		/// </summary>
		public ArrayList ClonePageImages()
		{
			ArrayList list = new ArrayList();
			foreach (PreviewPageBase page in _pages)
			{
				Image img = page.GetImage(false);
				list.Add(img == null ? null : img.Clone());
			}
			return list;
		}

		public IEnumerator GetEnumerator()
		{
			return _pages.GetEnumerator();
		}

		private void Changing(PagesChangeTypeEnum type, int newIndex, int oldIndex)
		{
			if (_updateCount == 0)
				OnPagesChanging(new PagesChangeEventArgs(type, newIndex, oldIndex));
		}

		private void Changed(PagesChangeTypeEnum type, int newIndex, int oldIndex)
		{
			if (_updateCount == 0)
				OnPagesChanged(new PagesChangeEventArgs(type, newIndex, oldIndex));
		}

		protected virtual void OnPagesChanging(PagesChangeEventArgs e)
		{
			if (PagesChanging != null)
				PagesChanging(this, e);
		}

		protected virtual void OnPagesChanged(PagesChangeEventArgs e)
		{
			if (PagesChanged != null)
				PagesChanged(this, e);
		}
	}

	/// <summary>
	/// An input control of a document page placed over the pane.
	/// </summary>
	internal class PreviewPageItem : IDisposable
	{
		internal int _pageIndex;
		internal RectangleD _pageBounds;

		public PreviewPageItem(RenderInputFragment fragment)
		{
			RenderFragment = fragment;
			_pageIndex = fragment.PageIndex;
			_pageBounds = fragment.InnerBoundsOnPage;
			RenderInputButton button = fragment.RenderObject as RenderInputButton;
			Control = button != null ? (Control)new Button { Text = button.Text } : new TextBox();
		}

		public RenderInputFragment RenderFragment { get; private set; }

		public Control Control { get; private set; }

		/// <summary>
		/// Puts the control on the pane at the bounds.
		/// </summary>
		public void Configure(FenleVelPane pane, Rectangle bounds)
		{
			if (Control.Parent != pane)
				pane.Controls.Add(Control);
			Control.Bounds = bounds;
		}

		public void Dispose()
		{
			Control.Dispose();
		}
	}

	/// <summary>
	/// The input controls shown over the pane.
	/// </summary>
	internal class PageItemCollection : System.Collections.ObjectModel.Collection<PreviewPageItem>
	{
		private object _owner;

		public PageItemCollection(object owner)
		{
			_owner = owner;
		}

		/// <summary>Occurs when the set of controls changed.</summary>
		public event EventHandler Changed;

		/// <summary>Gets the item whose control has the focus.</summary>
		public PreviewPageItem CurrentPageFragment
		{
			get
			{
				foreach (PreviewPageItem item in this)
					if (item.Control.ContainsFocus)
						return item;
				return null;
			}
		}

		/// <summary>Gets the fragment whose control has the focus.</summary>
		public RenderInputFragment CurrentInputFragment
		{
			get
			{
				PreviewPageItem item = CurrentPageFragment;
				return item == null ? null : item.RenderFragment;
			}
		}

		public PreviewPageItem GetPageFragment(Control control)
		{
			foreach (PreviewPageItem item in this)
				if (item.Control == control)
					return item;
			return null;
		}

		public PreviewPageItem GetPageFragment(RenderInputFragment fragment)
		{
			foreach (PreviewPageItem item in this)
				if (item.RenderFragment == fragment)
					return item;
			return null;
		}

		public int IndexOf(RenderInputFragment fragment)
		{
			return IndexOf(GetPageFragment(fragment));
		}

		/// <summary>
		/// Removes (and disposes) the controls of the page.
		/// </summary>
		public void Remove(int pageIndex)
		{
			for (int i = Count - 1; i >= 0; i--)
				if (this[i]._pageIndex == pageIndex)
				{
					this[i].Dispose();
					RemoveAt(i);
				}
		}

		public void OnChanged()
		{
			if (Changed != null)
				Changed(_owner, EventArgs.Empty);
		}
	}
}
