/*
 * Implements hopping-window columns. NormalizeParameters checks the call and rewrites a plain
 * column argument into its name as a string, ResolveColumnInfo reads the constant size and hop,
 * and ApplyWindowAggregate hands every row the current WindowFrame. Frames form a chain from
 * newest to oldest: each row advances the newest frame, which advances its predecessors. Size and
 * hop are 1 until ResolveColumnInfo sets them.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    class WindowColumn : WindowFunctionBase
    {
        /// <summary>
        /// Needs 1 to maxArgs parameters with a column first. A formula column is accepted only
        /// when named Duration, and the call is then returned unchanged. A plain column needs at
        /// least a size, so HoppingWindow(ts, 10, 5) becomes HoppingWindow('ts', 10, 5).
        /// </summary>
        private static SqlFormulaColumn NormalizeParameters(SqlFormulaColumn column, int maxArgs) {
            SqlCollection<SqlExpression> list = column.GetParameters();
            if (list == null || list.Size() > maxArgs || list.Size() < 1) {
              throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }

            SqlExpression el = list.Get(0);
            if (!(el is SqlColumn)) {
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }

            string columnName = ((SqlColumn)el).GetColumnName();

            if (el is SqlFormulaColumn) {
                if (StringUtil.NamesEqual(columnName, "Duration")) {
                    return column;
                }

                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }

            if (list.Size() < 2) {
                throw new Exception("Wrong parameters in function " + column.GetColumnName());
            }

            SqlCollection<SqlExpression> list1 = new SqlCollection<SqlExpression>();
            list1.Add(new SqlValueExpression(SqlValueType.STRING, columnName));
            for (int i = 1; i < maxArgs && i < list.Size(); i++) {
              list1.Add(list.Get(i));
            }

            return new SqlFormulaColumn(column.GetColumnName(), list1);
        }

        public WindowColumn(SqlFormulaColumn column, ICondition condition) : this(column, condition, 4, "HoppingWindow") {
        }

        private int size = 1;

        private int hop = 1;

        private int maxArgs = 4;

        protected WindowColumn(SqlFormulaColumn column, ICondition condition, int maxArgs, string name) : base(NormalizeParameters(column, maxArgs), name, condition) {
            this.maxArgs = maxArgs;
        }

        protected override ColumnInfo ResolveColumnInfo(IQueryContext context) {
            ColumnInfo info = base.ResolveColumnInfo(context);

            ChildNode term = GetTerms().Get(1);
            if (!((ICondition)term).IsConstant() || term.IsEmpty()) {
                throw new Exception("Wrong " + GetDisplayName() + " parameter value");
            }

            // Term 1 holds the size. With only two terms, the hop equals the size, which gives
            // non-overlapping windows.
            size = (int)term.GetValueData();

            if (GetTerms().Count() == 2) {
                hop = size;
            } else {
                term = GetTerms().Get(2);
                if (!((ICondition)term).IsConstant() || term.IsEmpty()) {
                    throw new Exception("Wrong " + GetDisplayName() + " parameter value");
                }

                hop = (int)term.GetValueData();
            }

            // Valid settings satisfy 1 <= hop <= size: size 10 with hop 5 passes, while hop 0 or
            // hop 11 throws.
            if (size <= 0 || hop > size || hop < 1) {
                throw new Exception("Wrong " + GetDisplayName() + " parameter value");
            }

            return info;
        }

        protected override IComparableValue ApplyWindowAggregate(ItemList<IComparableValue> values, object key) {
            // A new frame starts for the first row and whenever the current frame's Advance
            // returns true. The old frame becomes its predecessor unless it has already finished.
            if (currentFrame == null || currentFrame.Advance(key)) {
                currentFrame = new WindowFrame(null, size, hop, currentFrame);
            }

            return currentFrame;
        }

        protected override IComparableValue ComputeWindowResult(ItemList<IComparableValue> values) {
            return null;
        }

        private WindowFrame currentFrame = null;

        public sealed class WindowFrame : WindowCursor
        {
            public WindowFrame(object key, int size, int hop, WindowColumn.WindowFrame previous) {
                this.key = key;
                this.size = size;
                this.hop = hop;
                this.previous = (previous == null || previous.IsFinished() ? null : previous);
            }

            private object key;
            private int size;
            private int hop;

            private bool IsComplete(object value) {
                return count >= size;
            }

            private int count = 0;

            private bool ShouldStartNew(object value) {
                bool result = !emitted && !(count < hop);
                if (result) {
                    emitted = true;
                }

                return result;
            }

            private bool CanDetach(object value) {
                return count >= size - hop;
            }

            /// <summary>
            /// Counts the frames in the chain from this frame back through its predecessors.
            /// </summary>
            public override int GetDepth() {
                if (previous != null) {
                    return previous.GetDepth() + 1;
                }

                return 1;
            }

            private bool emitted = false;

            /// <summary>
            /// Walks that many links back: 0 gives this frame and 1 its predecessor, while running
            /// past the oldest gives null.
            /// </summary>
            public override IFrame SkipFrames(int frames) {
                if (frames != 0) {
                  if (previous != null) {
                    return previous.SkipFrames(frames - 1);
                  }
                  return null;
                }

                IFrame frame = this;
                return frame;
            }

            /// <summary>
            /// Each call counts one row here and in every linked predecessor. A frame finishes,
            /// along with its predecessors, at size calls, drops its link at size - hop calls, and
            /// returns true once, on its hop-th call. With size 4 and hop 2, frame A returns true
            /// on call 2 and B starts, linked to A. A's fourth call is B's second, so A finishes, B
            /// drops it and C starts.
            /// </summary>
            public bool Advance(object value) {
                count++;

                if (previous != null) {
                  previous.Advance(value);
                }
                if (IsComplete(value)) {
                    MarkFinished();
                }
                if (CanDetach(value)) {
                    previous = null;
                }

                return ShouldStartNew(value);
            }

            private WindowFrame previous = null;

            public override void MarkFinished() {
                base.MarkFinished();
                if (previous != null) {
                    previous.MarkFinished();
                }

                previous = null;
            }
        }
    }
}
