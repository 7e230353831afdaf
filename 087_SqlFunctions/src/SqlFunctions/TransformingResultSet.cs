/*
 * Wraps a result set so its column metadata can be rewritten by a transform listener, while rows
 * and values pass through unchanged.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class TransformingResultSet : IResultSet {

    private SqlParser query;
    private ITransformListener listener;
    private IResultSet inner;
    private ColumnInfo[] columns;
    private TransformEventArgs args;

    public TransformingResultSet(ITransformListener transformer, SqlParser parser, IResultSet resultSet) {
      query = parser;
      listener = transformer;
      inner = resultSet;
      // The args capture the inner metadata at construction time.
      args = new TransformEventArgs(query, inner.GetMetadata());
    }

    public bool Previous() {
      // Moving backwards and jumping to a row are not supported; only Next moves.
      return false;
    }

    public bool Next() {
      return inner.Next();
    }

    public bool Absolute(int row) {
      return false;
    }

    public void Close() {
      inner.Close();
    }

    public ColumnInfo[] GetMetadata() {
      if (columns == null)
      {
        // The listener runs once, on the first metadata request, and the result is kept. If the
        // listener sets no transformed columns, the inner metadata is used.
        listener.OnTransform(args);
        columns = args.TransformedColumns == null ? inner.GetMetadata() : args.TransformedColumns;
      }
      return columns;
    }

    public object GetValue(int index) {
      return inner.GetValue(index);
    }

    public object GetValue(int index, int type) {
      return inner.GetValue(index, type);
    }

    public int GetColumnCount() {
      try {
        return GetMetadata().Length;
      } catch (Exception) {
        // Reports 0 if the listener throws.
        return 0;
      }
    }

    public int GetRowsAffected() {
      return inner.GetRowsAffected();
    }

    public void AddNextPageWatcher (INextPageWatcher watcher) {
    }
  }

}
