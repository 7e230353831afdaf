/*
 * A SqlBuilder with MySQLDialect that reports MYSQL_DIALECT and starts from its own copy of
 * RebuildOptions.MySQL; Clone builds a fresh instance, so later option changes are not copied.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// DBの結果をmysqlで再構築することで不足している機能を補完するクエリビルダ。
    /// </summary>
    internal sealed class MySqlSqlBuilder : SqlBuilder {
        public MySqlSqlBuilder() : base(new MySQLDialect()) {
            SetBuildOptions(RebuildOptions.MySQL.Clone());
        }
        public override string GetDialect() {
            return MYSQL_DIALECT;
        }
        public override SqlBuilder Clone() {
            return new MySqlSqlBuilder();
        }
    }
}
