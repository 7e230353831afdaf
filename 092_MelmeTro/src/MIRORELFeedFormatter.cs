/*
 * Turns a feed into text: a start, per-item strings, and an end.
 */
using System;

namespace MelmeTro {
	public interface MIRORELFeedFormatter {
		String FeedStart(MIRORELItem metaItem, String[] param);
		String FormatItem(MIRORELItem item);
		String FeedEnd();
		String Info();
	}
}
