/*
 * Extracts archive entries to disk through an abstract base whose subclasses do the per-item work
 * in ProcessItem. Callers set a target pattern list, a base folder, excluded-attribute flags and
 * matching options, and most setters throw code 125 while the component is busy. Initialize runs
 * CalculateTotalSize, which marks each item in ItemSelected and sums TotalBytes. ExtractAll and
 * ExtractMatching go through RunExtraction, which hands Items to ProcessItems; that calls
 * OnBeforeItem, OnItemStart, ProcessItem and OnItemComplete for each item. ExtractEntry keeps
 * every written path under BasePath, and MatchesAnyPattern decides which names a pipe-separated
 * pattern list covers.
 */
using System;
using System.Globalization;
namespace SqlFunctions {
	internal abstract class ArchiveExtractor:ArchiveBase {
		/// <summary>
		/// Prefix joined to each output file name in ExtractEntry; SetBasePath adds a trailing
		/// separator unless the path is empty.
		/// </summary>
		protected internal string BasePath = "";
		protected internal PathSegmentList Items = new PathSegmentList();
		/// <summary>
		/// Parallel to Items by index; it is only ever grown, so it can be longer than Items, and
		/// entries past the item count are stale.
		/// </summary>
		protected internal bool[ ] ItemSelected = new bool[0];
		/// <summary>
		/// Attribute bit mask; ParseFlags maps H=2, S=4, A=32, R=1. An item whose attributes share
		/// any bit with it is skipped in ProcessItems.
		/// </summary>
		protected internal int OverwriteFlags;
		private bool filesOnly;
		protected internal bool MatchRelativePaths;
		/// <summary>
		/// Pipe-separated pattern list; a match makes ShouldExtract return true, which leaves the
		/// item unselected, and in ExtractMatching a match removes an item the caller's patterns
		/// picked.
		/// </summary>
		protected internal string TargetPath = "";
		public ArchiveExtractor(object owner)
			: base(owner) {
			OverwriteFiles = true;
			MatchRelativePaths = true;
		}

		/// <summary>
		/// Clears the cached sizes and state before delegating to the base; an IOException goes to
		/// HandleException instead of propagating.
		/// </summary>
		public override void Extract(string path) {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			try {
				ResetItemSizes();
				ClearState();
				base.Extract(path);
			}
			catch (System.IO.IOException ex) {
				HandleException((System.Exception)ex);
			}
		}

		/// <summary>
		/// Sets every item's size and compressed size back to -1 so that values from a previous run
		/// are not reused.
		/// </summary>
		protected internal void ResetItemSizes() {
			for (int index = 0; index < Items.GetCount(); index++) {
				((ArchiveItem)Items.ItemAt(index)).SetSize(-1L);
				((ArchiveItem)Items.ItemAt(index)).SetCompressedSize(-1L);
			}
		}

		public void SetTargetPath(string value) {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			TargetPath = value;
		}

		private void SetExcludedFlags(int flags) {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			OverwriteFlags = flags;
		}

		/// <summary>
		/// Accepts either an integer mask or letters; when integer parsing throws, any of H, S, A
		/// or R in any case sets its bit, e.g. "hr" becomes "HR" and gives 2|1 = 3. Other
		/// characters are ignored.
		/// </summary>
		private void ParseFlags(string value) {
			try {
				int parsed = IntParser.Parse(value);
				SetExcludedFlags(parsed);
			}
			catch (System.Exception) {
				int flags = 0;
				value = value.ToUpper(CultureInfo.InvariantCulture);
				if (value.IndexOf('H') != -1) {
					flags = flags | 2;
				}
				if (value.IndexOf('S') != -1) {
					flags = flags | 4;
				}
				if (value.IndexOf('A') != -1) {
					flags = flags | 32;
				}
				if (value.IndexOf('R') != -1) {
					flags = flags | 1;
				}
				SetExcludedFlags(flags);
			}
		}

		/// <summary>
		/// Inverse of the letter form of ParseFlags, always in the order H, S, A, R; a mask of 3
		/// gives "HR" and bits other than 1, 2, 4 and 32 are dropped.
		/// </summary>
		public System.String FlagsToString() {
			System.String result = "";
			if ((OverwriteFlags & 2) == 2) {
				result += "H";
			}
			if ((OverwriteFlags & 4) == 4) {
				result += "S";
			}
			if ((OverwriteFlags & 32) == 32) {
				result += "A";
			}
			if ((OverwriteFlags & 1) == 1) {
				result += "R";
			}
			return result;
		}

