/*
 * Serves rows from a list of property rows, each treated as a MirorelItemView. After the base
 * class resolves columns, BuildMappings decides for each column whether its value is read by
 * position from the row's item list or by attribute key from the row. ReadColumnValue then applies
 * that mapping at the cursor row. SaveState and RestoreState swap whole row lists together with
 * their mappings, which PagedResultSet uses to revisit cached pages.
 */
namespace DataAccess {
    using System;
    using System.Collections;
    using EvdeFen.Sql;

    internal sealed class ListResultSet : BaseResultSet {
        private ColumnMapping[] mappings;
        private ItemList2<ConnectionProperties2> rows;
        private Object nullMarker;
        private bool preferOriginalName;
        private bool useTableAlias;
        private bool qualifyColumns;

        public ListResultSet(IConnectionHost d, SqlStatement e, ItemList2<ConnectionProperties2> g) : base(d, e)
        {
            this.rows = g;
            this.preferOriginalName = false;
            this.useTableAlias = true;
            this.qualifyColumns = false;
        }

        /// <summary>
        /// BuildMappings must follow base.Initialize, since it reads the SqlColumnMeta that
        /// BuildColumns attaches to each column.
        /// </summary>
        public override void Initialize(KeyValueMap<string, ColumnInfoCollection> d) {
            base.Initialize(d);
            this.BuildMappings();
        }

        /// <summary>
        /// Mappings are rebuilt for the new rows, the old page's cached binary values are dropped,
        /// and the cursor returns to before the first row.
        /// </summary>
        internal override void ReloadSource(Object d) {
            this.rows = (ItemList2<ConnectionProperties2>) d;
            this.mappings = null;
            this.BuildMappings();
            base.RestoreState(null);
        }

        /// <summary>
        /// The marker is compared by reference, so only that exact object read from a row becomes
        /// null.
        /// </summary>
        public void SetNullMarker(Object d) {
            this.nullMarker = d;
        }

        public void SetQualifyColumns(bool d) {
            this.qualifyColumns = d;
        }

        public void SetPreferOriginalName(bool d) {
            this.preferOriginalName = d;
        }
        
        public void SetUseTableAlias(bool d) {
            this.useTableAlias = d;
        }

        public override int GetRowTotal() {
            if (this.rows == null) {
                return 0;
            }
            return this.rows.tG();
        }

        public override Object SaveState() {
            return new CursorState() {
                Mappings = this.mappings,
                Rows = this.rows
            };
        }

        /// <summary>
        /// The argument must be a CursorState from SaveState; ReloadSource calls base.RestoreState
        /// directly because it has no such state to pass.
        /// </summary>
        public override void RestoreState(object d) {
            CursorState e = (CursorState)d;
            this.mappings = e.Mappings;
            this.rows = e.Rows;
            base.RestoreState(d);
        }

        public override bool Previous() {
            if (this.rows == null) return false;
            return base.Previous();
        }

        public override bool Next() {
            if (this.rows == null) return false;
            return base.Next();
        }

        /// <summary>
        /// Guarded by disposed, so the cleanup runs only while the set is not yet disposed.
        /// </summary>
        public override void Close() {
            if (!this.disposed) {
                this.mappings = null;
                this.rows = null;
                base.Close();
            }
        }

        /// <summary>
        /// Index -1 and -2 both fall through to the key lookup, which is made only for rows that
        /// are not case sensitive. A position past the row's item count, or a case-sensitive row
        /// with a negative index, yields null.
        /// </summary>
        protected internal override string ReadColumnValue(int d)
        {
            ColumnMapping e = mappings[d];
            int g = e.Index;
            String h = null;
            ConnectionProperties2 j = this.rows.yG(this.CurrentRow);
            if (j == null) {
                return null;
            }
            if (g > -1) {
                ArrayList k = ((MirorelItemView) j).GetItems();
                if (k.Count > g) {
                    h = (String) k[g];
                }
            } else if (!j.IsCaseSensitive()) {
                h = ((MirorelItemView) j).GetRow().jO(e.Key, true);
            }
            if (this.nullMarker != null && this.nullMarker == (object) h) {
                return null;
            }
            return h;
        }

