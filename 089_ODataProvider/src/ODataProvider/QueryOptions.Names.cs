// QueryOptions' flags under the short names the query planners call, each where 087's twins call ExecSettings' (named in
// 087's src/SqlFunctions/ShortNames.QuerySettings.cs by the same matching): W, OR groups and joins of a column compared with a column allowed
// (CriteriaNode.CreateJoin, 087's Critaria.BuildColumnGroup asks m(), the default-true flag with its own setter: IsEnabled);
// i, a native query passed through unparsed (SqlQueryRewriter.CompileQuery, 087's QueryPlanner.BuildParsers asks O(), the
// other flag with a setter of its own: IsForwardOnly). QueryOptions.cs is in the build, so these are extensions.
namespace ODataProvider {
    internal static class QueryOptionsNames {
        public static bool W(this QueryOptions options) { return options.IsEnabled(); }

        public static bool i(this QueryOptions options) { return options.IsForwardOnly(); }
    }
}
