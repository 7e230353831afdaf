/*
 * Fetches query pages on the caller's thread, one request per page, and keeps continuation tokens
 * in the messages queue. FetchPage caches its page, so repeated calls return the same list until
 * HasMorePages clears the cache. Each fresh fetch dequeues one token and sends it as "rows@next".
 * ResetPage runs once: it logs totals and passes any remaining tokens to a
 * "sys_resultset_close.rsd" operation when the metadata defines one.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class SyncPageProvider : PageProvider, PageProvider2
	{
		private string nextToken;
		private string lastToken;
		/// <summary>
		/// Stops ResetPage from running its close logic a second time.
		/// </summary>
		private bool closed          = false;
		/// <summary>
		/// Cleared by DisableStats, which skips both the per-page and the total logging.
		/// </summary>
		private bool statsEnabled    = true;

		public SyncPageProvider(DataAccessBase2 dataAccess, IConnection dataConnection, MIRORELContext mirorelContext, HeaderCollection inputs, IDataStatement dataStatement, SQLQuery sqlQuery, object stateObject, int mode)
			: base(dataAccess, dataConnection, mirorelContext, inputs, dataStatement, sqlQuery, stateObject, mode)
		{
			closed      = false;
		}
		
		public void DisableStats()
		{
			statsEnabled = false;
		}

		protected internal override ItemList<MIRORELItem> FetchPage()
		{
			// The cached page is returned until HasMorePages clears it.
			if (cachedPage != null)
				return cachedPage;

			HeaderCollection inputs;
			string token = null;
			if (messages.Count > 0)
				token = messages.Dequeue();

			if (!StringUtil2.Tk(token))
			{
				// The shared parameters are cloned so the token applies only to this request.
				inputs = PageProvider.CloneParameters(parameters);
				inputs.t("rows@next", token);
				lastToken = token;
			}
			else
				inputs = parameters;

			// A zero createdTicks marks the first page, where the running row count starts over.
			if (createdTicks == 0L)
			{
				createdTicks = BufferCopy.V();
				pageSize2 = 0;
			}
			
			IRowSource source = requestSettings.P(context, state, inputs);
			PageProvider.RunAndCheck(base.provider, source);
			cachedPage = source.GetRowSourceItems();
			pageSize2 += cachedPage.yC();
			// A token from the last row is queued unless it equals the token this request used.
			if (cachedPage.yC() > 0L)
			{
				token = cachedPage.bf(cachedPage.yC() - 1).GetAttr("rows@next");
				if (!StringUtil2.Tk(token))
				{
					if (StringUtil2.Tk(lastToken) ||
						!lastToken.Equals(token))
						messages.Enqueue(token);
				}
			}
			// Tokens from the state store list are queued; TakeTokens empties that list.
			if (context.GetObject("statestore") != null)
			{
				TokenListState tokenList = (TokenListState)(((StateStore)context.GetObject("statestore")).nmz("tokenlist"));
				if (tokenList != null)
				{
					string[] strArray = tokenList.TakeTokens();
					for (int i = 0; i < strArray.Length; i++)
						messages.Enqueue(strArray[i]);
				}
			}
			// GetPageToken returns this, the token the next request will use.
			if (messages.Count > 0)
				nextToken = messages.Peek();
			else
				nextToken = null;

			if (statsEnabled)
				ReportPage(nextToken, cachedPage.yC());

			createdTicks = BufferCopy.V();
			return cachedPage;
		}

		public override string GetPageToken()
		{
			return nextToken;
		}

		public override bool HasMorePages()
		{
			// When ExecutionModes.H or F is true for pageMode, paging stops after the first page.
			if (ExecutionModes.H(pageMode) ||
				ExecutionModes.F(pageMode))
				return false;

			if (messages.Count > 0)
			{
				// Clearing the cache makes the next FetchPage send a new request.
				cachedPage = null;
				return true;
			}

			return false;
		}

		public override void ResetPage()
		{
			if (closed)
				return;

			if (statsEnabled)
				ProviderUtilities.LogExecuted(base.provider, query.GetQuery(), 0, (long)pageSize2, startTime2);

			try
			{
				HeaderCollection headers = new HeaderCollection();
				ItemList<string> item = null;
				if (messages.Count > 0)
				{
					// Remaining tokens are copied, not dequeued, and sent under "pagetoken".
					string[] tokens = messages.ToArray();
					for (int i = 0; i < tokens.Length; i++)
					{
						if (item == null)
							item = new ItemList<string>();
						item.Add(tokens[i]);
					}
				}
				if (item != null)
					headers.t("pagetoken", item);

				MirorelCallBinder binder = new MirorelCallBinder(null, query, null, 0, "sys_resultset_close.rsd", -1, default(AccessKind), headers);
				MetadataSource source   = requestSettings.P();
				OperationDefinition operation  = source.W(binder.x());
				// The close operation runs only when the metadata defines it, and it shares the
				// state store with this query's context.
				if (operation != null)
				{
					MIRORELContext closeContext = source.D(binder, (ResultCollector)null);
					closeContext.SetObject("statestore", context.GetObject("statestore"));
					source.W(closeContext, operation);
				}
			}
			finally
			{
				base.ResetPage();
			}
            closed = true;
		}

		public override void SinkText(string text)
		{
			if (StringUtil2.Tk(text))
				return;
			// Text equal to the last used or sunk token is ignored, so the same token is not
			// queued twice.
			if (!StringUtil2.Tk(lastToken) &&
				lastToken.Equals(text))
				return;

			messages.Enqueue(text);
			lastToken = text;
		}
		
		internal void ReportPage(string token, int count)
		{
			    ProviderUtilities.LogPageSuccess(base.provider, token, (long)count, createdTicks);
		}
	}
}
