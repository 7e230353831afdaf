/*
 * Formats a single item with string parameters into one string.
 */
using System;

namespace MelmeTro {
	public interface MIRORELItemFormatter {
		String FormatItem(MIRORELItem item, String[] param);
		String Info();
	}
}
