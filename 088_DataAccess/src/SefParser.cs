/*
 * Reads a definition file line by line into a new SefDocument. A line starting with a dot switches
 * the current section, and every non-blank line after it goes to the RecordFactory call for that
 * section before being added to the document. Lines before any recognised header, or under a
 * header that maps to 7, match no branch and are dropped. Failures other than EdiException are
 * wrapped with the line number, and the reader is closed only when this class opened the file
 * itself.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataAccess
{



    internal sealed class SefParser : BaseCommand
	{
		public SefParser()
		{
			section = -1;
            textSection = -1;
		}
		public SefDocument ParseFile(string path)
		{
			// This reader belongs to the parser, so Parse is told to close it.
			TextReader reader = new StreamReader(new FileReadStream2(path));
			return Parse(reader, true);
		}
		public SefDocument ParseStream(DataStream stream)
		{
			// Parse is told not to close this reader, which leaves the caller's stream open.
			TextReader reader = new StreamReader(stream);
			return Parse(reader, false);
		}
		private SefDocument Parse(TextReader reader, bool closeReader)
		{
			int lineNumber = 0;
			try
			{
				string line = null;
				// Section and document are reset on every call, so a reused parser starts each
				// file with no section and an empty document.
				section = -1;
				document = new SefDocument();
				while ((line = reader.ReadLine()) != null)
				{
					lineNumber++;
					// Headers are detected before trimming, so a header indented with spaces is
					// parsed as a data line.
					if (line.StartsWith(".", StringComparison.Ordinal))
					{
						section = GetSectionType(line);
					}
					else
					{
						if (line.Trim().Length > 0)
						{
							ParseLine(line, lineNumber);
						}
					}
				}
			}
			catch (EdiException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// The count includes header and blank lines, so it matches the physical line in
				// the file.
				throw new EdiException(1000, "Error while parsing SEF file at line " + lineNumber + ": " + EdiException.J(ex));
			}
			finally
			{
				if (reader != null & closeReader)
				{
					reader.Close();
				}
			}
			return document;
		}
		/// <summary>
		/// The header is StringUtil2.o over index 1 up to the first space, or up to the line end
		/// when there is none. It is upper-cased with the invariant culture, so matching ignores
		/// case.
		/// </summary>
		private int GetSectionType(string line)
		{
			int end = line.IndexOf(' ');
			if (end < 0)
			{
				end = line.Length;
			}
			string header = StringUtil2.o(line, 1, end).ToUpper(CultureInfo.InvariantCulture);
			if (header.Equals("INI"))
			{
				return 0;
			}
			if (header.Equals("SETS"))
			{
				return 1;
			}
			if (header.Equals("SEGS"))
			{
				return 2;
			}
			if (header.Equals("COMS"))
			{
				return 3;
			}
			if (header.Equals("ELMS"))
			{
				return 4;
			}
			if (header.Equals("CODES"))
			{
				return 5;
			}
			// TEXT headers also set textSection from their ending. For example, TEXT,SEGS sets
			// textSection 1 and returns 6, while a TEXT header with any other ending returns 7 and
			// leaves textSection as it was.
			if (header.StartsWith("TEXT", StringComparison.Ordinal))
			{
				if (header.EndsWith("SETS", StringComparison.Ordinal))
				{
					textSection = 0;
				}
				else
				{
					if (header.EndsWith("SEGS", StringComparison.Ordinal))
					{
						textSection = 1;
					}
					else
					{
						if (header.EndsWith("COMS", StringComparison.Ordinal))
						{
							textSection = 2;
						}
						else
						{
							if (header.EndsWith("ELMS", StringComparison.Ordinal))
							{
								textSection = 3;
							}
							else
							{
								return 7;
							}
						}
					}
				}
				return 6;
			}
			return 7;
		}
		private void ParseLine(string line, int lineNumber)
		{
			SourceLine sourceLine = new SourceLine(line, lineNumber);
			if (section == 0)
			{
				ParseIni(line);
				return;
			}
			if (section == 1)
			{
				document.AddRecord(RecordFactory.l(sourceLine));
				return;
			}
			if (section == 2)
			{
				document.AddComponent(RecordFactory.b(sourceLine));
				return;
			}
			if (section == 3)
			{
				document.AddSet(RecordFactory.M(sourceLine));
				return;
			}
			if (section == 4)
			{
				document.AddCode(RecordFactory.x(sourceLine));
				return;
			}
			if (section == 5)
			{
				document.AddSegment(RecordFactory.T(sourceLine));
				return;
			}
			// textSection from the latest TEXT header is passed along with the line.
			if (section == 6)
			{
				document.AddControl(RecordFactory.f(sourceLine, textSection));
			}
		}
		/// <summary>
		/// Field 0 is the description, 3 the mode and 2 the version. SetMode runs before
		/// ParseVersion because the version depends on the mode. If the array has fewer than four
		/// entries, indexing throws, and Parse reports that error with the line number.
		/// </summary>
		private void ParseIni(string line)
		{
			string[] fields = StringUtil2.E(line, ",", true, true);
			document.SetDescription(fields[0].Trim());
			document.SetMode(fields[3].Trim());
			document.ParseVersion(fields[2].Trim());
		}
		private SefDocument document;
		/// <summary>
		/// -1 until the first header; a value with no branch in ParseLine causes lines to be
		/// skipped.
		/// </summary>
		private int section;
		private int textSection;
	}
}
