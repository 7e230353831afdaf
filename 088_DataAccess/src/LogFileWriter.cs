/*
 * Writes log output to files named from patterns: CreateLogFile expands the directory and
 * file-name patterns, prepares the directory, probes candidate file names and stores the chosen
 * base name as currentPath. WriteText and the byte writers then append data to currentPath plus a
 * suffix and also hand each chunk to the IEbmsSettings object under a key derived from that
 * suffix. Until CreateLogFile succeeds, or after ClearPath, nothing is appended to a file. With
 * suppressErrors set, failures in these steps end the call quietly instead of raising EdiException
 * 701.
 */
using System;
using System.Globalization;
namespace DataAccess
{
	internal sealed partial class LogFileWriter : ILogger2
	{
		/// <summary>
		/// Static, so the name probing in CreateLogFile is serialized across all instances.
		/// </summary>
		private static object SyncRoot = new object();

		private bool enabled = false;

		private string currentPath = "";

		private string resolvedDirectory = "";

		private string directoryPattern = "";

		/// <summary>
		/// CreateLogFile also falls back to this default when the pattern is null or empty.
		/// </summary>
		private string fileNamePattern = "%Timestamp%";

		private bool createOnWrite;

		private bool suppressErrors;

		private IEbmsSettings fileSystem;

		public static string GetTimestamp()
		{
			string d = DateFormatter.x("");
			return d;
		}

		public LogFileWriter(IEbmsSettings d)
		{
			this.fileSystem = d;
		}

		public void ClearPath()
		{
			this.currentPath = "";
		}

		public bool HasPath()
		{
			return !this.currentPath.Equals("");
		}

		public bool IsDirectoryEmpty()
		{
			return this.directoryPattern.Length == 0;
		}

		public bool GetSuppressErrors()
		{
			return this.suppressErrors;
		}

		public void SetSuppressErrors(bool d)
		{
			this.suppressErrors = d;
		}

		public string GetCurrentPath()
		{
			return this.currentPath;
		}

		/// <summary>
		/// Before a log path exists this returns the unexpanded pattern; afterwards it returns the
		/// expanded directory.
		/// </summary>
		public string GetResolvedDirectory()
		{
			if (this.HasPath())
			{
				return this.resolvedDirectory;
			}
			return this.directoryPattern;
		}

		public void SetResolvedDirectory(string d)
		{
			this.resolvedDirectory = d;
		}

		public string GetDirectoryPattern()
		{
			return this.directoryPattern;
		}

		public void SetDirectoryPattern(string d)
		{
			this.directoryPattern = d;
		}

		public string GetFileNamePattern()
		{
			return this.fileNamePattern;
		}

		public void SetFileNamePattern(string d)
		{
			this.fileNamePattern = d;
		}

		public bool GetCreateOnWrite()
		{
			return this.createOnWrite;
		}

		public void SetCreateOnWrite(bool d)
		{
			this.createOnWrite = d;
		}

		/// <summary>
		/// Null or empty text is ignored; otherwise the converted bytes go to the file and, flagged
		/// as text, to the settings object, where the EdiTokens.hml pair is trimmed from both ends.
		/// </summary>
		public void WriteText(string d, string h)
		{
			if (h == null)
			{
				return;
			}
			if (h.Length == 0)
			{
				return;
			}
			byte[] array = StringUtil2.xu(h);
			this.AppendToFile(d, array, 0, array.Length);
			this.ForwardToFileSystem(d, array, 0, array.Length, true);
		}

		public void WriteBytes(string d, byte[] h)
		{
			this.WriteRange(d, h, 0, h.Length);
		}

		/// <summary>
		/// Clamps the range to the array: a 10-byte array with offset 7 and length 5 writes 3
		/// bytes; an offset past the end or a non-positive length writes nothing.
		/// </summary>
		public void WriteRange(string d, byte[] h, int i, int i1)
		{
			if (h == null)
			{
				return;
			}
			if (i >= h.Length)
			{
				return;
			}
			if (i1 <= 0)
			{
				return;
			}
			i1 = Math.Min(h.Length - i, i1);
			if (i1 <= 0)
			{
				return;
			}
			this.AppendToFile(d, h, i, i1);
			this.ForwardToFileSystem(d, h, i, i1, false);
		}

