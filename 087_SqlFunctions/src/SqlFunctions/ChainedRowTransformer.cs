/*
 * Runs two transform listeners in sequence. Each listener sees the columns produced by the one
 * before it, and the caller receives the last non-null column set, or null if neither listener
 * transformed anything.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class ChainedRowTransformer : ITransformListener {
    private ItemList<ITransformListener> listeners;

    public ChainedRowTransformer(ITransformListener first, ITransformListener second) {
      listeners = new ItemList<ITransformListener>( ) ;
      listeners.Add(first);
      listeners.Add(second);
    }

    public void OnTransform(TransformEventArgs e)
    {
      if (listeners == null)
        return;

      ColumnInfo[] transformed = null;
      // Fresh args are built for each listener, so the caller's args are written only once, at the
      // end.
      TransformEventArgs current = new TransformEventArgs(e.Query, e.Columns);
      using (ItemEnumerator2<ITransformListener> items = listeners.i())
      {
        while (items.MoveNext())
        {
          items.Current.OnTransform(current);
          if (current.TransformedColumns != null)
          {
            transformed = current.TransformedColumns;
            current = new TransformEventArgs(e.Query, transformed);
          }
          else
            current = new TransformEventArgs(e.Query, current.Columns);
        }
      }
      e.TransformedColumns = transformed;
    }
  }

}
