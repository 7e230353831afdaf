/*
 * Holds one rows event: table id, row images in Rows, and second images in NewRows for types 24
 * and 31.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class RowsEvent : BinlogEvent {
    public long TableId;
    public int ColumnCount;
    public byte[] ColumnBitmap;
    public ItemList<object[]> Rows;
    public ItemList<object[]> NewRows;

    public RowsEvent(int eventType)
      : base(eventType) { }
  }
}
