using System;
using System.Text;
using C1.Win.TrueDBGrid;

/// <summary>
/// Text file facade helper    
/// </summary>	
internal class TextGridExporter : FileAccessor
{
	private const string DefaultDelimiter = " ";

	#region INITIALIZATION
	internal TextGridExporter(string filepath) : base(filepath) {}

	internal TextGridExporter(string filepath, Encoding encoding) : base(filepath, encoding) { }

	#endregion INITIALIZATION

	internal bool OpenForExport()
	{
		// Passing false means OpenFile opens only the stream, so the text writer (with the chosen
		// encoding) is built explicitly next.
		if (CreateFile(false) != FileProcessingResult.ProcessingResultSuccess)
		{
			return false;
		}
		CreateTextWriter();
		return true;
	}

	/// <summary>
	/// Manages details of row and column output display Wysiwyg
	/// </summary>
	/// <param name="grid">grid</param>
	/// <param name="newLineMode">		
	/// AllRows - can be used to export all grid's rows to a string
	/// CurrRow - can be used to export the current row to a string
	/// SelRows - can be used to export all grid's selected rows to a string
	/// </param>
	/// <param name="primaryDelimiter">primary in case of multiple columns is a col separator</param>
	/// <param name="secondaryStartDelimiter">indentifies start of enclosing symbols surrounding text element</param>
	/// <param name="secondaryEndDelimiter">indentifies end of enclosing symbols surrounding text element</param>
	/// <param name="showColumnNames">display column names in pre row</param>
	private void DoTextFileWriting(C1TrueDBGrid grid, RowSelectorEnum newLineMode, string primaryDelimiter, string secondaryStartDelimiter, string secondaryEndDelimiter, bool showColumnNames)
	{
		int iSplit = grid.Splits.Count;

		// Brings the grid's view up to date so the rows and values read below match what is
		// displayed.
		grid.UpdateView();

		string sTempHead;
		int rowSelFirst, rowSelLast;

		// write Column names
		if (showColumnNames)
		{
			string sTemp = "";
			for (int i = 0; i < iSplit; i++)
			{
				// A split with no display columns or with column display turned off contributes no
				// captions, keeping header and data columns aligned.
				if (grid.Splits[i].DisplayCols.Count > 0 && grid.Splits[i].AllowColumnDisplay)
				{
					for (int j = grid.Splits[i].DisplayColumns.Count, k = 0; k < j; k++)
					{
						if (grid.Splits[i].DisplayColumns[k].Visible == true)
						{
							if (sTemp.Length > 0) 
							{
								// The separator goes before every caption but the first, e.g.
								// captions A, B, C with "," give "A,B,C".
								sTemp += primaryDelimiter;           
							}
							sTempHead = grid.Splits[i].DisplayColumns[k].DataColumn.Caption;
							sTemp += secondaryStartDelimiter + sTempHead + secondaryEndDelimiter;
						}
					}
				}
			}
			// An empty header line is not written when no column is visible.
			if (sTemp != "")
			{
				AppendTextLine(sTemp);
			}
		}

		rowSelFirst = 0;
		rowSelLast = 0;

		// type of rows displayed/exported
		switch (newLineMode)
		{
			case RowSelectorEnum.AllRows:
				rowSelFirst = 0;
				// With no rows, RowCount - 1 is -1, so the loop below does not run and only the
				// header line (if any) is written.
				rowSelLast = grid.RowCount - 1;
				break;
			case RowSelectorEnum.SelectedRows:
				rowSelFirst = 0;
				if (grid.SelectedRows.Count == 0)
				{
					// -1 makes the row loop empty when nothing is selected.
					rowSelLast = -1;
				}
				else
				{
					rowSelLast = grid.SelectedRows.Count - 1;
				}
				break;
			case RowSelectorEnum.CurrentRow:
				// Exports exactly one row, the grid's current row index.
				rowSelFirst = rowSelLast = grid.Row;
				break;       
		} // end of switch

		int rowIndex;
		// render rows loop
		for(int i = rowSelFirst; i <= rowSelLast; i++)
		{
			// can be all rows, selected ror or current row of grid (newLineMode is from the caller)
			rowIndex = (newLineMode == RowSelectorEnum.SelectedRows) ? grid.SelectedRows[i] : i;

			// row string buffer
			string rowLineBuffer = "";
			bool fNoDelimiter = true;

			// gather cells of next render row according to the number of splits and columns
			for (int j = 0; j < iSplit; j++)
			{
				// The split is skipped when the loop counter is not below its Frozen value, so
				// which splits feed a row depends on i as well as on the split.
				if (i < grid.Splits[j].Frozen && grid.Splits[j].DisplayCols.Count > 0)
				{
					// how many columns in current split
					for (int k = grid.Splits[j].DisplayColumns.Count, colIndex = 0; colIndex < k; colIndex++)
					{
						C1DisplayColumn dCol = grid.Splits[j].DisplayColumns[colIndex];
						if (dCol.Visible == true)
						{
							// A cell that fails RowFilterTest is still written as a single space
							// with its enclosing delimiters, preceded by the column separator
							// like any other cell.
							string sTempData = " ";  // basic case - column must be a placeholder in csv row
							if (!fNoDelimiter) 
							{
								rowLineBuffer += primaryDelimiter; // column separator
							}
							fNoDelimiter = false;

							if (grid.Splits[j].RowFilterTest(rowIndex, colIndex))
							{
								sTempData = grid.Splits[j].GetData(rowIndex, dCol, -1).ToString(); // the column value			
							                   
								// check the editor 
								ValueItems vitems = dCol.DataColumn.ValueItems;				
								// With translation on, the raw value text is replaced by its
								// display value when a matching ValueItem exists; otherwise the
								// raw text stays.
								if (vitems.Translate)									
								{
									ValueItem vitem = vitems.TranslateValue(sTempData);
									if (vitem != null)
									{
										sTempData = vitem.DisplayValue.ToString();
									}
								}
							}
							rowLineBuffer += (secondaryStartDelimiter + sTempData + secondaryEndDelimiter); // escaping cells
						}
					}
				}
			}

			// One line is written per exported row, even when no column contributed a value.
			AppendTextLine(rowLineBuffer);
		}

		// terminate work of the current text grid
		CloseAll();
	}

	internal void ExportGrid(C1TrueDBGrid grid, RowSelectorEnum newLineMode, string primaryDelimiter = DefaultDelimiter, string secondaryStartDelimiter = "", string secondaryEndDelimiter = "", bool showColumnNames = false)
	{
		DoTextFileWriting(grid, newLineMode, primaryDelimiter, secondaryStartDelimiter, secondaryEndDelimiter, showColumnNames);
	}
}
