/*
 * Counts characters of a raw response and calls Abort on its RequestProcessor once 4096 or more
 * have been written since the last FlushText; writes of 3000 and 1200 bring the budget to -104 and
 * abort.
 */
using EvdeFen;

namespace OAuthClient
{
internal sealed class ResponseFlushCounter : ITextWriter
{

	private RequestProcessor supp;
	private bool closed;
	private int remaining = 4096;
	internal ResponseFlushCounter(RequestProcessor dataListener) {
		supp = dataListener;
	}

	public void WriteCharBuffer(char[] buffer) {
		if (closed) {
			return;
		}
		remaining -= buffer.Length;
		if (remaining <= 0) {
			supp.Abort();
		}
	}

	public void WriteCharRange(char[] cbuf, int off, int len) {
		if (closed) {
			return;
		}
		remaining -= len;
		if (remaining <= 0) {
			supp.Abort();
		}
	}

	public void FlushText() {
		closed = false;
		remaining = 4096;
	}

	public void CloseText() {
	}
}
}
