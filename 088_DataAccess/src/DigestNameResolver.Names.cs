// DigestState is the driver's ByteBuffer (src/ByteBuffer.cs) under the short names of the protocol components:
// 089's twin of S2kSpecifier.GenerateKey builds the key in its ByteBuffer where 088's builds it in a DigestState (R its
// length, i its bytes, p(bytes, count) the first count bytes), and DigestProcessor appends to it (PQ), reads it (i) and
// clears it (o) as a byte buffer. One type, a global using alias, as CommandWrapper and EvaluationContext are.
global using DigestState = DataAccess.ByteBuffer;

using System;

namespace DataAccess
{
	/// <summary>ByteBuffer under the names DigestNameResolver.SkipTo calls it by.</summary>
	internal static class DigestStateNames
	{
		extension(ByteBuffer buffer)
		{
			/// <summary>The length (S2kSpecifier counts the key bits in it).</summary>
			public int R() { return buffer.GetLength(); }

			/// <summary>Empties the buffer (DigestProcessor and SignatureProcessor clear their input with it).</summary>
			public void o() { buffer.Reset(); }

			/// <summary>
			/// Drops the first count bytes: SkipTo empties the buffer when the target is its length and otherwise calls
			/// this with the target, so the bytes before the target go.
			/// </summary>
			public void Pv(int count) { buffer.RemoveRange(0, count); }
		}
	}

	/// <summary>
	/// ByteBuffer2's text names that DigestNameResolver calls (and JoseHeaderBase, HttpGetHandler, the RosettaNet headers
	/// at the same places): q() trims the text (a token, a PEM body after its armour lines went), q(old, new) replaces
	/// every occurrence (the "{0}" and "{1}" of a format; the armour lines), Y(text) equals the text ignoring case (the
	/// lower-case "test" and "production" that the RosettaNet GlobalUsageCode, spelled Test and Production, is matched
	/// against; the XML-DSIG transform URIs), k(text, start) the position of the text from start, or -1 ("GET " then
	/// the space that ends the path, from 5).
	/// </summary>
	internal sealed partial class ByteBuffer2
	{
		public void q()
		{
			M(f().Trim());
		}

		public void q(string oldText, string newText)
		{
			M(f().Replace(oldText, newText ?? "", StringComparison.Ordinal));
		}

		public bool Y(string text)
		{
			return string.Equals(f(), text, StringComparison.OrdinalIgnoreCase);
		}

		public int k(string text, int start)
		{
			return f().IndexOf(text, start, StringComparison.Ordinal);
		}
	}

	/// <summary>The listener of DigestNameResolver's reports: vB(message, level), level 2 a note, 3 an error.</summary>
	internal partial interface IProcessListener
	{
		void vB(string message, int level);
	}

	/// <summary>
	/// The tokenizer of DigestNameResolver.AddTokens, made empty and given its text with f(text, separators): q() tells
	/// whether a token is left, V() gives the next one. The driver's StringTokenizer does the splitting.
	/// </summary>
	internal sealed class XmlTokenizer
	{
		private StringTokenizer tokens = new StringTokenizer("", "");

		public void f(string text, string separators)
		{
			tokens = new StringTokenizer(text, separators);
		}

		public bool q()
		{
			return tokens.f();
		}

		public string V()
		{
			return tokens.w();
		}
	}
}
