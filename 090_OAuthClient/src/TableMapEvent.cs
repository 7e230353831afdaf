/*
 * Holds a table's column layout; BinlogReader keeps it by TableId to decode later rows events'
 * values.
 */
using System;
using MelmeTro;

namespace OAuthClient {
  internal class TableMapEvent : BinlogEvent {

    public long TableId;
    public int Flags;
    public string Database;
    public string TableName;
    public int[] ColumnTypes;
    public int[] ColumnMetas;
    public byte[] NullBitmap;

    public TableMapEvent()
      : base(19) { }
  }
}
