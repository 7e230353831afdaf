/*
 * Shared root class holding a zero-length byte array and carriage-return and line-feed strings;
 * ByteCodec returns EmptyBytes for null input.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
internal class CommonBase {
	public CommonBase() {
	}

	public static byte[] EmptyBytes = new byte[0];

	public static String CR = "\r";
	public static String LF = "\n";
}
}