		public bool IsFilesOnly() {
			return filesOnly;
		}

		public void SetFilesOnly(bool value) {
			filesOnly = value;
		}

		public void SetOverwriteOption(bool value) {
			OverwriteFiles = value;
		}

		public void SetMatchRelativePaths(bool value) {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			MatchRelativePaths = value;
		}

		/// <summary>
		/// The trailing-separator test runs on the caller's path, and an empty path leaves BasePath
		/// as whatever NormalizePath returns.
		/// </summary>
		public virtual void SetBasePath(string path) {
			BasePath = base.NormalizePath(path);
			if (!path.Equals("") && !EndsWithSeparator(path)) {
				BasePath += ArchiveBase.PathSeparator;
			}
		}

		/// <summary>
		/// Handles three setting names, answering a query with the current value as text and
		/// otherwise applying the value and returning ""; any other name is passed to the base.
		/// </summary>
		protected internal override string GetSetting(ConfigItem item) {
			if (item.NameEquals("excludedattributes")) {
				if (item.IsQuery()) {
					return FlagsToString() ?? "";
				}
				else {
					ParseFlags(item.GetValue());
					return "";
				}
			}
			else if (item.NameEquals("GuiAvailable")) {
				if (item.IsQuery()) {
					return IsGuiAvailable().ToString() ?? "";
				}
				else {
					SetGuiAvailable(item.GetBoolValue());
					return "";
				}
			}
			else if (item.NameEquals("ExtractFilesOnly")) {
				if (item.IsQuery()) {
					return IsFilesOnly().ToString() ?? "";
				}
				else {
					SetFilesOnly(item.GetBoolValue());
					return "";
				}
			}
			else {
				return base.GetSetting(item);
			}
		}

		/// <summary>
		/// When writing to disk, the name is first prefixed with BasePath and rejected with code
		/// 112 if it resolves outside it. If a directory already exists at that path, only an entry
		/// name ending in "/" is accepted; it just gets its timestamp and returns true. Every other
		/// case goes to WriteEntry, and an IOException there yields false.
		/// </summary>
		protected internal bool ExtractEntry(string fileName, string entryName, IDataStream stream, long timestamp, int attributes) {
			if (!fileName.Equals("") && WriteToDisk) {
				fileName = BasePath + fileName;
				if (!IsInsideBasePath(fileName)) {
					throw new CngException(112, "Can't write file " + fileName + ": the path is outside the extraction folder.");
				}
				PrepareOutputPath(fileName);
				if (IsDirectoryPath(fileName)) {
					if (!entryName.EndsWith("/", StringComparison.Ordinal)) {
						throw new CngException(112, "Can't write file " + fileName + ": a directory of that name already exists.");
					}
					if (PreserveTimestamps) {
						new JsonDocument(fileName).SetLastModified(timestamp);
					}
					return true;
				}
			}
			try {
				return WriteEntry(fileName, entryName, stream, timestamp, attributes, false);
			}
			catch (System.IO.IOException ex) {
				HandleException((System.Exception)ex);
			}
			return false;
		}

