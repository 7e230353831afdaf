/*
 * Collects a response as text. OnData decodes type-1 chunks with decoder, WriteChars passes
 * character ranges to textWriter, and every other callback does nothing. The first decoding
 * failure is kept in error and ends further decoding.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	partial class ResponseCollector : IResponseCallback, IOutputStream, ICharWriter
	{
		private ITextWriter textWriter;
		private StreamDecoder decoder;
		/// <summary>
		/// Holds only MIRORELException values; any other failure arrives here wrapped as
		/// TimeParseException.
		/// </summary>
		private MelmeTro.MIRORELException error;

		public void OnStatusLine(int a, string b)
		{
		}

		public void OnStartElement(string a, int b, string c)
		{
		}

		public void OnInfo(int a, string b)
		{
		}

		public void OnStateChanged(int a)
		{
		}

		public void OnWarning(int a, string b)
		{
		}

		public void OnHeader(string a, string b)
		{
		}

		public void OnNotify(int a, string b, string c)
		{
		}

		public void OnValues(string a, bool[] b)
		{
		}

		public void OnFieldData(string a, string b, string c, string d, string e, bool i)
		{
		}

		public void OnBinaryPart(byte[] a, string b, string c, string d, bool[] e)
		{
		}

		public void OnText(string a)
		{
		}

		public void OnFinish(int a)
		{
		}

		public void OnProgress(string a, int b, string c)
		{
		}

		/// <summary>
		/// Only type-1 chunks are decoded, and nothing after the first stored error. Failures other
		/// than MIRORELException are wrapped in TimeParseException.
		/// </summary>
		public void OnData(int a, long b, int c, byte[] d)
		{
			if (a == 1 && this.error == null)
				try
				{
					decoder.Decode(d, 0, d.Length);
				}
				catch (Exception e)
				{
					this.error = ((!(e is MelmeTro.MIRORELException)) ? new TimeParseException(e) : ((MelmeTro.MIRORELException)e));
				}
		}

		public void WriteChars(char[] a, int b, int c)
		{
			textWriter.WriteCharRange(a, b, c);
		}
	}
}
