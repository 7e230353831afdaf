// The row groups of a grouped query (callers: JoinExecutorBase, GroupedFormulaColumn,
// AggregateColumn, ExpandableTerm): RowKeyGroup, the key of a group (a term of values, compared through the
// query context), whose OI(first) walks its expansions as ExpandableTerm.Expand does (true starts over, null
// ends); TrackedRow, a group's row with its "new" flag and its key (FlaggedRow); RowSet, the groups by key
// (ExpressionKeyedMap): add unless present, find, remove some or all, empty, keys (Uh), values, clear.
using System.Collections.Generic;

namespace ODataProvider {
    internal interface RowKeyGroup : IRecordList {
        RowKeyGroup Expand(bool first);
    }

    internal interface TrackedRow : IRowCollection {
        bool IsNew();
        void MarkAsPersisted();
        RowKeyGroup GetOwner();
    }

    internal interface RowSet : IKeyedCache<RowKeyGroup, TrackedRow> {
        void AddIfAbsent(RowKeyGroup key, TrackedRow value);
        TrackedRow FindValue(RowKeyGroup key);
        void RemoveAll(ItemList2<RowKeyGroup> keys);
        bool IsEmpty();
    }

    internal static class RowGroups {
        public static RowKeyGroup OI(this RowKeyGroup group, bool first) {
            return group.Expand(first);
        }

        public static ICollection<RowKeyGroup> Uh(this RowSet groups) {
            return groups.Keys();
        }

        public static TrackedRow VL(this RowSet groups, RowKeyGroup key) {
            return groups.FindValue(key);
        }
    }
}
