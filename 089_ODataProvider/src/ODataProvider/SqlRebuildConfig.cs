/*
 * Starts from the base class's rebuild options, then overrides the parameter name pattern, turns
 * off limit and offset, and sets backtick identifier quoting.
 */
namespace ODataProvider {
    using System.Timers;
    using EvdeFen.Sql;

    internal partial class SqlRebuildConfig : SqlRebuildBase {
        public override RebuildOptions CreateRebuildOptions() {
            RebuildOptions options = base.CreateRebuildOptions();

            options.SetParaNamePattern("?");
            options.SetUseLimit(false);
            options.SetUseOffset(false);
            options.SetIdentifierQuotePattern("`{0}`");
            return options;
        }
    }
}
