/*
 * Presents a pane's current pages as a read-only list of rendered images. Each item is read from
 * the live page collection when asked, so Count and items follow the pane. Every mutating member
 * throws, and the enumerator walks the pane's pages by index. Detach drops the pane reference.
 */
using System;
using C1.Win.FenleVel;

internal class DetachedPageCollection : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
{
	private FenleVelPane _preview;

	public DetachedPageCollection(FenleVelPane preview)
	{
		_preview = preview;
	}

	public void Detach()
	{
		_preview = null;
	}

	public int Add(object value)
	{
		throw new Exception("Detached document cannot be manipulated directly.");
	}

	public void Clear()
	{
		throw new Exception("Detached document cannot be manipulated directly.");
	}

	public bool Contains(object value)
	{
		return (IndexOf(value) >= 0);
	}

	public void CopyTo(Array array, int index)
	{
		foreach (PreviewPageBase page in _preview.Pages)
		{
			// Images are written from index onward, one slot per page.
			array.SetValue(page.GetImage(true), index++);
		}
	}

	public int Count
	{
		get { return _preview.Pages.Count; }
	}

	public bool IsReadOnly
	{
		get { return true; }
	}

	public void Remove(object value)
	{
		throw new Exception("Detached document cannot be manipulated directly.");
	}

	#region ICollection Members

	public bool IsSynchronized
	{
		get { return false; }
	}

	public object SyncRoot
	{
		get { return this; }
	}

	#endregion

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return new DetachedPageEnumerator(_preview);
	}

	// IList
	public int IndexOf(object value)
	{
		// Compares each rendered image with value by reference, so Contains is true only for the
		// same image instance.
		for (int n = 0; n < this.Count; n++)
		{
			if (this[n] == value)
				return n;
		}
		return -1;
	}
	public void Insert(int index, object value)
	{
		throw new Exception("Detached document cannot be manipulated directly.");
	}
	public void RemoveAt(int index)
	{
		throw new Exception("Detached document cannot be manipulated directly.");
	}
	public object this[int index]
	{
		get { return _preview.Pages[index].GetImage(true); }
		set { throw new Exception("Detached document cannot be manipulated directly.");
		}
	}

	#region IList Members


	public bool IsFixedSize
	{
		get { return true; }
	}

	#endregion

	// Enumerator implementation
	public class DetachedPageEnumerator : System.Collections.IEnumerator
	{
		private FenleVelPane _preview;
		/// <summary>
		/// Starts before the first page; MoveNext increments first and compares with the live page
		/// count, so an empty pane ends at once.
		/// </summary>
		private int _index = -1;

		public DetachedPageEnumerator(FenleVelPane p)
		{
			_preview = p;
		}

		public void Detach()
		{
			_preview = null;
		}

		public object Current
		{
			get { return _preview.Pages[_index].GetImage(true); }
		}

		public bool MoveNext()
		{
			return (++_index < _preview.Pages.Count);
		}

		public void Reset()
		{
			_index = -1;
		}
	}
}