		/// <summary>
		/// A directory failure or an exhausted name search returns early when errors are
		/// suppressed, leaving currentPath as it was.
		/// </summary>
		public void CreateLogFile()
		{
			this.resolvedDirectory = this.ExpandPattern(this.fileSystem, this.directoryPattern);
			string text = this.resolvedDirectory;
			try
			{
				text = new TempFile(text).Pb();
				// Adds the TempFile.PE() separator when it is missing, so the file name can be
				// appended directly.
				if (!text.EndsWith(TempFile.PE().ToString() ?? "", StringComparison.Ordinal))
				{
					text += TempFile.PE().ToString();
				}
				TempFile logDirectory = new TempFile(text);
				logDirectory.Pj();
			}
			catch (Exception e)
			{
				if (this.suppressErrors)
				{
					return;
				}
				string eReason = "Cannot create log directory \"" + text + "\": " + EdiException.J(e);
				throw new EdiException(701, eReason);
			}
			string text2 = fileNamePattern;
            if (text2 == null || text2.Length <= 0)
			{
				text2 = "%Timestamp%";
			}
			// The base name carries no extension; .log is added only for probing, and currentPath
			// stores the base so each writer can add its own suffix.
			text2 = text + this.ExpandPattern(this.fileSystem, text2);
			lock (SyncRoot)
			{
				TempFile logFile = new TempFile(text2 + ".log");
				try
				{
					// If the plain name is rejected, tries base-2.log through base-2000.log and
					// keeps the first for which w() is false and Ph() is true; accepting
					// base-2.log makes currentPath base-2.
					if (logFile.w() || !logFile.Ph())
					{
						int num3 = 2;
						bool flag2 = false;
						for (num3 = 2; num3 <= 2000; num3++)
						{
							logFile = new TempFile(string.Concat(text2, "-", num3, ".log"));
							if (!logFile.w() && logFile.Ph())
							{
								flag2 = true;
								break;
							}
						}
						if (!flag2)
						{
							if (this.suppressErrors)
							{
								return;
							}
							string eReason2 = "Cannot create log file in directory \"" + text + "\": access denied or too many duplicate logs detected.";
							throw new EdiException(701, eReason2);
						}
						text2 = text2 + "-" + num3;
					}
				}
				catch (Exception e2)
				{
                    if (this.suppressErrors)
                    {
                        return;
					}
					string eReason3 = "Cannot create log file in directory \"" + text + "\": " + EdiException.J(e2);
					throw new EdiException(701, eReason3);
				}
			}
			this.currentPath = text2;
			// Failures while creating the file up front are ignored, and the path stays set.
			if (this.createOnWrite)
			{
				try
				{
					TempFile newLogFile = new TempFile(this.currentPath + ".log");
					newLogFile.M();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Scans for %token% pairs: Timestamp, Date and date:format are expanded here, with date:
		/// matched case-insensitively and its format taken after the five-character prefix, and any
		/// other token goes to the settings object's QP. When QP declines, the percent sign and
		/// token are passed on and the scanner stays in token mode, so the token's closing percent
		/// opens the next token. An unclosed token at the end is passed on with its percent sign.
		/// Null or one-character input is returned unchanged.
		/// </summary>
		private string ExpandPattern(IEbmsSettings d, string h)
		{
			if (h == null)
			{
				return h;
			}
			if (h.Length <= 1)
			{
				return h;
			}
			TextBuffer2 output = new TextBuffer2();
			TextBuffer2 pending = new TextBuffer2();
			bool flag = false;
            foreach (char ch in h.ToCharArray())
			{
				if (flag)
				{
                    if (ch == '%')
                    {
						flag = false;
						string text = pending.S();
						pending.g(0);
						if (StringUtil2.Gd(text, "Timestamp"))
						{
							output.Py(GetTimestamp());
							continue;
						}
						if (StringUtil2.Gd(text, "Date"))
						{
							output.Py(DateFormatter.x("yyyy-MM-dd"));
							continue;
						}
						if (text.ToLower(CultureInfo.InvariantCulture).StartsWith("date:", StringComparison.Ordinal))
						{
							string text2 = StringUtil2.GO(text, 5);
							output.Py(DateFormatter.x(text2));
							continue;
						}
						if (!d.QP(output, text))
						{
							output.Py("%" + text);
							flag = true;
						}
						continue;
					}
					pending.Py(ch);
					continue;
				}
				if (ch == '%')
				{
					flag = true;
					continue;
				}
				output.Py(ch);
			}
			if (flag)
			{
				output.Py('%');
			}
			if (pending.a() > 0)
			{
				output.Py(pending.S());
			}
			return output.S();
		}

		/// <summary>
		/// Drops one leading dot and upper-cases invariantly, so .dat becomes DAT; d must be
		/// non-empty because d[0] is read.
		/// </summary>
		private string ToExtensionKey(string d)
		{
            if (d[0] == '.')
            {
                return StringUtil2.GO(d, 1).ToUpper(CultureInfo.InvariantCulture);
            }
            else
            {
                return d.ToUpper(CultureInfo.InvariantCulture);
            }
		}

		/// <summary>
		/// Does nothing until a path exists; the stream is closed in finally and errors while
		/// closing are ignored.
		/// </summary>
		private void AppendToFile(string d, byte[] h, int i, int i1)
		{
			if (this.currentPath.Length == 0)
			{
				return;
			}
			FileByteStream stream = null;
			try
			{
				stream = new FileByteStream(this.currentPath + d, true);
				stream.Nu(h, i, i1);
			}
			catch (Exception e)
			{
                if (this.suppressErrors)
                {
                    return;
				}
				string eReason = "Unable to write log file " + this.currentPath + ": " + EdiException.J(e);
				throw new EdiException(701, eReason);
			}
			finally
			{
				try
				{
					if (stream != null)
					{
						stream.uZ();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// For text, while at least two bytes remain, strips the EmptyBytes.hml pair from the front
		/// or, failing that, from the back, and forwards nothing if everything was stripped. A
		/// full-array range is forwarded as is; a partial range is copied into a new array first.
		/// </summary>
		private void ForwardToFileSystem(string d, byte[] h, int i, int i1, bool b)
		{
			if (this.fileSystem != null)
			{
				if (b)
				{
					while (i1 >= 2)
					{
						if (h[i] == EmptyBytes.hml[0] && h[i + 1] == EmptyBytes.hml[1])
						{
							i += 2;
							i1 -= 2;
						}
						else
						{
							if (h[i + i1 - 2] != EmptyBytes.hml[0] || h[i + i1 - 1] != EmptyBytes.hml[1])
							{
								break;
							}
							i1 -= 2;
						}
					}
					if (i1 <= 0)
					{
						return;
					}
				}
				if (i == 0 && i1 == h.Length)
				{
					this.fileSystem.Qd(this.ToExtensionKey(d), h);
				}
				else
				{
					byte[] array = new byte[i1];
					ArrayUtil.C(h, i, array, 0, i1);
					this.fileSystem.Qd(this.ToExtensionKey(d), array);
				}
			}
		}

		/// <summary>
		/// Prefixes .dat to the suffix, so the forwarding key starts with DAT.
		/// </summary>
		public void WriteDatFile(string d, byte[] h, int i, int i1)
		{
			this.WriteRange(".dat" + d, h, i, i1);
		}

		public void WriteFile(string d, byte[] h, int i, int i1)
		{
			this.WriteRange(d, h, i, i1);
		}

		public bool GetEnabled()
		{
			return this.enabled;
		}

		public void SetEnabled(bool d)
		{
			this.enabled = d;
		}

		/// <summary>
		/// Always 0, and NotifyEvent below does nothing.
		/// </summary>
		public int GetQueueLength()
		{
			return 0;
		}

		public void NotifyEvent(int d, string d1, string d2)
		{
		}
	}
}
