/*
 * Windowing pseudo-functions for queries. WindowFunction.Create picks RowNumberWindow,
 * HoppingWindowFunction or TumblingWindowFunction from the formula column's name, after rejecting
 * use under an ancestor that is not visible. The base binds each output-column child in
 * CreateColumnInfo; on evaluation it collects one value per child and hands the list to
 * ApplyOperator or ApplyFinal. Hopping and tumbling windows are kept as a chain of
 * HoppingWindowState objects. Each row advances the newest window, which forwards the row to the
 * older windows still linked and signals when a new window should open.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
    internal abstract class WindowFunction : FormulaColumnBase
    {
        private SqlFormulaColumn formulaColumn;

        protected abstract IRowValue ApplyOperator(ItemList2<IRowValue> values, object key);

        protected abstract IRowValue ApplyFinal(ItemList2<IRowValue> values);

        public static IJoinNode Create(SqlFormulaColumn column, IRowNode scope)
        {
            // For a root scope, the topmost ancestor is found. If it is not visible, the function
            // is rejected, naming HAVING when that ancestor is empty and WHERE otherwise.
            if (scope != null && scope.IsRoot())
            {
                for (; scope.GetParent() != null; scope = scope.GetParent())
                {
                }
                if (!scope.IsVisible())
                {
                    throw new Exception("Window function is not allowed in " + (scope.IsEmpty() ? "HAVING clause" : "WHERE clause"));
                }
            }
            // Names are compared with NameComparer.K, and any name other than these three throws.
            if (NameComparer.K(column.GetColumnName(), "TumblingWindow"))
            {
                return new TumblingWindowFunction(column, scope);
            }
            if (NameComparer.K(column.GetColumnName(), "HoppingWindow"))
            {
                return new HoppingWindowFunction(column, scope);
            }
            if (NameComparer.K(column.GetColumnName(), "_ROW_NUMBER_"))
            {
                return new RowNumberWindow(column, scope);
            }
            throw new Exception("Unsupported windowing function " + column.GetColumnName());
        }

        public SqlFormulaColumn GetFormulaColumn()
        {
            return formulaColumn;
        }

        protected WindowFunction(SqlFormulaColumn column, string name, IRowNode scope) : base(column, name, scope)
        {
            formulaColumn = column;
        }

        /// <summary>
        /// Binds every output-column child and returns null, so subclasses call it first and then
        /// build their own column info.
        /// </summary>
        protected override ColumnInfo CreateColumnInfo(IQueryContext context)
        {
            using (ItemEnumerator<IJoinNode> children = this.GetOutputColumns().A())
            {
                while (children.MoveNext())
                {
                    IJoinNode child = children.Current;
                    child.Bind(context);
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the FindRow result of each child in order, and always passes null as the key to
        /// ApplyOperator.
        /// </summary>
        protected override IRowValue EvaluateValue(IRowCollection rows)
        {
            ItemList2<IRowValue> values = new ItemList2<IRowValue>();
            using (ItemEnumerator<IJoinNode> children = this.GetOutputColumns().A())
            {
                while (children.MoveNext())
                {
                    IRowValue value = ((IRowNode)children.Current).FindRow(rows);
                    values.Add(value);
                }
            }
            return ApplyOperator(values, null);
        }

        /// <summary>
        /// Collects the values the same way but through GetRow, and passes the list to ApplyFinal.
        /// </summary>
        protected override IRowValue EvaluateCurrent(IRowCollection rows)
        {
            ItemList2<IRowValue> values = new ItemList2<IRowValue>();
            using (ItemEnumerator<IJoinNode> children = this.GetOutputColumns().A())
            {
                while (children.MoveNext())
                {
                    IRowValue value = children.Current.GetRow(rows);
                    values.Add(value);
                }
            }
            return ApplyFinal(values);
        }
    }

    internal sealed class RowNumberWindow : WindowFunction
    {
        /// <summary>
        /// Holds int.MaxValue until a position is recorded.
        /// </summary>
        private int position = 2147483647;

        public RowNumberWindow(SqlFormulaColumn column, IRowNode scope) : base(column, "_ROW_NUMBER_", scope)
        {
            // Installs a RowNumberScope child, whose FindRow reports rows.GetVersion() as its
            // value.
            ReplaceChild(null, new RowNumberScope((IRowNode)this));
        }

        protected override ColumnInfo CreateColumnInfo(IQueryContext context)
        {
            base.CreateColumnInfo(context);
            return new MetaInfo(-1, "", "", "", "", GetText(), GetName2(), 11, 0, 11, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected override IRowValue ApplyOperator(ItemList2<IRowValue> values, object key)
        {
            // Returns the first child's value unchanged.
            return values.VI(0);
        }

        protected override IRowValue ApplyFinal(ItemList2<IRowValue> values)
        {
            return values.VI(0);
        }

        public override void SetPosition(int position)
        {
            // A position is recorded only while the node has no parent; once the node is attached,
            // calls are ignored.
            if (GetParent() == null)
            {
                this.position = position;
            }
        }

        public override int GetPosition()
        {
            return position;
        }

        public sealed class RowNumberScope : AliasedTableExpression
        {
            private IQueryContext context;

            public RowNumberScope(IRowNode owner) : base(new SqlValueExpression(SqlValueType.NULL, (string)null), owner, (string)null)
            {
            }

            private RowNumberScope(RowNumberScope other) : base((AliasedTableExpression)other)
            {
            }

            public override void Bind(IQueryContext context)
            {
                base.Bind(context);
                // The context is kept for FindRow, so Bind must run before FindRow. The private
                // copy constructor does not copy it, so a clone needs its own Bind.
                this.context = context;
            }

            public override IRowValue FindRow(IRowCollection rows)
            {
                return new ValueHolder((object)rows.GetVersion(), 11, context.HasAggregates());
            }

            protected override QueryExpressionBase CloneNode()
            {
                return new RowNumberScope(this);
            }
        }
    }

    internal abstract class SequenceWindowBase : ValueHolder, IRowCursor, IRowValue
    {
        /// <summary>
        /// Shared by all instances: each new window takes the current value as its own, starting at
        /// 0, and increments it.
        /// </summary>
        private static int nextId;
        private bool finished;

        public SequenceWindowBase() : base((object)nextId++, 11, false)
        {
        }

        /// <summary>
        /// For the base cursor, a count of zero or less returns this window and any positive count
        /// returns null.
        /// </summary>
        public virtual IRowCursor Skip(int count)
        {
            if (count <= 0)
            {
                return this;
            }
            return null;
        }

        public virtual int GetPosition()
        {
            return 1;
        }

        public bool IsAtEnd()
        {
            return finished;
        }

        public virtual void Finish()
        {
            finished = true;
        }
    }

    internal class HoppingWindowFunction : WindowFunction
    {
        private HoppingWindowState current;

        /// <summary>
        /// Accepts 1 to maxParameters parameters, with a column first. A formula column named
        /// Duration passes the whole column through unchanged, and any other formula column is
        /// rejected. Otherwise at least two parameters are needed, and the first column becomes a
        /// string literal of its name. For example, HoppingWindow(minute, 10, 5) becomes
        /// HoppingWindow('minute', 10, 5).
        /// </summary>
        private static SqlFormulaColumn NormalizeParameters(SqlFormulaColumn column, int maxParameters)
        {
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            if (parameters == null || parameters.Size() > maxParameters || parameters.Size() < 1)
            {
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }
            SqlExpression first = parameters.Get(0);
            if (!(first is SqlColumn))
            {
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }
            string name = ((SqlColumn)first).GetColumnName();
            if (first is SqlFormulaColumn)
            {
                if (NameComparer.K(name, "Duration"))
                {
                    return column;
                }
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }
            if (parameters.Size() < 2)
            {
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }
            SqlCollection<SqlExpression> normalized = new SqlCollection<SqlExpression>();
            normalized.Add(new SqlValueExpression(SqlValueType.STRING, name));
            for (int i = 1; i < maxParameters && i < parameters.Size(); i++)
            {
                normalized.Add(parameters.Get(i));
            }
            return new SqlFormulaColumn(column.GetColumnName(), normalized);
        }

        public HoppingWindowFunction(SqlFormulaColumn column, IRowNode scope) : this(column, scope, 4, "HoppingWindow")
        {
        }

        /// <summary>
        /// Defaults that CreateColumnInfo replaces with the real size and hop.
        /// </summary>
        private int windowSize = 1;
        private int hopSize = 1;
        private int parameterCount = 4;

        protected HoppingWindowFunction(SqlFormulaColumn column, IRowNode scope, int maxParameters, string name) : base(NormalizeParameters(column, maxParameters), name, scope)
        {
            parameterCount = maxParameters;
        }

        protected override ColumnInfo CreateColumnInfo(IQueryContext context)
        {
            ColumnInfo info = base.CreateColumnInfo(context);
            IJoinNode parameter = this.GetOutputColumns().VI(1);
            // Output column 1 must be a non-null leaf; it gives the window size and must hold a
            // boxed int for the cast.
            if (!((IRowNode)parameter).IsLeaf() || ((IRowValue)parameter).IsNull())
            {
                throw new Exception("Wrong " + GetName2() + " parameter value");
            }
            windowSize = (int)parameter.GetValue();
            // With only two output columns, the hop equals the size, so windows do not overlap.
            if (this.GetOutputColumns().Ux() == 2)
            {
                this.hopSize = windowSize;
            }
            else
            {
                parameter = this.GetOutputColumns().VI(2);
                if (!((IRowNode)parameter).IsLeaf() || ((IRowValue)parameter).IsNull())
                {
                    throw new Exception("Wrong " + GetName2() + " parameter value");
                }
                this.hopSize = (int)parameter.GetValue();
            }
            // Requires a size of at least 1 and 1 ≤ hop ≤ size. A size of 10 with a hop of 5
            // passes; a hop of 12 or 0 throws.
            if (windowSize <= 0 || this.hopSize > windowSize || this.hopSize < 1)
            {
                throw new Exception("Wrong " + GetName2() + " parameter value");
            }
            return info;
        }

        protected override IRowValue ApplyOperator(ItemList2<IRowValue> values, object key)
        {
            // A new window opens on the first row and whenever the current window's Advance asks
            // for one. The old window becomes its predecessor, and the newest window is returned.
            if (current == null || current.Advance(key))
            {
                current = new HoppingWindowState(null, windowSize, this.hopSize, current);
            }
            return current;
        }

        protected override IRowValue ApplyFinal(ItemList2<IRowValue> values)
        {
            // Final evaluation yields null for hopping and tumbling windows.
            return null;
        }

        /// <summary>
        /// One window in the chain. count is the number of Advance calls it has received, including
        /// calls forwarded from its successor.
        /// </summary>
        public sealed class HoppingWindowState : SequenceWindowBase
        {
            private HoppingWindowState previous;
            private object key;
            private int size;
            private int hop;
            private int count;
            private bool started;

            public HoppingWindowState(object key, int size, int hop, HoppingWindowState previous)
            {
                this.key = key;
                this.size = size;
                this.hop = hop;
                // A predecessor that has already finished is not linked.
                this.previous = previous == null || previous.IsAtEnd() ? null : previous;
            }

            private bool IsFull(object value)
            {
                return count >= size;
            }

            private bool ShouldOpenNext(object value)
            {
                // Returns true exactly once, on the Advance that brings count up to the hop. With
                // a size of 4 and a hop of 2 that is the second call, so a new window starts every
                // two rows.
                bool open = !started && !(count < this.hop);
                if (open)
                {
                    started = true;
                }
                return open;
            }

            private bool ShouldReleasePrevious(object value)
            {
                // The predecessor is dropped once count reaches size minus hop; with a size of 4
                // and a hop of 2, that happens on the second call.
                return count >= size - this.hop;
            }

            /// <summary>
            /// The position is the chain depth: 1 with no predecessor, otherwise one more than the
            /// predecessor's position.
            /// </summary>
            public override int GetPosition()
            {
                if (previous != null)
                {
                    return previous.GetPosition() + 1;
                }
                return 1;
            }

            /// <summary>
            /// Skip(n) walks n steps back along the chain: Skip(1) returns the predecessor, and a
            /// chain too short returns null.
            /// </summary>
            public override IRowCursor Skip(int count)
            {
                if (count != 0)
                {
                    if (previous != null)
                    {
                        return previous.Skip(count - 1);
                    }
                    return null;
                }
                IRowCursor self = this;
                return self;
            }

            public bool Advance(object value)
            {
                // The window counts the row first, then forwards it to its predecessor, so older
                // windows see the same rows until they are released. The checks then run in the
                // order full, release, open.
                count++;
                if (previous != null)
                {
                    previous.Advance(value);
                }
                if (IsFull(value))
                {
                    Finish();
                }
                if (this.ShouldReleasePrevious(value))
                {
                    previous = null;
                }
                return ShouldOpenNext(value);
            }

            /// <summary>
            /// Finishing cascades down the chain and then unlinks the predecessor.
            /// </summary>
            public override void Finish()
            {
                base.Finish();
                if (previous != null)
                {
                    previous.Finish();
                }
                previous = null;
            }
        }
    }

    /// <summary>
    /// Accepts at most three parameters instead of four. Its CreateColumnInfo only calls the base,
    /// so the size and hop rules are the same.
    /// </summary>
    internal sealed class TumblingWindowFunction : HoppingWindowFunction
    {
        public TumblingWindowFunction(SqlFormulaColumn column, IRowNode scope) : base(column, scope, 3, "TumblingWindow")
        {
        }

        protected override ColumnInfo CreateColumnInfo(IQueryContext context)
        {
            ColumnInfo info = base.CreateColumnInfo(context);
            return info;
        }
    }
}
