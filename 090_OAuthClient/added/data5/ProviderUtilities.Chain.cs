using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	// Copy of the members of src/ProviderUtilities.cs (out of the build: it waits on the HTTP engine's
	// HttpRequestSettings) that the data access chain calls: HasTestFile, LogPageSuccess, LogExecuted, GetQueryText,
	// FilterColumns, HasSelectSubquery, IsStoredProcedureQuery, IsPassThroughQuery and FormatIndexName. The copy goes
	// when ProviderUtilities.cs builds.
	internal partial class ProviderUtilities
	{
		public static bool HasTestFile(IDataConnection conn) {
			return !StringUtil2.Tk(conn.GetConnectionProperty("HTTPTestFile")) ||
			       !StringUtil2.Tk(conn.GetConnectionProperty("GenerateHTTPTestFile"));
		}

		public static void LogPageSuccess (IConnection conn, string nt, long rc, long sm)
		{
			TextBuilder2 sb = new TextBuilder2 ();
			sb.nwd(MessageFormatter.r("Page successful: {0} results ({1} ms)",new object[]{rc,BufferCopy.V()-sm}));
			if (nt != null)
			{
				Redactor db = new Redactor ();
				String o = db.RedactWith (nt,"key_value",Redactor.SensitiveParams);
				sb.nwd (" ").nwd(MessageFormatter.r("NextPage: [{0}]",new object[]{o}));
			}
			conn.ExecuteWithArgs(2,LogCategory.ExecPage,sb.ToString (),new object[0]);
		}

		public static void LogExecuted(IDataSession conn, SqlParser si, int rc, long ms, long sm)
		{
			if (conn.GetLogger ()==null) return;
			TextBuilder2 sb = new TextBuilder2 ();
			sb.nwd(MessageFormatter.r("Executed query: [{0}]",new object[]{GetQueryText(si)}));
			if (ExecutionModes.H(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Schema Only]",new object[0]));
			else if (ExecutionModes.g(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Key Info]",new object[0]));
			else if (ExecutionModes.F(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Single Row]",new object[0]));
			if (si.GetSelect() != null && ms >= 0)
				sb.nwd (" ").nwd(MessageFormatter.r("Success: {0} results ({1} ms)",new object[]{ms,BufferCopy.V()-sm}));
			else
				sb.nwd (" ").nwd(MessageFormatter.r("Success: ({0} ms)",new object[]{BufferCopy.V()-sm}));
			conn.ExecuteWithArgs(2,LogCategory.ExecMessage,sb.ToString (),new object[0]);
		}

		public static string GetQueryText (SqlParser si)
		{
			String s = si.GetOriginal ();
			if (StringUtil2.Tk (s) && si.GetStatement()!=null)
				s=si.GetStatement().ToString();
			return s;
		}

		public static SQLQuery FilterColumns(SQLQuery query, ColumnInfoCollection columnMask) {
			if (columnMask==null) return query;
			SqlParser parser = query.GetQuery();
			if (parser.GetSelect() == null) return query;
			// SELECT * is left untouched because there are no explicit columns to mask.
			if (parser.GetSelect().IsAsteriskQuery()) return query;
			if (parser.GetSelect().GetColumns()==null) return query;
		
			SqlCollection<SqlColumn> sc = parser.GetSelect().GetColumns();
			SqlCollection<SqlColumn> scc = new SqlCollection<SqlColumn> ();

			// Columns named in the mask are dropped, compared without regard to case. A mask with
			// no columns keeps everything.
			foreach (SqlColumn s in sc) {
				// the mask holds the column so don't add it
				bool denied=false;
				for (int i = 0; i < columnMask.D (); i++) {
					if (StringUtil2.kC (columnMask.GetColumnAt (i).GetColumnName (), s.GetColumnName ())) {
						denied=true;
						break;
					}
				}
				if (!denied)
					scc.Add (s);
			}
		
			// if the columns from the original query changed, we need to create a new SQLQuery
			if (sc.Size() != scc.Size()) {
				// The parser is cloned before the columns are replaced, so the caller's query
				// keeps its original select list.
				SqlParser sp = (SqlParser)parser.Clone();
				sp.GetSelect().SetColumns(scc);
				SQLQuery masked = new SQLQuery(sp, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
				masked.SetSettings(query.GetSettings());
				return masked;
			}

			return query;
		}

		public static bool HasSelectSubquery(SqlStatement stmt) {
			if (stmt is SqlInsertStatement && ((SqlInsertStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlUpdateStatement && ((SqlUpdateStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlDeleteStatement && ((SqlDeleteStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlUpsertStatement && ((SqlUpsertStatement) stmt).GetSelect() != null) {
				return true;
			}
			return false;
		}

		public static bool IsStoredProcedureQuery(SQLQuery query, IConnection conn) {
			bool queryPass = IsPassThroughQuery (conn, query);
			bool isStmt = query.GetQuery ().IsStoredProcedure ();
			// When the parser does not flag a stored procedure, an unparsed, non-pass-through
			// query still counts as one.
			if (! isStmt)
				isStmt = ! queryPass && query.GetQuery ().GetStatement () == null;
			return isStmt;
		}

		public static bool IsPassThroughQuery (IConnection conn, SQLQuery query)
		{
			// Pass-through needs command type 1 and either a pass-through connection or a
			// pass-through statement.
			return (int)query.GetCommandType () == 1 && (conn.ge () || (query.GetQuery ().GetStatement () is SqlPassThroughStatement));
		}

		public static String FormatIndexName(String cn, String sn, String tn, String cr) {
			TextBuilder2 sb = new TextBuilder2();
			if (!StringUtil2.Tk(cn)) {
				sb.nwd(cn).nwd("_");
			}
			if (!StringUtil2.Tk(sn)) {
				sb.nwd(sn).nwd("_");
			}
			sb.nwd(tn).nwd("_").nwd(cr).nwd("_INDEX");
			// The name is upper-cased and dots become underscores. For example, catalog c, schema
			// s.x, table t and a key column give "C_S_X_T_PRIMARYKEY_INDEX".
			string idxName = sb.ToString().ToUpper();
			if (StringUtil2.En(idxName, ".", false))
				idxName = StringUtil2.JE(idxName, ".", "_");
			return idxName;
		}
	}

	/// <summary>The execution modes of a statement, the bits of its CommandBehavior: schema only (H), key info (g), a single row (F); its pages may be dropped once read when it reads sequentially (IsCacheable).</summary>
	internal static class ExecutionModes
	{
		public static bool H(int mode) { return (mode & (int)System.Data.CommandBehavior.SchemaOnly) != 0; }

		public static bool g(int mode) { return (mode & (int)System.Data.CommandBehavior.KeyInfo) != 0; }

		public static bool F(int mode) { return (mode & (int)System.Data.CommandBehavior.SingleRow) != 0; }

		public static bool IsCacheable(int mode) { return (mode & (int)System.Data.CommandBehavior.SequentialAccess) != 0; }
	}
}
