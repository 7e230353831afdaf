/*
 * Writes decoded response characters straight to a file instead of building items. The constructor
 * opens the file, appending when c is true and otherwise creating or truncating it, and wraps an
 * IOException in TimeParseException. WriteChars passes text to the writer, and Finish closes the
 * stream.
 */
using System.IO;
using MelmeTro;

namespace OAuthClient
{
	class FileOutputHandler : CsvOperationBase2
	{

		private EncodingStreamWriter writer;
		private FileStream fileStream;

		private string encoding = "utf-8";

		public FileOutputHandler(MelmeTro.MIRORELContext a, string b, bool c) : base(a)
		{
			try
			{
				if (c)
				{
					fileStream = new FileStream(b, System.IO.FileMode.Append);
				}
				else
				{
					fileStream = new FileStream(b, System.IO.FileMode.Create);
				}
				writer = new EncodingStreamWriter(fileStream, encoding);
			}
			catch (IOException e)
			{
				throw new TimeParseException(e);
			}
		}

		/// <summary>
		/// Builds a new writer on the same FileStream so later characters use this encoding;
		/// RequestBase calls it whenever its charset is set.
		/// </summary>
		public void SetEncoding(string a)
		{
			encoding = a;
			writer = new EncodingStreamWriter(fileStream, encoding);
		}

		public override void WriteString(string a)
		{

		}

		public override void Initialize(MelmeTro.MIRORELContext a)
		{

		}

		public override void WriteValue(object a)
		{

		}

		public override void WriteRow()
		{

		}

		public override void WriteChars(char[] a, int b, int c)
		{
			writer.S(a, b, c);
		}

		public override void Finish()
		{
			try
			{
				writer.S();
				fileStream.Close();
			}
			catch (IOException e)
			{
				throw new MelmeTro.MIRORELException("500", StringUtil2.wZ(e), e);
			}
		}
	}
}
