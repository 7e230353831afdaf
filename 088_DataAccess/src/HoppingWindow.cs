/*
 * Implements HoppingWindow as a window function that gives each evaluated row a HoppingWindowState
 * that counts rows. NormalizeFormula rewrites the call before the base constructor runs, and
 * BuildColumnInfo reads the window size and hop from the resolved children. ComputeWithState keeps
 * one current state and replaces it whenever Advance on that state reports that the next window
 * should open. Each new state links to the previous unfinished one, so overlapping windows form a
 * chain that GetIndex and GetItemAt walk.
 */
using System;

namespace DataAccess
{
	internal class HoppingWindow : WindowFunction
	{
		private HoppingWindow.HoppingWindowState state;
		/// <summary>
		/// Accepts 1 to maxParameters parameters. A formula call as the first parameter is allowed
		/// only when it is named Duration, and then the formula is returned unchanged. A plain
		/// column needs at least one more parameter; it is replaced by a string literal of its
		/// name, and the remaining parameters are copied after it.
		/// </summary>
		private static EvdeFen.Sql.SqlFormulaColumn NormalizeFormula(EvdeFen.Sql.SqlFormulaColumn formula, int maxParameters) {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
			if (parameters == null || parameters.Size() > maxParameters || parameters.Size() < 1) {
				throw new Exception("Wrong parameters in function " + formula.GetColumnName());
			}
			EvdeFen.Sql.SqlExpression first = parameters.Get(0);
			if (!(first is EvdeFen.Sql.SqlColumn)) {
				throw new Exception("Wrong parameters in function " + formula.GetColumnName());
			}
			String columnName = ((EvdeFen.Sql.SqlColumn)first).GetColumnName();
			if (first is EvdeFen.Sql.SqlFormulaColumn) {
				if (SqlNames.NamesEqual(columnName, "Duration")) {
					return formula;
				}
				throw new Exception("Wrong parameters in function " + formula.GetColumnName());
			}
			if (parameters.Size() < 2) {
				throw new Exception("Wrong parameters in function " + formula.GetColumnName());
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> normalized = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
			normalized.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, columnName));
			for (int index = 1; index < maxParameters && index < parameters.Size(); index++) {
				normalized.Add(parameters.Get(index));
			}
			return new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), normalized);
		}

		public HoppingWindow(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator provider) : this(formula, provider, 4, "HoppingWindow") {
		}

		private int size = 1;
		private int hop = 1;
		private int maxParameters = 4;

		protected HoppingWindow(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator provider, int maxParameters, string name)
			: base(NormalizeFormula(formula, maxParameters), name, provider) {
			this.maxParameters = maxParameters;
		}

		/// <summary>
		/// Runs the base resolution first so that child 1, and child 2 when present, can be read.
		/// When tG is 2, hop equals size. Afterwards 1 &lt;= hop &lt;= size must hold, so size 3
		/// with hop 5 throws.
		/// </summary>
		protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo(IQueryContext context) {
			EvdeFen.Sql.ColumnInfo info = base.BuildColumnInfo(context);
			CompositeNode parameter = GetChildren().yG(1);
			if (!parameter.XO() || parameter.NQ()) {
				throw new Exception("Wrong " + this.GetAlias2() + " parameter value");
			}
			size = (int)parameter.Ny();
			if (GetChildren().tG() == 2) {
				hop = size;
			} else {
				parameter = GetChildren().yG(2);
				if (!parameter.XO() || parameter.NQ()) {
					throw new Exception("Wrong " + this.GetAlias2() + " parameter value");
				}
				hop = (int)parameter.Ny();
			}
			if (size <= 0 || hop > size || hop < 1) {
				throw new Exception("Wrong " + this.GetAlias2() + " parameter value");
			}
			return info;
		}

		/// <summary>
		/// Called once per row. The first call creates a state without advancing it, and each later
		/// call advances the current state and replaces it when Advance returns true. With size 3
		/// and hop 3, the state created at row 1 is returned for rows 1 to 3.
		/// </summary>
		protected override IRowItem ComputeWithState(ItemList2<IRowItem> values, Object key) {
			if (state == null || state.Advance(key)) {
				state = new HoppingWindow.HoppingWindowState(null, size, hop, state);
			}
			return state;
		}

		protected override IRowItem ComputeFinal(ItemList2<IRowItem> values) {
			return null;
		}

		/// <summary>
		/// One window instance. count is the number of Advance calls since creation. The window is
		/// finalized when count reaches size, and it opens the next window once, when count first
		/// reaches hop. With size 3 and hop 1, a window created at row 1 opens the next window on
		/// row 2 and is finalized on row 4.
		/// </summary>
		public sealed class HoppingWindowState : WindowNode
		{
			private HoppingWindow.HoppingWindowState previous;
			private Object key;
			private int size;
			private int hop;
			private int count;
			private bool nextOpened;

			public HoppingWindowState(Object key, int size, int hop, HoppingWindow.HoppingWindowState previous) {
				this.key = key;
				this.size = size;
				this.hop = hop;
				// A finalized predecessor is not linked, so when hop equals size each new window
				// starts an empty chain.
				this.previous = previous == null || previous.IsIndexed() ? null : previous;
			}

			private bool IsComplete(Object value) {
				return count >= size;
			}

			private bool ShouldOpenNext(Object value) {
				bool open = !nextOpened && !(count < hop);
				if (open) {
					nextOpened = true;
				}
				return open;
			}

			/// <summary>
			/// The predecessor was opened hop rows earlier, so its count runs hop ahead of this
			/// one. At count size - hop it has just reached size and been finalized, which is when
			/// the link can go. With size 3 and hop 1 this happens at count 2.
			/// </summary>
			private bool ShouldReleasePrevious(Object value) {
				return count >= size - hop;
			}

			/// <summary>
			/// Depth of the chain: 1 for a lone window, 2 while it still links a predecessor, and
			/// so on.
			/// </summary>
			public override int GetIndex() {
				return previous != null ? previous.GetIndex() + 1 : 1;
			}

			public override IIndexedRowItem GetItemAt(int index) {
				if (index == 0) {
					IIndexedRowItem item = this;
					return item;
				}
				return previous != null ? previous.GetItemAt(index - 1) : null;
			}

			/// <summary>
			/// The predecessor advances first, so it is finalized before this window decides
			/// whether to drop the link. The result is true only on the one call where count
			/// reaches hop.
			/// </summary>
			public bool Advance(Object value) {
				count++;
				if (previous != null) {
					previous.Advance(value);
				}
				if (this.IsComplete(value)) {
					MarkFinalized();
				}
				if (this.ShouldReleasePrevious(value)) {
					previous = null;
				}
				return this.ShouldOpenNext(value);
			}

			/// <summary>
			/// Finalizing cascades down the whole chain and then cuts the link.
			/// </summary>
			public override void MarkFinalized() {
				base.MarkFinalized();
				if (previous != null) {
					previous.MarkFinalized();
				}
				previous = null;
			}
		}
	}
}