		/// <summary>
		/// Both paths are made absolute and given a trailing separator before the prefix test, so
		/// root "C:\out\" does not accept "C:\outside\a\". An empty BasePath resolves against the
		/// current directory.
		/// </summary>
		private bool IsInsideBasePath(string fileName) {
			string root = System.IO.Path.GetFullPath(BasePath.Length == 0 ? "." : BasePath);
			if (!EndsWithSeparator(root)) {
				root += System.IO.Path.DirectorySeparatorChar;
			}
			string full = System.IO.Path.GetFullPath(fileName);
			if (!EndsWithSeparator(full)) {
				full += System.IO.Path.DirectorySeparatorChar;
			}
			return full.StartsWith(root, ArchiveBase.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns true when the item is to be left out: an empty decompressed name, an attribute
		/// bit in OverwriteFlags, a name that resolves to the archive file itself, or a match
		/// against TargetPath with full-path resolution.
		/// </summary>
		protected internal bool ShouldExtract(int index) {
			if (((ArchiveItem)Items.ItemAt(index)).GetDecompressedName().Equals("")) {
				return false;
			}
			if ((OverwriteFlags & ((ArchiveItem)Items.ItemAt(index)).GetAttributes()) != 0) {
				return true;
			}
			if (!ArchiveFile.Equals("")) {
				System.String itemPath = new JsonDocument(((ArchiveItem)Items.ItemAt(index)).GetDecompressedName()).GetFullPath(), archivePath = new JsonDocument(ArchiveFile).GetFullPath();
				if (itemPath.Equals(archivePath)) {
					return true;
				}
			}
			return MatchesAnyPattern(((ArchiveItem)Items.ItemAt(index)).GetDecompressedName(), TargetPath, true);
		}

		/// <summary>
		/// Items fed from in-memory input data need a compressed name (code 124) and return false.
		/// An empty file name returns true. A directory returns false. Otherwise the file is opened
		/// and closed to prove it is readable; a failure is reported with code 111 and returns
		/// true.
		/// </summary>
		protected internal bool ValidateInputFile(string fileName, int index) {
			if (((ArchiveItem)Items.ItemAt(index)).GetInputData() != null) {
				if (((ArchiveItem)Items.ItemAt(index)).GetCompressedName().Length == 0) {
					throw new CngException(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				return false;
			}
			if (fileName.Equals("")) {
				return true;
			}
			if (new JsonDocument(fileName).IsDirectory()) {
				return false;
			}
			else {
				try {
					if (UseSystemFileStream) {
						new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read).Close();
					}
					else {
						new FileReadStream(fileName).Close();
					}
				}
				catch (System.IO.IOException) {
					ReportError("Could not open file for read.", 111, index, fileName);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Fills a missing compressed name from the file part of the decompressed name, then marks
		/// each item selected unless ShouldExtract rejects it. TotalBytes adds the input data
		/// length for stream-fed items and GetSize otherwise.
		/// </summary>
		protected internal bool CalculateTotalSize() {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			ClearState();
			ProcessedBytes = 0L;
			TotalBytes = 0L;
			if (ItemSelected.Length < Items.GetCount()) {
				ItemSelected = new bool[Items.GetCount()];
			}
			for (int index = 0; index < Items.GetCount(); index++) {
				if (((ArchiveItem)Items.ItemAt(index)).GetCompressedName().Equals("")) {
					((ArchiveItem)Items.ItemAt(index)).SetCompressedName(GetFileName(((ArchiveItem)Items.ItemAt(index)).GetDecompressedName()));
				}
				bool excluded = ShouldExtract(index);
				ItemSelected[index] = !excluded;
				if (!excluded) {
					if (((ArchiveItem)Items.ItemAt(index)).GetInputData() != null) {
						TotalBytes += ((ArchiveItem)Items.ItemAt(index)).GetInputData().Data.Length;
					}
					else {
						TotalBytes += ((ArchiveItem)Items.ItemAt(index)).GetSize();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The base must initialise successfully before sizes are totalled; a false result stops
		/// there.
		/// </summary>
		protected internal override bool Initialize() {
			if (base.IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			ClearState();
			if (!base.Initialize()) {
				return false;
			}
			return CalculateTotalSize();
		}

		protected internal static int BufferSize = 256;
		protected internal abstract void ProcessItem(int p0);
		/// <summary>
		/// State is 3 while items run and 1 afterwards; Cancelled stops the loop before the next
		/// item.
		/// </summary>
		private void ProcessItems(bool selectedOnly) {
			base.State = 3;
			for (int index = 0; index < Items.GetCount(); index++) {
				if (Cancelled) {
					break;
				}
				// A one-element array lets OnBeforeItem override the skip decision by writing to
				// it.
				bool[ ] skip = new bool[ ] {selectedOnly ? !ItemSelected[index] : false};
				OnBeforeItem(index, skip);
				if (!skip[0] && (((ArchiveItem)Items.ItemAt(index)).GetAttributes() & OverwriteFlags) == 0) {
					OnItemStart(index);
					try {
						// With the files-only option the stored decompressed name is replaced by
						// its file part, so the change stays on the item after this run.
						if (IsFilesOnly()) {
							((ArchiveItem)Items.ItemAt(index)).SetDecompressedName(GetFileName(((ArchiveItem)Items.ItemAt(index)).GetDecompressedName()));
						}
						ProcessItem(index);
					}
					catch (CngException ex) {
						// State drops to 1 while the error is reported, then returns to 3 so the
						// remaining items are still processed.
						base.State = 1;
						ReportError(ex.GetMessage(), ex.GetCode(), index, ((ArchiveItem)Items.ItemAt(index)).GetDecompressedName());
						base.State = 3;
					}
					OnItemComplete(index);
				}
			}
			base.State = 1;
		}

		protected internal virtual void OnItemStart(int index) {
		}

		/// <summary>
		/// For a selective run an item is chosen when its compressed name matches the caller's
		/// patterns and not TargetPath, both compared without full-path resolution, and only chosen
		/// sizes are totalled. Any exception clears Items and state before HandleException.
		/// </summary>
		private void RunExtraction(bool selectedOnly, string patterns) {
			try {
				Cancelled = false;
				if (base.IsBusy()) {
					ThrowError(125, "Component is busy.");
				}
				if (base.State != 1) {
					EnsureInitialised();
				}
				ResetProgress();
				ProcessedBytes = 0L;
				TotalBytes = 0L;
				if (selectedOnly) {
					if (ItemSelected.Length < Items.GetCount()) {
						ItemSelected = new bool[Items.GetCount()];
					}
					for (int index = 0; index < Items.GetCount(); index++) {
						ItemSelected[index] = MatchesAnyPattern(((ArchiveItem)Items.ItemAt(index)).GetCompressedName(), patterns, false) && !MatchesAnyPattern(((ArchiveItem)Items.ItemAt(index)).GetCompressedName(), TargetPath, false);
						if (ItemSelected[index]) {
							TotalBytes += ((ArchiveItem)Items.ItemAt(index)).GetSize();
						}
					}
				}
				else {
					for (int index = 0; index < Items.GetCount(); index++) {
						TotalBytes += ((ArchiveItem)Items.ItemAt(index)).GetSize();
					}
				}
				ProcessItems(selectedOnly);
				FinishOperation();
			}
			catch (System.Exception ex) {
				Items.Clear();
				ClearState();
				HandleException(ex);
			}
		}

		public abstract void Begin();
		public abstract void EnsureInitialised();
		protected internal abstract void ResetProgress();
		protected internal abstract void FinishOperation();
		public virtual void ExtractAll() {
			RunExtraction(false, "");
		}

		public virtual void ExtractMatching(string patterns) {
			RunExtraction(true, patterns);
		}

		protected internal virtual void AddItem() {
			Items.Add((object)new ArchiveItem());
		}

		/// <summary>
		/// Runs Extract("") first, then restores every option to its default and clears the item
		/// list.
		/// </summary>
		public virtual void Reset() {
			Extract("");
			Items.Clear();
			SetExcludedFlags(0);
			base.SetRecursive(false);
			SetPreservePaths(false);
			SetTargetPath("");
			SetBasePath("");
			SetOverwriteOption(true);
			SetMatchRelativePaths(true);
			SetArchiveFile("");
			Cancelled = false;
		}

		public override void ResetState(bool value) {
			Reset();
			base.ResetState(value);
		}

		/// <summary>
		/// Tries each trimmed, non-empty token between pipes in turn and returns at the first hit.
		/// With resolveFullPaths, the directory parts of the pattern and the path are made
		/// absolute; an IOException skips only that pattern.
		/// </summary>
		protected internal bool MatchesAnyPattern(string path, string patterns, bool resolveFullPaths) {
			PathTokenizer tokenizer = new PathTokenizer(patterns, "|");
			while (tokenizer.HasMoreTokens()) {
				string pattern = tokenizer.NextToken().Trim();
				if (pattern.Length != 0) {
					if (resolveFullPaths) {
						if (!GetDirectoryName(pattern).Equals("")) {
							try {
								string patternDirectory = new JsonDocument(GetDirectoryName(pattern)).GetFullPath();
								if (!EndsWithSeparator(patternDirectory)) {
									patternDirectory += ArchiveBase.PathSeparator;
								}
								pattern = patternDirectory + GetFileName(pattern);
							}
							catch (System.IO.IOException) {
								continue;
							}
						}
						if (!GetDirectoryName(path).Equals("")) {
							try {
								string pathDirectory = new JsonDocument(GetDirectoryName(path)).GetFullPath();
								if (!EndsWithSeparator(pathDirectory)) {
									pathDirectory += ArchiveBase.PathSeparator;
								}
								path = pathDirectory + GetFileName(path);
							}
							catch (System.IO.IOException) {
								continue;
							}
						}
					}
					// An exact match counts. A pattern ending in a separator also matches as a
					// directory prefix, so "docs/" matches "docs/a.txt" and the bare directory
					// "docs".
					if (PathEquals(path, pattern)) {
						return true;
					}
					if (EndsWithSeparator(pattern)) {
						if (pattern.Length <= path.Length) {
							if (PathEquals(ByteUtility.Substring(path, 0, pattern.Length), pattern)) {
								return true;
							}
						}
						else if (!EndsWithSeparator(path)) {
							if (PathEquals(path + "\\", pattern) || PathEquals(path + "/", pattern)) {
								return true;
							}
						}
					}
					// A pattern with a directory part matches by wildcard on the file name when
					// the directories are equal, or, with MatchRelativePaths and wildcards
					// present, when the path's directory starts with the pattern's. A bare pattern
					// matches by file name only if it has wildcards, e.g. "*.txt" matches
					// "a/b/c.txt".
					string patternName = GetFileName(pattern);
					if (!patternName.Equals(pattern)) {
						if (PathEquals(GetDirectoryName(pattern), GetDirectoryName(path)) || MatchRelativePaths && PathStartsWith(GetDirectoryName(path), GetDirectoryName(pattern)) && HasWildcards(pattern)) {
							string fileName = GetFileName(path);
							if (fileName.Length > 0 && PathMatchesWildcard(fileName, patternName)) {
								return true;
							}
						}
					}
					else if (HasWildcards(pattern) && PathMatchesWildcard(GetFileName(path), pattern)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The archive's separator is mapped to '/' on both sides, and case is folded unless the
		/// archive is case-sensitive.
		/// </summary>
		protected internal bool PathEquals(string first, string second) {
			first = first.Replace(ArchiveBase.PathSeparator, '/');
			second = second.Replace(ArchiveBase.PathSeparator, '/');
			if (!ArchiveBase.CaseSensitive) {
				first = first.ToUpper(CultureInfo.InvariantCulture);
				second = second.ToUpper(CultureInfo.InvariantCulture);
			}
			return first.Equals(second);
		}

		protected internal bool PathStartsWith(string path, string prefix) {
			System.Globalization.CultureInfo _culture = CultureInfo.InvariantCulture;
			if (!ArchiveBase.CaseSensitive) {
				path = path.ToUpper(_culture);
				prefix = prefix.ToUpper(_culture);
			}
			return path.StartsWith(prefix, StringComparison.Ordinal);
		}

		protected internal bool PathMatchesWildcard(string path, string pattern) {
			if (!ArchiveBase.CaseSensitive) {
				path = path.ToUpper(CultureInfo.InvariantCulture);
				pattern = pattern.ToUpper(CultureInfo.InvariantCulture);
			}
			return WildcardMatcher.Matches(path, pattern);
		}

		/// <summary>
		/// '?' and '*' always count; '[' counts unless a backslash comes right before it, so "a\[b"
		/// has none and "[ab]" has one.
		/// </summary>
		protected internal bool HasWildcards(string pattern) {
			for (int index = 0; index < pattern.Length; index++) {
				char current = pattern[index];
				if (current == '?' || current == '*') {
					return true;
				}
				if (current == '[') {
					if (index == 0 || pattern[index - 1] != '\\') {
						return true;
					}
				}
			}
			return false;
		}

		protected internal bool IsDirectoryPath(string path) {
			return new JsonDocument(path).IsDirectory();
		}

		/// <summary>
		/// Accepts both '/' and '\' whatever the platform; an empty string is false.
		/// </summary>
		protected internal bool EndsWithSeparator(string path) {
			if (path.Length == 0) {
				return false;
			}
			char last = path[path.Length - 1];
			return last == '/' || last == '\\';
		}

		protected internal override bool IsSupported() {
			return true;
		}
	}
}
