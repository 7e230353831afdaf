namespace OAuthClient
{
	// The replication settings of 087's ParseOptions, under the names TableReplicator reads (defaults as 087's constructor).
	internal sealed partial class CastContext
	{
		// 087 parseFlags / HasParseFlag: 1 prepare the schema again, 2 choose the action, 4 delete.
		internal int N = 3;
		public bool Y(int flag) => (N & flag) > 0;
		// 087 resolveFlags / HasResolveFlag: 1 history mode truncation.
		internal int apb;
		public bool P(int flag) => (apb & flag) > 0;
		// 087 validationFlags / HasValidationFlag: 1 truncate existing, 2/4 retain extra columns, 8/16/32 use the existing name/size/type.
		internal int w = 58;
		public bool x(int flag) => (w & flag) > 0;
		// 087 quoted, trimValues, separator (the dropped column), verbose (keep the state between calls).
		internal bool U, ape, aou;
		internal string q;
		// 087 compact (DatabricksDataAccess merges in two statements when it and U are set).
		internal bool y;
		// 087 debug (history mode), trace, useAlias.
		internal bool e, J = true, aoy;
		// No 087 field: in history mode TableReplicator.ResolveAction returns insert-only (3) when F is set.
		internal bool F;
		// 087 enabled (commit the cache transaction after the write).
		internal bool O = true;
		// 087 isStrict (case-sensitive column names).
		internal bool d;
		// 087 retries (0: drop instead of back up), mode (the text size factor), size (1: no keys), level (the action), offset (1: pseudo key).
		internal int m = 1, G = 1, a, apc, apg;
		// 087 columnNames (the pseudo key columns).
		internal string[] api;
	}
}
namespace OAuthClient
{
	internal sealed partial class CastContext
	{
		// 087 suffix: the column that marks deleted rows, left out of a delete's column map.
		internal string Suffix;
	}
}
