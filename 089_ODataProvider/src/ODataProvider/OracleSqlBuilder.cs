/*
 * A SqlBuilder with OracleDialect that reports ORACLE_DIALECT and starts from its own copy of
 * RebuildOptions.Oracle; Clone builds a fresh instance, so later option changes are not copied.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// DBの結果をoracleで再構築することで不足している機能を補完するクエリビルダ。
    /// </summary>
    internal sealed class OracleSqlBuilder : SqlBuilder {
        public OracleSqlBuilder() : base(new OracleDialect()) {
            SetBuildOptions(RebuildOptions.Oracle.Clone());
        }
        public override string GetDialect() {
            return ORACLE_DIALECT;
        }
        public override SqlBuilder Clone() {
            return new OracleSqlBuilder();
        }
    }
}
