/*
 * Stores one page of string cells in a flat row-major array sized for a fixed number of rows.
 * MoveFirst opens the next row, SetLineAt fills a column of the newest row, and MoveNext reports
 * whether the page is full; ResetCursor empties it for reuse and SkipLine returns it to its
 * owner's free queue.
 */
using System;

namespace DataAccess {
 internal sealed class QueryPage : ILineCursor, ILineReader {
  private IBufferedLines owner;
  private string[] values;
  private int rowCount;
  private int capacity;
  private string[] columns;
  
  public QueryPage(IBufferedLines pageOwner, string[] columnNames, int rowCapacity)
  {
   owner = pageOwner;
   columns = columnNames;
   capacity = rowCapacity;
   // Holds capacity times column-count cells; with zero capacity the page holds no rows and
   // MoveFirst always throws.
   values = new string[rowCapacity * GetLineCount()];
  }

  public void MoveFirst()
  {
   if (rowCount >= capacity)
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Too many rows added to the page.", System.Array.Empty<object>());
   }
   rowCount++;
  }

  public void SetLineAt(int column, string value)
  {
   if (column < 0 || column >= GetLineCount())
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
   }
   if (rowCount <= 0)
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid row.", System.Array.Empty<object>());
   }
   int row = rowCount - 1;
   // Cell (row, column) lives at row times column count plus column, so with 3 columns row 2,
   // column 1 is index 7.
   values[row * GetLineCount() + column] = value;
  }

  public void ReplaceRange(int row, int column, string value)
  {
   if (column < 0 || column >= GetLineCount())
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
   }
   if (rowCount <= 0 || row < 0 || row >= rowCount)
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid row.", System.Array.Empty<object>());
   }
   values[row * GetLineCount() + column] = value;
  }

  public bool MoveNext()
  {
   // True only when the page is full; a page with zero capacity counts as full at once.
   return rowCount == capacity;
  }

  public void ResetCursor()
  {
   rowCount = 0;
   System.Array.Clear(values, 0, values.Length);
  }

  public string[] ReadLines()
  {
   return columns;
  }

  public int GetLineCount()
  {
   return columns.Length;
  }

  public int GetCurrentLine()
  {
   return rowCount;
  }

  public string GetRange(int row, int column)
  {
   if (row < 0 || row >= rowCount)
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid row index", System.Array.Empty<object>());
   }
   if (column < 0 || column >= GetLineCount())
   {
    throw ErrorFactory.Y("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
   }
   return values[row * GetLineCount() + column];
  }
  
  public void SkipLine()
  {
   owner.RemoveIterator(this);
  }
 }

}
