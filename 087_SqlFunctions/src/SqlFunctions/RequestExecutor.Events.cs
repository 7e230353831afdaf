namespace SqlFunctions
{
	/// <summary>
	/// The events of a request that TimedLogSink hands to its RequestExecutor: OfflineTestReplayer
	/// (SqlFunctions.OfflineTestReplay.cs) replays a test file's exchange through the sink (the headers, cookies, status, start and end of a
	/// transfer, the body, a disconnect), and the executor passes each to its listeners as Send passes the answer: the body
	/// to the result listener (WriteChunk, the member of that shape) and all of them to the stream listener, IBulkWriter,
	/// each to its member of the same parameters, in the order that both TimedLogSink and IBulkWriter declare them where
	/// the parameters repeat (RequestBase, its implementer, keeps the first error, WriteIndexed, which a replayed
	/// disconnect gives, and the body, WriteRange). Dispose cancels the request in flight (TimedLogSink's time-out).
	/// </summary>
	internal partial class RequestExecutor
	{
		private System.Threading.CancellationTokenSource cancel;

		// the request's end on a time-out: the pending Send cancelled
		public void Dispose() { cancel?.Cancel(); }

		// IBulkWriter.WriteNamedInt
		public void OnStatus(int code, string text) { streamListener?.WriteNamedInt(code, text); }

		// IBulkWriter.WriteTriple
		public void OnProgress(string name, int code, string text) { streamListener?.WriteTriple(name, code, text); }

		// IBulkWriter.WriteIndexed (a disconnect, as the replay gives it: code 1)
		public void OnWarning(int code, string text) { streamListener?.WriteIndexed(code, text); }

		// IBulkWriter.WriteKeyed
		public void OnErrorStatus(int code, string text) { streamListener?.WriteKeyed(code, text); }

		// IBulkWriter.WriteStrings (a header, name and value)
		public void OnHeaderReceived(string name, string value) { streamListener?.WriteStrings(name, value); }

		// IBulkWriter.WriteFlags
		public void OnRedirectCheck(string location, bool[] flags) { streamListener?.WriteFlags(location, flags); }

		// IBulkWriter.WriteFullRecord (a cookie)
		public void OnCookieReceived(string name, string value, string expires, string domain, string path, bool flag) { streamListener?.WriteFullRecord(name, value, expires, domain, path, flag); }

		// IBulkWriter.WriteHeader (the status line: version, code, text)
		public void OnAuthResponse(string version, int code, string text) { streamListener?.WriteHeader(version, code, text); }

		// IBulkWriter.WriteSmallInt (a transfer starts: 0 the request, 1 the answer)
		public void OnRequestSent(int direction) { streamListener?.WriteSmallInt(direction); }

		// IBulkWriter.WriteSlot (a transfer ends)
		public void OnRequestFinished(int direction) { streamListener?.WriteSlot(direction); }

		// ResultListener.WriteChunk and IBulkWriter.WriteRange: body bytes, as Send gives the answer's
		public void OnPayloadReceived(int direction, long count, int code, byte[] data)
		{
			resultListener?.WriteChunk(direction, count, code, data);
			streamListener?.WriteRange(direction, data, 0, data.Length);
		}

		// IBulkWriter.WriteText
		public void OnMessage(string text) { streamListener?.WriteText(text); }

		// IBulkWriter.WriteBlob
		public void OnBodyStored(byte[] data, string first, string second, string third, bool[] flags) { streamListener?.WriteBlob(data, first, second, third, flags); }

		// IBulkWriter.WriteTagged
		public void OnKerberosEvent(int code, string first, string second) { streamListener?.WriteTagged(code, first, second); }
	}

	// JsonNavigator's child text, which OfflineTestReplayer reads.
	internal partial class JsonNavigator
	{
		// the text of the current node's child at an index (OfflineTestReplayer reads a test file's verifier block so)
		public string r(int index) { return this.tree.Current.Children[index].Text; }
	}

	/// <summary>OfflineTestReplayer's two StringUtil2 helpers, static extensions of EvdeFen.Sql's StringUtil2.</summary>
	internal static class StringUtil2Replay
	{
		extension(StringUtil2)
		{
			// a split text's parts as a list (ValidateUrl removes the skipped parameters from it)
			public static TypedList<string> oB(string[] parts)
			{
				TypedList<string> list = new TypedList<string>();
				foreach (string part in parts)
				{
					list.Add(part);
				}
				return list;
			}

			// the folder of a file (the test file's, that a streamresponse path is resolved in with k)
			public static string f(string path) { return System.IO.Path.GetDirectoryName(path); }
		}
	}
}
