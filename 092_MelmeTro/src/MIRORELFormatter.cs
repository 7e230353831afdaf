/*
 * Formats an array of values with string parameters into one string.
 */
using System;

namespace MelmeTro {
	public interface MIRORELFormatter {
		String Format(String[] value, String[] param);
		String Info();
	}
}
