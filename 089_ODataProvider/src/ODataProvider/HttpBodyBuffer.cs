/*
 * Holds an HTTP body as bytes, together with header entries copied into a ContentStore. hasContent
 * is true only when the body is not empty and at least one entry is stored, and it is recomputed
 * after each setter. Either setter first resets all state when a context object is present.
 * GetContent returns an empty buffer when there is neither content nor context.
 */
namespace ODataProvider
{
	internal sealed class HttpBodyBuffer
	{
		//------------------------------------------------------------------------------

		private ContentStore store = new ContentStore();
		private object context;
		private byte[] content;
		/// <summary>
		/// Needs both a non-empty body and at least one stored entry to be true.
		/// </summary>
		private bool hasContent;
		private string contentType = "";

		//------------------------------------------------------------------------------

		private void Reset()
		{
				context = null;
				content = null;
				store.N();
				hasContent = false;
				contentType = "";
		}

		//------------------------------------------------------------------------------

		private void ThrowNoContext()
		{
				throw new ProtocolException(4002, "Cannot obtain HTTP request context");
		}

		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Accessor method for the byte array. </summary>
		////  * <returns> The byte array representing this context. </returns>
		public byte[] GetContent()
		{
				// With no content and no context, an empty buffer is returned. With a context but
				// no content, the call throws 4002.
				if(content == null)
				{
						if(context == null)
						{
								return Buffers.Empty2;
						}
						ThrowNoContext();
				}
				return content;
		}

		//------------------------------------------------------------------------------

		public ContentStore GetStore()
		{
				return store;
		}

		//------------------------------------------------------------------------------

		public void SetContent(byte[] data)
		{
				if(context != null)
				{
						Reset();
				}

				// A null or zero-length array is stored as null, so an empty body and no body look
				// the same.
				if(data == null || data.Length == 0)
				{
						content = null;
				}
				else
				{
						content = data;
				}

				hasContent = content != null && content.Length != 0 && store.C().Count > 0;
		}

		//------------------------------------------------------------------------------

		public void AddEntries(ObjectList2 entries)
		{
				if(context != null)
				{
						Reset();
				}

				// The store is cleared before the new entries go in, so entries replace the old
				// ones rather than adding to them. A null list leaves the store empty.
				store.N();
				if(entries != null)
				{
						for(int i = 0; i < entries.Count; i++)
						{
								// Every list item must be an HttpHeader, or the cast throws. Each
								// one is stored by N() and C().
								HttpHeader header = (HttpHeader)entries[i];
								store.W(header.N(), header.C());
						}
				}
				hasContent = content != null && content.Length != 0 && store.C().Count > 0;
		}
	}
}
