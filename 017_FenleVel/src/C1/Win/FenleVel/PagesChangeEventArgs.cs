/*
 * Carries the details of one change to the preview's page list: what kind of change it was and,
 * where relevant, the new and old item positions. Indexes the caller does not pass stay at -1.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using PrintPreviewControlBase = System.Windows.Forms.Control;
using System.Drawing.Printing;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	#region ** PagesChangeEventArgs
	/// <summary>
	/// Provides data for the <see cref="C1PrintPreviewControlBase.PagesChange"/> event. 
	/// </summary>
	public class PagesChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Type of the pages change. 
		/// </summary>
		public PagesChangeTypeEnum PagesChangeType = PagesChangeTypeEnum.Reset;

		/// <summary>
		/// The new item index for an added item. 
		/// </summary>
		public int NewIndex = -1;
		/// <summary>
		/// The old item index for a removed item. 
		/// </summary>
		public int OldIndex = -1;

		/// <summary>
		/// Initializes a new instance of the PagesChangeEventArgs class.
		/// </summary>
		/// <param name="changeType">Type of the pages change.</param>
		public PagesChangeEventArgs(PagesChangeTypeEnum changeType)
		{
			// Only the change type is set, so NewIndex and OldIndex keep -1, which fits a change
			// such as the default Reset that names no single item.
			PagesChangeType = changeType;
		}
		/// <summary>
		/// Initializes a new instance of the PagesChangeEventArgs class.
		/// </summary>
		/// <param name="changeType">Type of the pages change.</param>
		/// <param name="newIndex">New item index.</param>
		public PagesChangeEventArgs(PagesChangeTypeEnum changeType, int newIndex )
		{
			// OldIndex stays -1, so handlers can tell that no item was removed or moved.
			PagesChangeType = changeType;
			NewIndex = newIndex;
		}
		/// <summary>
		/// Initializes a new instance of the PagesChangeEventArgs class.
		/// </summary>
		/// <param name="changeType">Type of the pages change.</param>
		/// <param name="newIndex">New item index.</param>
		/// <param name="oldIndex">Old item index.</param>
		public PagesChangeEventArgs(PagesChangeTypeEnum changeType, int newIndex, int oldIndex )
		{
			// Both positions are given, so a handler can read this as one item going from OldIndex
			// to NewIndex.
			PagesChangeType = changeType;
			NewIndex = newIndex;
			OldIndex = oldIndex;
		}
	}
	#endregion ** PagesChangeEventArgs
}