        /// <summary>
        /// Index 0 or more is a position in the row's item list, taken from the first row's
        /// attribute table when that row is case sensitive. -1 means lookup by key, and -2 marks an
        /// extension column, also read by key.
        /// </summary>
        private void BuildMappings()
        {
            Hashtable d = null;
            // Only the first row is inspected, and the positions found there are applied to every
            // row.
            if (this.rows != null && this.rows.tG() > 0 && ((MirorelItemView) this.rows.yG(0)).IsCaseSensitive()) {
                d = ((MirorelItemView) this.rows.yG(0)).GetAttributes();
            }
            if (this.Columns == null) {
                this.mappings = new ColumnMapping[0];
                return;
            }
            this.mappings = new ColumnMapping[this.Columns.Size()];
            for (int e = 0; e < this.Columns.Size(); e++)
            {
                ColumnMapping g = new ColumnMapping();
                SqlColumnMeta h = this.Columns.Get(e).GetMetadata();
                if (!StringUtil.IsNullOrEmpty(h.ExtensionType)) {
                    g.Index = -2;
                    g.Key = AttributeKeys.oY(h.OriginalName);
                }
                else {
                    if (d != null && h.OriginalName != null) {
                        String j;
                        // Qualifying uses the table alias or the table name, depending on
                        // useTableAlias, unless preferOriginalName is set. With alias o and
                        // OriginalName Price the lookup key is o.price; with no alias it is just
                        // price.
                        if (!this.preferOriginalName && this.qualifyColumns) {
                            String m;
                            if (StringUtil.IsNullOrEmpty(m = this.useTableAlias ? h.GetInfo().GetTableAlias() : h.GetInfo().GetTableName())) {
                                j = h.OriginalName.ToLower();
                            }
                            else {
                                j = (m + "." + h.OriginalName).ToLower();
                            }
                        }
                        else {
                            j = h.OriginalName.ToLower();
                        }
                        Object k = null;
                        // The lowercased key is tried first, then OriginalName as written; a miss
                        // gives index -1 and no key.
                        if (d.ContainsKey(j)) {
                            k = d[j];
                        }
                        else if (d.ContainsKey(h.OriginalName)) {
                            k = d[h.OriginalName];
                        }
                        if (k != null) {
                            g.Index = (int) k;
                        }
                        else {
                            g.Index = -1;
                        }
                    }
                    else {
                        g.Index = -1;
                        String n;
                        // A null table name still concatenates, giving a key that starts with a
                        // dot.
                        if (this.qualifyColumns) {
                            String o = h.GetInfo().GetTableName();
                            if (o == null && this.Table != null) {
                                o = this.Table.GetName();
                            }
                            n = o + "." + h.OriginalName;
                        }
                        else {
                            n = h.OriginalName;
                        }
                        if (n != null) {
                            n = StringUtil.Ih(n, true);
                            if (h != null) {
                                // If no key can be made from the name, OriginalName in the shared
                                // metadata is rewritten with StringUtil.aR and tried again, so
                                // other readers of that metadata see the change.
                                if ((g.Key = AttributeKeys.oY(n)) == null) {
                                    h.OriginalName = StringUtil.aR(h.OriginalName);
                                    g.Key = AttributeKeys.oY(h.OriginalName);
                                }
                            }
                        }
                    }
                }
                this.mappings[e] = g;
            }
        }
        /// <summary>
        /// Index and Key as set by BuildMappings for one column.
        /// </summary>
        internal sealed class ColumnMapping {
            public int Index;
            public AttributeFilter Key;
        }

        /// <summary>
        /// Snapshot returned by SaveState; it holds references to the current lists.
        /// </summary>
        internal sealed class CursorState
        {
            public ItemList2<ConnectionProperties2> Rows;
            public ColumnMapping[] Mappings;
        }
    }
}
