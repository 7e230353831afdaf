using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The class that performs the schema conversion to execute the multiple SchemaTransforms.
	/// </summary>
	internal sealed class TransformEventChain : ITransformEvents
	{
		/// <summary>
		/// A list of the transform events to execute in order.
		/// </summary>
		private ItemList2<ITransformEvents> events;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sqlEvents1">Transform events that were already added.</param>
		/// <param name="sqlEvents2">Transform events added additionally.</param>
		public TransformEventChain(ITransformEvents sqlEvents1,
			ITransformEvents sqlEvents2)
		{
			events = new ItemList2<ITransformEvents>();
			events.Add(sqlEvents1);
			events.Add(sqlEvents2);
		}
		
		/// <summary>
		/// Performs the schema conversion.
		/// </summary>
		/// <param name="e">Arguments for the schema conversion event.</param>
		public void FireTransformSchema(TransformEventArgs e)
		{
			if (events == null) {
				return;
			}
			
			ColumnInfo[] c = null;
			// Each event gets fresh arguments, so one transform's output becomes the next one's
			// input columns.
			TransformEventArgs ne = new TransformEventArgs(e.Query, e.Columns);
			
			using (ItemEnumerator<ITransformEvents> en = events.i()) {
				while (en.MoveNext()) {
					en.Current.FireTransformSchema(ne);
					// An event that leaves TransformedColumns null passes its input through, and
					// the last non-null result is kept.
					if (ne.TransformedColumns != null) {
						c = ne.TransformedColumns;
						ne = new TransformEventArgs(e.Query, c);
					}
					else {
						ne = new TransformEventArgs(e.Query, ne.Columns);
					}
				}
			}
			
			// Stays null when no event in the chain produced columns, which callers treat as no
			// transform.
			e.TransformedColumns = c;
		}
	}
}
