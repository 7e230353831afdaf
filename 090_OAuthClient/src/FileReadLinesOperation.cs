/*
 * Streams a text file as one pushed item for each piece of text between separators, with a line
 * number that starts at 1. Line-ending separators are handled with TextReader.ReadLine. Any other
 * separator is found by scanning chunks of up to 204800 characters gathered in a TextBuilder2.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class FileReadLinesOperation : MelmeTro.MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></mirorel:info>";
		}

		public void Exec(MelmeTro.MIRORELContext context)
		{
			IFileService service = (IFileService)context.GetService("file.service");
			string path;
			string fileName;
			BinaryValue stream;
			try
			{
				path = FileOpsHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.MIRORELException("file:readLine", FileOpsHelper.GetErrorMessage(ex));
			}
			stream = null;
			try
			{
				string separator = StringUtil2.kq(context.GetInput("separator"), "\n");
				fileName = service.GetFileName(path);
				stream = (BinaryValue)service.Open(path, "r", false);
				int lineNumber = 1;
				// A missing encoding input falls back to the documented default, UTF-8.
				System.IO.TextReader reader = ResourceHelper.OpenReader(stream, (context.GetInput("encoding") ?? "UTF-8").ToUpper());
				// ReadLine splits on \n, \r and \r\n alike, so choosing any one of these three
				// separators splits on all of them.
				if (StringUtil2.kN("\n", separator) || StringUtil2.kN("\r", separator) || StringUtil2.kN("\r\n", separator))
				{
					string line = null;
					while ((line = reader.ReadLine()) != null)
					{
						FileReadLinesOperation.PushLine(context, line, lineNumber, fileName);
						lineNumber++;
					}
				}
				else
				{
					TextBuilder2 pending = new TextBuilder2();
					char[] buffer = new char[204800];
					int count = 0;
					while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						pending.Kb(buffer, 0, count);
						int position = 0;
						int start = 0;
						// The scan restarts at 0 for each chunk because pending has been rebuilt
						// from the unconsumed tail; this also lets a separator that spans two
						// reads be found.
						while ((position = pending.P(separator, position)) >= 0)
						{
							FileReadLinesOperation.PushLine(context, StringHelper.g(pending, start, position), lineNumber, fileName);
							position += separator.Length;
							start = position;
							lineNumber++;
						}
						// When no separator was found, pending is kept whole and grows across
						// reads until one appears.
						if (start > 0)
						{
							pending = new TextBuilder2(StringHelper.g(pending, start));
						}
					}
					// The text left after the last separator is always pushed, so a file that ends
					// with the separator gives a final empty item.
					FileReadLinesOperation.PushLine(context, pending.ToString(), lineNumber, fileName);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new MelmeTro.MIRORELException("file:read", FileOpsHelper.GetErrorMessage(ex));
			}
			finally
			{
				// Errors from nyK are ignored so that they never replace an exception already
				// leaving the try.
				try
				{
					if (stream != null)
					{
						stream.nyK();
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		private static void PushLine(MelmeTro.MIRORELContext context, string data, int lineNumber, string fileName)
		{
			context.SetOutput("data", data);
			context.SetOutput("line", string.Concat((object)lineNumber));
			context.PushItem("File read.", "File data for " + fileName);
		}
	}
}
