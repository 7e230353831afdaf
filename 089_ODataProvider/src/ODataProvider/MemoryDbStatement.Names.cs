// What MemoryDbStatement (the statements on the in-memory temporary tables) calls under short names, like its twins
// 087's Statement.cs and 088's System.Data.EvdeFen.GoogleAnalytics.StatementHandlers.cs at the same places. QueryRunner (src/ODataProvider/QueryRunner.cs) is
// declared partial for them.
using EvdeFen.Sql;

namespace ODataProvider {
	internal partial class ODataConnection2 {
		/// <summary>The cache settings whose f() is the in-memory data access (BatchOperationManager reads GetMetadata().f() so).</summary>
		public CacheSettings Mw() { return GetMetadata(); }

		/// <summary>The connection's other converter beside Jb (GetPrimaryAccess): the pair that 087 gives as xS()/xC() and 088 as ry()/rN().</summary>
		public ConverterEngine JF() { return GetSecondaryAccess(); }
	}

	internal sealed partial class QueryRunner {
		/// <summary>The statement of a parsed query (PreEvaluator's CreateParserWith; 087's CommandBuilder.MJ at the same place).</summary>
		public StatementBase IO(ODataConnection2 connection, SqlParser parser) { return CreateParserWith(connection, parser); }
	}

	internal static partial class SqlUtilities {
		/// <summary>Whether a name is a temporary table's: the engine's (087's Statement.cs calls it so).</summary>
		public static bool IsTempTable(string name) { return EvdeFen.Sql.SqlUtilities.IsTempTable(name); }
	}

	internal partial class ConverterEngine {
		/// <summary>No zeros padded to a decimal's scale (087's SetSkipDecimalScaling, 088's SetSkipScalePadding at the same
		/// place of ValueConverter); this engine pads none (Convert only rounds), so there is nothing to skip.</summary>
		public void Nr(bool value) { }
	}
}
