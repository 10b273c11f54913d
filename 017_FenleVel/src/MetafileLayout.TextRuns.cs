using System;
using System.Drawing;

using C1.Util.Win;

	internal partial class MetafileLayout
	{
		/// <summary>
		/// Adds one text run of an EMR_EXTTEXTOUTW record as a region: its text, its bounds and the
		/// offsets of its character cells. The record's offsets count from the record start, 8 bytes
		/// (type and size) before the data handed over here.
		/// </summary>
		private unsafe void Process_EXTTEXTOUTW(IntPtr recData, int recDataSize)
		{
			Win32.EMREXTTEXTOUTW* rec = (Win32.EMREXTTEXTOUTW*)recData.ToPointer();
			int count = (int)rec->emrtext.nChars;
			if (count <= 0 || rec->emrtext.offString < 8 || rec->emrtext.offString - 8 + count * 2 > recDataSize)
				return;
			byte* data = (byte*)recData.ToPointer();
			string text = new string((char*)(data + rec->emrtext.offString - 8), 0, count);

			int[] cells = new int[count + 1];
			bool hasDx = rec->emrtext.offDx >= 8 && rec->emrtext.offDx - 8 + count * 4 <= recDataSize;
			int* dx = hasDx ? (int*)(data + rec->emrtext.offDx - 8) : null;
			Rectangle bounds = rec->rclBounds.ToRectangle();
			for (int i = 0; i < count; i++)
				cells[i + 1] = cells[i] + (hasDx ? dx[i] : bounds.Width / count);

			if (bounds.Width <= 0 || bounds.Height <= 0)
			{
				// No bounds recorded: the run starts at its reference point, as wide as its cells and
				// as high as the current font.
				int height = 0;
				if (_curFont is Win32.LOGFONT_UNMANAGED)
					height = Math.Abs(((Win32.LOGFONT_UNMANAGED)_curFont).lfHeight);
				bounds = new Rectangle(rec->emrtext.ptlReference.x, rec->emrtext.ptlReference.y, cells[count], height);
			}
			if (text.Trim().Length == 0)
				return;
			_list.Add(new MetafileRegion(_curRecIndex, RegionKind.Primary, bounds, text, cells));
		}
	}
