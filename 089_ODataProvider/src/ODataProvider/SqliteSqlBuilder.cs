/*
 * A SqlBuilder with no dialect object that reports DEFAULT_DIALECT and starts from its own copy of
 * RebuildOptions.SQLite; Clone builds a fresh instance, so later option changes are not copied.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// DBの結果をsqliteで再構築することで不足している機能を補完するクエリビルダ。
    /// </summary>
    internal sealed class SqliteSqlBuilder : SqlBuilder {
        public SqliteSqlBuilder() : base(null) {
            SetBuildOptions(RebuildOptions.SQLite.Clone());
        }
        public override string GetDialect() {
            return DEFAULT_DIALECT;
        }
        public override SqlBuilder Clone() {
            return new SqliteSqlBuilder();
        }
    }
}
