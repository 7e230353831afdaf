namespace OAuthClient
{
	/// <summary>
	/// Paging state for a listing; index -1 means no page has been read yet.
	/// </summary>
	internal sealed class MarkerState
	{
		private int index = -1;
		private int pageCount = 0;
		private ByteBuffer marker = new ByteBuffer();

		// Initializes all fields to their defaults.
		public MarkerState()
		{
			Reset();
		}

		/// <summary>Reset all fields to their initial state.</summary>
		public void Reset()
		{
			index = -1;
			pageCount = 0;
			marker.o();
		}

		/// <summary>Write object fields to specified destination buffer.</summary>
		/// <param name="aa">destination buffer where serialized object data will be written</param>
		public void CopyTo(ByteBuffer aa)
		{
			// The destination is cleared first, so the marker replaces what was there instead of
			// being appended to it.
			aa.o();
			aa.rr(marker.P(), marker.N());
		}

		/// <summary>Returns stored value.</summary>
		public string Marker()
		{
			return marker.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetMarker(string aa)
		{
			marker.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public int PageCount()
		{
			return pageCount;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetPageCount(int aa)
		{
			pageCount = aa;
		}

		/// <summary>Creates a shallow copy of this object.</summary>
		/// <returns>a copy of this object.</returns>
		public object Snapshot()
		{
			// Shallow copy: the marker buffer is shared with the original.
			return MemberwiseClone();
		}
	}
}
