/*
 * Base for a tree of query sources that visitors walk and that register tables with an
 * IQueryContext. A source's depth is the number of inner links below it, and Prepare stores its
 * tables at that depth. ApplyTo runs Prepare, then ApplyAtDepth on nested JoinSource children
 * before their parent, then sets the context flag. VisitCore likewise visits every child before
 * resolving this source with its root value.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class JoinSource<T> : ForwardingVisitor<T>
	{
		private ItemList<IChainLink<T>> children;

		private SqlStatement statement;

		private T root;

		protected JoinSource(T root, SqlStatement statement, IChainLink<T> inner) : base(inner)
		{
			this.children = new ItemList<IChainLink<T>>();
			this.statement = statement;
			this.root = root;
		}

		private SqlTable GetTable()
		{
			return this.GetTableOf(this.GetStatement());
		}

		protected T GetRoot()
		{
			return this.root;
		}

		public ItemList<IChainLink<T>> GetChildren()
		{
			return this.children;
		}

		public SqlStatement GetStatement()
		{
			return this.statement;
		}

		/// <summary>
		/// Counts the links reachable through GetInner, not this one, so a source with no inner
		/// link has depth 0.
		/// </summary>
		protected int CountDepth()
		{
			int num = 0;
			for (IChainLink<T> link = this.GetInner(); link != null; link = link.GetInner())
			{
				num++;
			}
			return num;
		}

		/// <summary>
		/// Any exception from ResetChildren is swallowed, so callers cannot tell whether the list
		/// was cleared.
		/// </summary>
		protected void ResetSafely()
		{
			try
			{
				this.ResetChildren(this.children);
			}
			catch (Exception)
			{
			}
		}

		protected virtual void ResetChildren(ItemList<IChainLink<T>> children)
		{
			children.Clear();
		}

		public void ApplyTo(IQueryContext context)
		{
			this.Prepare(context);
			this.ApplyRecursive(0, context);
			context.SetFlag(true);
		}

		protected override void VisitCore<TResult>(ResultVisitor<TResult, T> visitor)
		{
			using (ItemEnumerator2<IChainLink<T>> enumerator = this.GetChildren().GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Visit<TResult>(visitor);
				}
			}
			visitor.Resolve(this, this.GetRoot());
		}

		/// <summary>
		/// By default this is a single table, the statement's, or an empty list when the statement
		/// has none.
		/// </summary>
		protected virtual ItemList<SqlTable> GetTables(IQueryContext context, SqlStatement statement)
		{
			ItemList<SqlTable> tables = new ItemList<SqlTable>();
			SqlTable sqlTable = this.GetTable();
			if (sqlTable != null)
			{
				tables.Add(sqlTable);
			}
			return tables;
		}

		protected virtual SqlTable GetTableOf(SqlStatement statement)
		{
			return statement.GetTable();
		}

		public void Prepare(IQueryContext context)
		{
			ItemList<SqlTable> tables = this.GetTables(context, this.GetStatement());
			context.SetTables(this.CountDepth(), tables);
		}

		/// <summary>
		/// Post-order: nested JoinSource children apply at depth+1 before this source applies at
		/// depth. Other child links are skipped.
		/// </summary>
		private void ApplyRecursive(int depth, IQueryContext context)
		{
			using (ItemEnumerator2<IChainLink<T>> enumerator = this.GetChildren().GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IChainLink<T> current = enumerator.Current;
					if (current is JoinSource<T>)
					{
						((JoinSource<T>)current).ApplyRecursive(depth + 1, context);
					}
				}
			}
			this.ApplyAtDepth(depth, context);
		}

		protected abstract void ApplyAtDepth(int depth, IQueryContext context);
	}
}
