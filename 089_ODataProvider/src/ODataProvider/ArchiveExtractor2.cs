using System;
using System.Globalization;

namespace ODataProvider
{
	internal abstract class ArchiveExtractor2 : ArchiveProcessor
	{
		public ArchiveExtractor2(object owner) : base(owner)
		{
			this.overwriteByDefault = true;
			this.recurseDirectories = true;
		}

		protected internal abstract void ExtractEntry(int index);

		public abstract void Test();

		public abstract void BeginRun();

		protected internal abstract void PrepareOutput();

		protected internal abstract void FinishRun();

		public virtual ObjectList2 GetEntries()
		{
			return this.entries;
		}

		public override void SetArchiveName(string name)
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			try
			{
				this.ResetEntryState();
				this.ResetState();
				base.SetArchiveName(name);
			}
			catch (System.IO.IOException ex)
			{
				this.RethrowError(ex);
			}
		}

		protected internal void ResetEntryState()
		{
			for (int i = 0; i < this.entries.Count; i++)
			{
				((TarEntry)this.entries[i]).SetDataOffset(-1L);
				((TarEntry)this.entries[i]).SetDeclaredSize(-1L);
			}
		}

		public void SetEntryPattern(string pattern)
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			this.entryPattern = pattern;
		}

		private void SetExcludedAttributes(int value)
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			this.options = value;
		}

		private void ParseExcludedAttributes(string text)
		{
			try
			{
				int value = ResponseParser.N(text);
				this.SetExcludedAttributes(value);
			}
			catch (Exception)
			{
				int flags = 0;
				text = text.ToUpper(CultureInfo.InvariantCulture);
				if (text.IndexOf('H') != -1)
				{
					flags |= 2;
				}
				if (text.IndexOf('S') != -1)
				{
					flags |= 4;
				}
				if (text.IndexOf('A') != -1)
				{
					flags |= 32;
				}
				if (text.IndexOf('R') != -1)
				{
					flags |= 1;
				}
				this.SetExcludedAttributes(flags);
			}
		}

		public string GetBytesProcessed()
		{
			string text = "";
			if ((this.options & 2) == 2)
			{
				text += "H";
			}
			if ((this.options & 4) == 4)
			{
				text += "S";
			}
			if ((this.options & 32) == 32)
			{
				text += "A";
			}
			if ((this.options & 1) == 1)
			{
				text += "R";
			}
			return text;
		}

		public bool IsOverwriteAll()
		{
			return this.extractFilesOnly;
		}

		public void SetOverwriteAll2(bool value)
		{
			this.extractFilesOnly = value;
		}

		public void SetCaseSensitive(bool value)
		{
			this.overwriteByDefault = value;
		}

		public void SetRecurseDirectories(bool value)
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			this.recurseDirectories = value;
		}

		public virtual void ToArchiveSeparators(string folder)
		{
			this.baseFolder = this.ToNativeSeparators(folder);
			if (!folder.Equals("") && !this.EndsWithSeparator(folder))
			{
				this.baseFolder += ArchiveProcessor.directorySeparator.ToString();
			}
		}

		public string GetArchiveStream()
		{
			return this.baseFolder;
		}

		protected internal override string ProcessProperty(ArgumentReader reader)
		{
			string result;
			if (reader.pa("excludedattributes"))
			{
				if (reader.pM())
				{
					result = this.GetBytesProcessed();
				}
				else
				{
					this.ParseExcludedAttributes(reader.pc());
					result = "";
				}
			}
			else if (reader.pa("GuiAvailable"))
			{
				if (reader.pM())
				{
					result = this.eD().ToString();
				}
				else
				{
					this.Je(reader.pe());
					result = "";
				}
			}
			else if (reader.pa("ExtractFilesOnly"))
			{
				if (reader.pM())
				{
					result = this.IsOverwriteAll().ToString();
				}
				else
				{
					this.SetOverwriteAll2(reader.pe());
					result = "";
				}
			}
			else
			{
				result = base.ProcessProperty(reader);
			}
			return result;
		}

		protected internal bool WriteEntryFile(string fileName, string entryName, ByteSink input, long modifiedTime, int attributes, ByteSink output)
		{
			if (!fileName.Equals("") && this.writeToFile && output == null)
			{
				fileName = this.baseFolder + fileName;
				this.EnsureDirectory(fileName);
				if (this.IsDirectoryPath(fileName))
				{
					if (!entryName.EndsWith("/", StringComparison.Ordinal))
					{
						throw new ProtocolException(112, "Can't write file " + fileName + ": a directory of that name already exists.");
					}
					if (this.preserveModifiedTime)
					{
						new SchemaPath(fileName).W(modifiedTime);
					}
					return true;
				}
			}
			try
			{
				return this.CopyEntryData(fileName, entryName, input, modifiedTime, attributes, false, output);
			}
			catch (System.IO.IOException ex)
			{
				this.RethrowError(ex);
			}
			return false;
		}

		protected internal bool IsEntrySkipped(int index)
		{
			if (((TarEntry)this.entries[index]).GetFileName().Equals(""))
			{
				return false;
			}
			if ((this.options & ((TarEntry)this.entries[index]).GetUserId()) != 0)
			{
				return true;
			}
			if (!this.archiveName.Equals(""))
			{
				string value = new SchemaPath(((TarEntry)this.entries[index]).GetFileName()).Z();
				string value2 = new SchemaPath(this.archiveName).Z();
				if (value.Equals(value2))
				{
					return true;
				}
			}
			return this.MatchesAny(((TarEntry)this.entries[index]).GetFileName(), this.entryPattern, true);
		}

		protected internal bool CheckInputFile(string fileName, int index)
		{
			if (((TarEntry)this.entries[index]).ResolveDataStream() != null)
			{
				if (((TarEntry)this.entries[index]).GetLinkName().Length == 0)
				{
					throw new ProtocolException(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				return false;
			}
			if (fileName.Equals(""))
			{
				return true;
			}
			if (new SchemaPath(fileName).uy())
			{
				return false;
			}
			try
			{
				if (this.checkFileLocks)
				{
					new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read).Close();
				}
				else
				{
					new FileReadStream(fileName).hV();
				}
			}
			catch (System.IO.IOException)
			{
				this.ReportError("Could not open file for read.", 111, index, fileName);
				return true;
			}
			return false;
		}

		protected internal bool ComputeTotalSize()
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			this.ResetState();
			base.bytesProcessed = 0L;
			this.totalSize = 0L;
			if (this.skipFlags.Length < this.entries.Count)
			{
				this.skipFlags = new bool[this.entries.Count];
			}
			for (int i = 0; i < this.entries.Count; i++)
			{
				if (((TarEntry)this.entries[i]).GetLinkName().Equals(""))
				{
					((TarEntry)this.entries[i]).SetLinkName(this.GetFileNamePart(((TarEntry)this.entries[i]).GetFileName()));
				}
				bool included = this.IsEntrySkipped(i);
				this.skipFlags[i] = !included;
				if (!included)
				{
					if (((TarEntry)this.entries[i]).ResolveDataStream() != null)
					{
						this.totalSize += ((TarEntry)this.entries[i]).ResolveDataStream().w.Length;
					}
					else
					{
						this.totalSize += ((TarEntry)this.entries[i]).GetEffectiveSize();
					}
				}
			}
			return true;
		}

		protected internal override bool PrepareExtraction()
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			this.ResetState();
			return base.PrepareExtraction() && this.ComputeTotalSize();
		}

		private void ProcessEntries(bool filtered)
		{
			this.state = 3;
			for (int i = 0; i < this.entries.Count; i++)
			{
				if (this.cancelled)
				{
					break;
				}
				bool[] skip = new bool[]
				{
					filtered && !this.skipFlags[i]
				};
				if (!StringHelper.ia(this.baseFolder) && !this.streamEnabled && !this.IsInsideBaseFolder(i))
				{
					skip[0] = true;
					this.ConfirmError("File has relative path outside the root folder.", 136, i, ((TarEntry)this.entries[i]).GetFileName(), true);
				}
				this.RequestEntryDecision(i, skip);
				if (!skip[0] && (((TarEntry)this.entries[i]).GetUserId() & this.options) == 0)
				{
					this.OnEntryStart(i);
					try
					{
						if (this.IsOverwriteAll())
						{
							((TarEntry)this.entries[i]).SetFileName(this.GetFileNamePart(((TarEntry)this.entries[i]).GetFileName()));
						}
						this.ExtractEntry(i);
					}
					catch (ProtocolException ex)
					{
						this.state = 1;
						this.ReportError(ex.l(), ex.m(), i, ((TarEntry)this.entries[i]).GetFileName());
						this.state = 3;
					}
					base.NotifyEntryStarted(i);
				}
			}
			this.state = 1;
		}

		private bool IsInsideBaseFolder(int index)
		{
			string text = ((TarEntry)this.entries[index]).GetFileName();
			if (!StringHelper.ia(text))
			{
				text = this.baseFolder + text;
				return ArchiveExtractor2.IsPathPrefix(this.baseFolder, text);
			}
			return true;
		}

		protected internal bool IsEntryNameSafe(int index)
		{
			string text = ((TarEntry)this.entries[index]).GetLinkName();
			if (!StringHelper.ia(text))
			{
				text = ("./" + text);
				return ArchiveExtractor2.IsPathPrefix(".", text);
			}
			return true;
		}

		public static bool IsCaseSensitivePlatform()
		{
			return Buffers.N();
		}

		public static bool IsPathPrefix(string root, string path)
		{
			SchemaPath rootPath = new SchemaPath(root);
			SchemaPath fullPath = new SchemaPath(path);
			bool result;
			try
			{
				if (ArchiveExtractor2.IsCaseSensitivePlatform())
				{
					result = fullPath.Z().ToLower(CultureInfo.InvariantCulture).StartsWith(rootPath.Z().ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal);
				}
				else
				{
					result = fullPath.Z().StartsWith(rootPath.Z(), StringComparison.Ordinal);
				}
			}
			catch (System.IO.IOException)
			{
				result = false;
			}
			return result;
		}

		protected internal virtual void OnEntryStart(int index)
		{
		}

		private void RunExtraction(bool filtered, string pattern)
		{
			try
			{
				this.cancelled = false;
				if (this.IsBusy())
				{
					this.Fail(125, "Component is busy.");
				}
				if (this.state != 1)
				{
					this.BeginRun();
				}
				this.PrepareOutput();
				base.bytesProcessed = 0L;
				this.totalSize = 0L;
				if (filtered)
				{
					if (this.skipFlags.Length < this.entries.Count)
					{
						this.skipFlags = new bool[this.entries.Count];
					}
					for (int i = 0; i < this.entries.Count; i++)
					{
						this.skipFlags[i] = (this.MatchesAny(((TarEntry)this.entries[i]).GetLinkName(), pattern, false) && !this.MatchesAny(((TarEntry)this.entries[i]).GetLinkName(), this.entryPattern, false));
						if (this.skipFlags[i])
						{
							this.totalSize += ((TarEntry)this.entries[i]).GetEffectiveSize();
						}
					}
				}
				else
				{
					for (int i = 0; i < this.entries.Count; i++)
					{
						this.totalSize += ((TarEntry)this.entries[i]).GetEffectiveSize();
					}
				}
				this.ProcessEntries(filtered);
				this.FinishRun();
			}
			catch (Exception ex)
			{
				this.entries.Clear();
				this.ResetState();
				this.RethrowError(ex);
			}
		}

		public virtual void ExtractAll()
		{
			this.RunExtraction(false, "");
		}

		public virtual void ExtractTo(string pattern)
		{
			this.RunExtraction(true, pattern);
		}

		protected internal void AddEntry(string fileName, string entryName, ObjectList2 existing, SchemaPath path, bool isDirectory, bool recurse)
		{
			if (path == null)
			{
				path = new SchemaPath(fileName);
				isDirectory = path.uy();
			}
			string text = path.Z();
			if (!this.archiveName.Equals(""))
			{
				string value = new SchemaPath(this.archiveName).Z();
				if (text.Equals(value))
				{
					return;
				}
			}
			if (!existing.Contains(text))
			{
				if (!isDirectory || entryName.Length > 0)
				{
					this.AddNewEntry();
					if (isDirectory && !this.EndsWithSeparator(entryName))
					{
						entryName += "/";
					}
					((TarEntry)this.entries[this.entries.Count - 1]).SetLinkName(entryName);
					((TarEntry)this.entries[this.entries.Count - 1]).SetFileName(fileName);
					int attributes = this.GetAttributes(path, isDirectory);
					((TarEntry)this.entries[this.entries.Count - 1]).SetUserId(new ResponseParser(attributes).N());
				}
				if (isDirectory && recurse)
				{
					string[] names = path.uJ().uF();
					if (names == null)
					{
						return;
					}
					for (int i = 0; i < names.Length; i++)
					{
						string childFile = ArchiveExtractor2.AppendSeparator(fileName) + names[i];
						string childEntry = ArchiveExtractor2.AppendSeparator(entryName) + names[i];
						this.AddEntry(childFile, childEntry, existing, null, false, recurse);
					}
				}
			}
		}

		protected internal virtual void AddNewEntry()
		{
			this.entries.Add(new TarEntry());
		}

		private static string AppendSeparator(string path)
		{
			if (path.Length == 0)
			{
				return "";
			}
			char c = path[path.Length - 1];
			if (c == ArchiveProcessor.directorySeparator || c == '/')
			{
				return path;
			}
			return path + ArchiveProcessor.directorySeparator.ToString();
		}

		protected internal void ScanDirectory(string pattern, string folder, string entryPrefix, ObjectList2 existing)
		{
			if (folder.Equals(""))
			{
				folder = ".";
			}
			string[] names = new SchemaPath(folder).uJ().uF();
			string text;
			if (names == null)
			{
				return;
			}
			for (int i = 0; i < names.Length; i++)
			{
				if (this.cancelled)
				{
					break;
				}
				this.JL(0);
				text = folder;
				char c = folder[folder.Length - 1];
				if (c != ArchiveProcessor.directorySeparator && c != '/')
				{
					text += ArchiveProcessor.directorySeparator.ToString();
				}
				text += names[i];
				SchemaPath path = new SchemaPath(text);
				bool isDirectory = path.uy();
				if (isDirectory)
				{
					if (this.recurseDirectories)
					{
						if (this.WildcardMatch(names[i], pattern))
						{
							this.AddEntry(text, entryPrefix + names[i] + "/", existing, path, isDirectory, false);
						}
						this.ScanDirectory(pattern, text, entryPrefix + names[i] + "/", existing);
					}
				}
				else if (this.WildcardMatch(names[i], pattern))
				{
					this.AddEntry(text, entryPrefix + names[i], existing, path, isDirectory, false);
				}
			}
		}

		protected internal void AddPattern(string pattern, ObjectList2 existing)
		{
			if (!this.HasWildcards(pattern))
			{
				this.AddEntry(this.UnescapeBrackets(pattern), this.GetFileNamePart(this.UnescapeBrackets(pattern)), existing, null, false, this.recurseDirectories);
			}
			else
			{
				this.ScanDirectory(this.GetFileNamePart(pattern), this.GetDirectoryPart(pattern), "", existing);
			}
		}

		private ObjectList2 CollectExistingPaths()
		{
			ObjectList2 paths = new ObjectList2();
			for (int i = 0; i < this.entries.Count; i++)
			{
				paths.Add(new SchemaPath(((TarEntry)this.entries[i]).GetFileName()).Z());
			}
			return paths;
		}

		public void ExtractList(string patterns)
		{
			if (this.IsBusy())
			{
				this.Fail(125, "Component is busy.");
			}
			try
			{
				this.ResetState();
				ObjectList2 existing = this.CollectExistingPaths();
				PathQuery query = new PathQuery(patterns, "|");
				while (query.C() && !this.cancelled)
				{
					this.AddPattern(query.d().Trim(), existing);
				}
				if (this.cancelled)
				{
					this.ClearState();
				}
			}
			catch (System.IO.IOException ex)
			{
				this.RethrowError(ex);
			}
		}

		public virtual void ClearState()
		{
			this.SetArchiveName("");
			this.entries.Clear();
			this.SetExcludedAttributes(0);
			this.SetOverwriteAll(false);
			base.SetStreamEnabled(false);
			this.SetEntryPattern("");
			this.ToArchiveSeparators("");
			this.SetCaseSensitive(true);
			this.SetRecurseDirectories(true);
			this.SetEncodingName("");
			this.cancelled = false;
		}

		public override void Dispose(bool disposing)
		{
			this.ClearState();
			base.Dispose(disposing);
		}

		protected internal bool MatchesAny(string path, string patterns, bool resolveFolders)
		{
			PathQuery query = new PathQuery(patterns, "|");
			while (query.C())
			{
				string text = query.d().Trim();
				if (text.Length != 0)
				{
					if (resolveFolders)
					{
						if (!this.GetDirectoryPart(text).Equals(""))
						{
							try
							{
								string folder = new SchemaPath(this.GetDirectoryPart(text)).Z();
								if (!this.EndsWithSeparator(folder))
								{
									folder += ArchiveProcessor.directorySeparator.ToString();
								}
								text = folder + this.GetFileNamePart(text);
							}
							catch (System.IO.IOException)
							{
								continue;
							}
						}
						if (!this.GetDirectoryPart(path).Equals(""))
						{
							try
							{
								string folder2 = new SchemaPath(this.GetDirectoryPart(path)).Z();
								if (!this.EndsWithSeparator(folder2))
								{
									folder2 += ArchiveProcessor.directorySeparator.ToString();
								}
								path = folder2 + this.GetFileNamePart(path);
							}
							catch (System.IO.IOException)
							{
								continue;
							}
						}
					}
					if (this.PathEquals(path, text))
					{
						return true;
					}
					if (this.EndsWithSeparator(text))
					{
						if (text.Length <= path.Length)
						{
							if (this.PathEquals(StringHelper.Mc(path, 0, text.Length), text))
							{
								return true;
							}
						}
						else if (!this.EndsWithSeparator(path))
						{
							if (this.PathEquals(path + "\\", text) || this.PathEquals(path + "/", text))
							{
								return true;
							}
						}
					}
					string namePart = this.GetFileNamePart(text);
					if (!namePart.Equals(text))
					{
						if (this.PathEquals(this.GetDirectoryPart(text), this.GetDirectoryPart(path)) || (this.recurseDirectories && this.PathStartsWithIgnoreCase(this.GetDirectoryPart(path), this.GetDirectoryPart(text)) && this.HasWildcards(text)))
						{
							string fileName = this.GetFileNamePart(path);
							if (fileName.Length > 0 && this.WildcardMatch(fileName, namePart))
							{
								return true;
							}
						}
					}
					else if (this.HasWildcards(text) && this.WildcardMatch(this.GetFileNamePart(path), text))
					{
						return true;
					}
				}
			}
			return false;
		}

		protected internal bool PathEquals(string first, string second)
		{
			first = first.Replace(ArchiveProcessor.directorySeparator, '/');
			second = second.Replace(ArchiveProcessor.directorySeparator, '/');
			if (!this.IsCaseSensitive())
			{
				first = first.ToUpper(CultureInfo.InvariantCulture);
				second = second.ToUpper(CultureInfo.InvariantCulture);
			}
			return first.Equals(second);
		}

		protected internal bool PathStartsWithIgnoreCase(string path, string prefix)
		{
			if (!this.IsCaseSensitive())
			{
				path = path.ToUpper(CultureInfo.InvariantCulture);
				prefix = prefix.ToUpper(CultureInfo.InvariantCulture);
			}
			return path.StartsWith(prefix, StringComparison.Ordinal);
		}

		protected internal bool WildcardMatch(string name, string pattern)
		{
			if (!this.IsCaseSensitive())
			{
				name = name.ToUpper(CultureInfo.InvariantCulture);
				pattern = pattern.ToUpper(CultureInfo.InvariantCulture);
			}
			return TextMatcher.N(name, pattern);
		}

		protected internal bool HasWildcards(string path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				char c = path[i];
				if (c == '?' || c == '*')
				{
					return true;
				}
				if (c == '[')
				{
					if (i == 0 || path[i - 1] != '\\')
					{
						return true;
					}
				}
			}
			return false;
		}

		protected internal bool IsDirectoryPath(string path)
		{
			return new SchemaPath(path).uy();
		}

		protected internal bool EndsWithSeparator(string path)
		{
			if (path.Length == 0)
			{
				return false;
			}
			char c = path[path.Length - 1];
			return c == '/' || c == '\\';
		}

		protected internal override bool IsPositionTracked()
		{
			return true;
		}

		protected internal int options;

		private bool extractFilesOnly;

		protected internal string baseFolder = "";

		protected internal ObjectList2 entries = new ObjectList2();

		protected internal bool recurseDirectories;

		protected internal bool[] skipFlags = new bool[0];

		protected internal string entryPattern = "";

		protected internal static int DefaultBufferSize = 256;
	}
}
