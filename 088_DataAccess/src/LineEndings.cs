/*
 * Exposes the platform's newline string as a writable static field.
 */
using System;

namespace DataAccess {
internal class LineEndings {
	public static string NewLine = System.Environment.NewLine;
}
}
