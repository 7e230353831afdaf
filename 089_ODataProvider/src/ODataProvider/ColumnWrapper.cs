/*
 * Wraps a row source column so that it can stand in for that column inside a condition tree. The
 * constructor makes the wrapper a child of the column and swaps it in at the column's parent
 * through SetJoin. Binding is forwarded to the wrapped column. Values are read only from the row
 * collection supplied through SetContext.
 */
#region Imports


#endregion

namespace ODataProvider
{
	internal class ColumnWrapper : ColumnReference
	{
		IRowSource2 source;
		IRowCollection rows;

		public ColumnWrapper(IRowSource2 column) : base(column)
		{
			IRowNode pmValueOwner = column.GetParent();

			column.AddChild(this);
			if (pmValueOwner != null)
			{
				pmValueOwner.SetJoin(column, this);
			}
			source = column;
		}

		#region overriden implemenation

		public override void Bind(IQueryContext context)
		{
			source.Bind(context);
		}

		public override IRowValue FindRow(IRowCollection collection)
		{
			// Until SetContext supplies rows, the wrapper yields the shared null constant instead
			// of looking up a row.
			if (rows != null)
			{
				return base.FindRow(rows);
			}
			else
			{
				IRowValue pg = ConstantValue.NullValue;

				return pg;
			}
		}

		public override bool IsLeaf()
		{
			return ((IRowNode) source).IsLeaf();
		}

		protected override QueryExpressionBase CloneNode()
		{
			return new ColumnWrapper(source);
		}

		#endregion

		#region implement IRowNode

		public override ItemList2<IJoinNode> GetChildren()
		{
			return new ItemList2<IJoinNode>(){source};
		}

		public override void SetJoin(IJoinNode oldNode, IJoinNode newNode)
		{
			if (oldNode == source && newNode is IRowSource2)
			{
				source = (IRowSource2) ((IRowNode) newNode);
			}
		}

		public override IRowNode GetParent()
		{
			return base.GetParent();
		}

		#endregion

		#region public

		public void SetContext(IRowCollection collection)
		{
			rows = collection;
		}

		public IRowSource2 GetColumn()
		{
			return source;
		}

		#endregion
	}
}
