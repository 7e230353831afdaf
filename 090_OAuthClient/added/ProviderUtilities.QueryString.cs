using EvdeFen.Sql;
using MelmeTro;
using System;
namespace OAuthClient
{
	// Copy of the query-string builders of src/ProviderUtilities.cs (BuildEncodedQueryString .. BuildQueryStringCore, whose
	// loop ends after its first line there), which is out of the build: OperationParameters calls them; and of BindParameters/FindParameterByName and ParseKeyValues/ParseKeyValuesExpanding (ConnectionPool.cs parses connection strings with them) (below), and of FindParameterFor (src/_Dddg.cs binds its statements with it). The copy goes when ProviderUtilities.cs builds.
	internal partial class ProviderUtilities
	{
		public static string BuildEncodedQueryString(ItemList<NameValuePair> list, bool escapeValues)
		{
			return BuildQueryStringWith(list, escapeValues, true);
		}

		public static string BuildQueryStringWith(ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark)
		{
			return BuildQueryStringCore(list, escapeValues, addQuestionMark, false);
		}

		public static string BuildQueryStringCore(ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark, bool escapeInLink)
		{
			TextBuilder2 sb = new TextBuilder2("");
			int siz = list.yC();
			if (siz > 0 && addQuestionMark)
			{
				sb.nwd("?");
			}
			for (int i = 0; i < siz; i++)
			{
				sb.nwd(list.bf(i).name + "=");
				if (escapeValues)
				{
					sb.nwd(escapeInLink ? StringUtil2.TZ(list.bf(i).h) : StringUtil2.Tq(list.bf(i).h));
				}
				else
				{
					sb.nwd(list.bf(i).h);
				}
				if (i != siz - 1)
					sb.nwd("&");
			}
			return sb.ToString();
		}
	
		// Copy of BindParameters and FindParameterByName of src/ProviderUtilities.cs (the same code): BulkRowsManager
		// binds the parameters of its INSERT with them.
		public static void BindParameters(SqlParser sp, QueryParameterCollection qpc, SourceDataTimeFormats dts) {
			if (sp == null || sp.GetStatement() == null) {
				return;
			}
			SqlCollection<SqlValueExpression> lp = sp.GetStatement().GetParameterList();
			if (lp != null) {
				// Every parameter in the statement must resolve to a supplied value. The first
				// unbound one aborts binding with an exception, and parameters bound earlier in
				// the loop keep their new values.
				foreach (SqlValueExpression pex in lp) {
					if (pex.IsParameter()) {
						QueryParameter param = FindParameterByName(qpc, pex.GetParameterName());
						if (param == null) {
							throw new MIRORELException("EvdeFenStatement",
							        ErrorFactory.c("Unable to bind the parameter: {0}.", new object[]{pex.GetParameterName()}));
						}

						//bind the value
						pex.UpdateValue(new SqlValue(param.GetDataType(), param.GetOriginalValue(), dts));
					}
				}
			}
		}

		// Copy of FindParameterFor of src/ProviderUtilities.cs (the same code): BatchOperationManager (src/_Dddg.cs) binds
		// the parameter columns of its statements with it.
		public static QueryParameter FindParameterFor (QueryParameterCollection qpc, SqlValueExpression left)
		{
			int cnt = (qpc == null ? 0 : qpc.Size ());

			for (int i = 0; i < cnt; i++) {
				QueryParameter ee = qpc.Get (i);

				String parameterName = left.GetParameterName ();
				//strip off the @ for compatibility
				if (parameterName.Length > 1 && '@' == parameterName [0]) {
					if (StringUtil2.S (parameterName, 1, ee.GetName (), 0))
						return ee;
				} else if (StringUtil2.S (parameterName, 0, ee.GetName (), 0))
					return ee;
			}

			return null;
		}


		public static QueryParameter FindParameterByName(QueryParameterCollection coll, string name) {
			// Null entries in the collection are skipped, not compared.
			for (int i = 0; i < coll.Size(); i++) {
				QueryParameter qp = coll.Get(i);
				if (qp != null) {
					// Strips a leading "@" from either side before comparing, so "@id" and "id"
					// match each other.
					int a = ((name.StartsWith("@")) ? 1 : 0);
					String pname = qp.GetName();
					int b = ((pname.StartsWith("@")) ? 1 : 0);
					if (StringUtil2.S(name, a, pname, b)) return qp;
				}
			}
			return null;
		}

		public static HeaderCollection ParseKeyValues (string param)
		{
			return ParseKeyValuesExpanding(param, false);
		}

		/// <param name="flattenOtherNamespace">If true, the value of an "other" entry is parsed again and its
		///            pairs are exposed by their own names.</param>
		public static HeaderCollection ParseKeyValuesExpanding (string param, bool flattenOtherNamespace)
		{
			// The first occurrence of a key wins, and later duplicates are ignored. A key with no
			// value is stored as an empty string.
			HeaderCollection h = new HeaderCollection ();
			ConnectionStringParser r = new ConnectionStringParser (param);
			ConnectionDescriptor x;
			while ((x=r.ReadNextPair())!=null)
			{
				// Pairs taken from an "other" value are written with t without the duplicate check
				// below.
				if (flattenOtherNamespace && StringUtil2.kC("other", x.Value) && !StringUtil2.Tk(x.Kind))
				{
					HeaderCollection namespaced = ParseKeyValues(x.Kind);
					AttributeEnumerator ne = namespaced.E();
					while (ne.nwb()){
						string paramname = (string)ne.nwm();
						h.t(paramname, namespaced.k(paramname));
					}
				}
				else if (x.Value!=null && !h.ContainsKey((object)x.Value))
				{
					h.t(x.Value, x.Kind==null ? "" : x.Kind);
				}
			}
			return h;
		}
	}
}
