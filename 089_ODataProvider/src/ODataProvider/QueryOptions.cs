/*
 * Base settings for running a query. The defaults are a memory limit of 150000, a maximum depth of
 * 10, a command timeout of -1, enabled set on, and INNER and RIGHT as join types. Subclasses
 * change settings through the protected setters and override Clone, which returns null here.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal abstract class QueryOptions {
        private bool forwardOnly;
        private bool distinct;
        private int rowLimit;
        private string alias;
        private bool ordered;
        private int memoryLimit = 150000;
        private bool explicitMode;
        private ItemList2<JoinType> joinTypes = new ItemList2<JoinType>();
        private bool enabled = true;
        private int maxDepth = 10;
        private int commandTimeout = -1;
        private bool lazy;
        private bool batched;
        private bool correlated;
        private bool streaming;
        private bool locked;

        public QueryOptions() {
            joinTypes.Add(JoinType.INNER);
            joinTypes.Add(JoinType.RIGHT);
        }

        public virtual QueryOptions Clone() {
            return null;
        }

        protected virtual void SetForwardOnly(bool value) {
            forwardOnly = value;
        }

        protected virtual void SetJoinOptions(bool isDistinct, int limit, ItemList2<JoinType> types) {
            ApplyOptions(isDistinct, limit, types, null);
        }

        /// <summary>
        /// A limit of zero or less is stored as 0, and a null type list keeps the current one. The
        /// alias is always overwritten, so SetJoinOptions resets it to null.
        /// </summary>
        protected virtual void ApplyOptions(bool isDistinct, int limit, ItemList2<JoinType> types, string aliasName) {
            distinct = isDistinct;
            rowLimit = limit > 0 ? limit : 0;
            if (types != null) {
                joinTypes = types;
            }
            alias = aliasName;
        }

        protected virtual void SetEnabled(bool value) {
            enabled = value;
        }

        public bool IsForwardOnly() {
            return forwardOnly;
        }

        public bool IsDistinct() {
            return distinct;
        }

        public int GetRowLimit() {
            return rowLimit;
        }

        public string GetAlias() {
            return alias;
        }

        public ItemList2<JoinType> GetJoinTypes() {
            return joinTypes;
        }

        public bool IsOrdered() {
            return ordered;
        }

        /// <summary>
        /// Only values from 1 to 149999 are accepted, so the limit can only be lowered; 200000 or 0
        /// leaves it unchanged.
        /// </summary>
        public void SetMemoryLimit(int limit) {
            if (limit > 0 && limit < 150000) {
                memoryLimit = limit;
            }
        }

        public int GetMemoryLimit() {
            return memoryLimit;
        }

        public bool IsEnabled() {
            return enabled;
        }

        public bool IsExplicit() {
            return this.explicitMode;
        }

        public int GetMaxDepth() {
            return maxDepth;
        }

        public int GetCommandTimeout() {
            return commandTimeout;
        }

        public bool IsLazy() {
            return lazy;
        }

        public bool IsBatched() {
            return batched;
        }

        public bool IsCorrelated() {
            return correlated;
        }

        public bool IsStreaming() {
            return streaming;
        }

        public bool IsLocked() {
            return locked;
        }

        /// <summary>
        /// One instance is shared by all callers, so calling SetMemoryLimit on it changes the limit
        /// for each of them.
        /// </summary>
        public static QueryOptions Default = new DefaultQueryOptions();
    }
}
