/*
 * Chains several SQL queries into a single page stream. It holds a paging reader for the current
 * query, built with CreateResultSetWithPaging and the shared parameters. When that reader has no
 * more pages, it closes it and opens one for the next query. ReadNextPage skips empty pages and
 * moves past an InternalException, unless "ThrowsKeyNotFound" is set, instead of failing.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class MultiQueryPageReader : PageProvider2, IPageRequest, ITextSink
	{
		private int queryIndex;
		private IDataStatement statement;
		private SQLQuery[] queries;
		private PageProvider2 current;
		private DataAccessBase2 dataAccess;
		private QueryParameterCollection parameters;
		private int maxResults;
		private int startIndex;
		private string resultName;
		private HeaderCollection headers;

		public MultiQueryPageReader(DataAccessBase2 owner, IDataStatement dataStatement, SQLQuery[] sqlQueries, QueryParameterCollection queryParameters, int maxResultCount, int startAt, string name, HeaderCollection inputs)
		{
			queryIndex = 0;
			resultName = name;
			statement = dataStatement;
			queries = sqlQueries;
			dataAccess = owner;
			maxResults = maxResultCount;
			startIndex = startAt;
			headers = inputs;
			parameters = queryParameters;
			// The first query is opened at once, so the array needs at least one element; an empty
			// array throws IndexOutOfRangeException.
			current = dataAccess.CreateResultSetWithPaging(dataStatement, queries[queryIndex], parameters, maxResults, startIndex, resultName, headers);
		}

		public ItemList<MIRORELItem> ReadNextPage()
		{
			ItemList<MIRORELItem> result;
			try
			{
				result = current.ReadNextPage();
			}
			catch (MIRORELException ex)
			{
				if (StringUtil2.Em(ex, typeof(InternalException)) &&
					!dataAccess.connection.GetBoolOption("ThrowsKeyNotFound", false))
				{
					// After switching query, ReadNextPage calls itself; when no query remains it
					// returns an empty list.
					if (AdvanceQuery())
						result = ReadNextPage();
					else
						result = new ItemList<MIRORELItem>();
				}
				else
					throw;
			}
			// Empty or null pages are skipped, e.g. an empty page from query 1 moves on until a
			// page from a later query has rows or the queries run out.
			while ((result == null || result.yC() == 0) &&
				   AdvanceQuery())
				result = current.ReadNextPage();

			return result;
		}

		public string GetNextToken()
		{
			return current.GetNextToken();
		}

		public ItemList<MIRORELItem> GetCurrentItems()
		{
			return current.GetCurrentItems();
		}

		public ColumnInfoCollection GetPageInfo()
		{
			return current.GetPageInfo();
		}

		/// <summary>
		/// The current reader's next page is tried first; the next query is opened only when that
		/// reader is exhausted and another query remains.
		/// </summary>
		public bool AdvanceQuery()
		{
			if (current.AdvancePage())
				return true;

			if (queryIndex + 1 >= queries.Length)
				return false;

			queryIndex++;
			SQLQuery nextQuery = queries[queryIndex];
			// The old reader is closed before it is replaced.
			current.Close();
			current = dataAccess.CreateResultSetWithPaging(statement, nextQuery, parameters, maxResults, startIndex, resultName, headers);
			return true;
		}

		public void Close()
		{
			current.Close();
		}

		public void SinkText(string text)
		{
			// Text goes to the current reader only when it is a PageProvider or PagedResultReader;
			// otherwise it is dropped.
			if (current is PageProvider)
				((PageProvider)current).SinkText(text);
			else if (current is PagedResultReader)
				((PagedResultReader)current).SinkText(text);
		}

		public System.Exception GetError()
		{
			return current.GetError();
		}
	}
}
