/*
 * Wraps an archive database in a component driven by named settings. The first class opens an
 * archive from a stream, a byte array or a file name and loads its items into an entry list. It
 * can then update entries in place through the database, or write each selected entry again
 * through an ArchiveWriter. The reader is created on demand and cached, so each Open or Reset must
 * be followed by Finish, which closes it and lets the next call reopen from the start. The second
 * class keeps extraction settings and finishes any pending output writer whenever the archive
 * source changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient
{
/// <summary>
/// The state field is set to 1 by Open and to 2 during Save, and Save resets it to 0.
/// CompressEntries calls Open first whenever state is not 1.
/// </summary>
internal sealed class ArchiveCompressor2 : ArchiveEngineBase, IReadableBuffer
{
/// <summary>
/// Copies the z bytes starting at offset s into a new array, so the event receives only that slice.
/// A null buffer passes through as null, and a length of zero or less gives the shared empty array.
/// </summary>
public void ReadBuffer(byte[] p, int s, int z) { if (p != null) { if (z > 0) { byte[] aa = new byte[z]; BufferCopier.Copy(p, s, aa, 0, z); p = aa; } else p = ConfigBase.EmptyBytes; } RaiseDataEvent(p, z, archiveName, bytesTransferred); }
/// <summary>
/// Copies the slice the same way as ReadBuffer, but reports the name of entry p when p is a valid
/// index and an empty name otherwise. A length of zero or less leaves the buffer as it was passed.
/// </summary>
public void AddEntryBytes(int p, byte[] s, int z, int aa) { string ab; if (s != null && aa > 0) { byte[] af = new byte[aa]; BufferCopier.Copy(s, z, af, 0, aa); s = af; } ab = ""; if (p >= 0 && p < entries.Count) ab = ((ZipEntryBase)entries[p]).GetName(); RaiseDataEvent(s, aa, ab, bytesTransferred); }
/// <summary>
/// Keeps the first argument as the event sink only when it implements ICompressorEvents; any other
/// value leaves eventSink unchanged.
/// </summary>
public ArchiveCompressor2(object p, object s) : base(s) { if (p is ICompressorEvents) eventSink = (ICompressorEvents)p; }
private bool enableFilter = true;
private string rootFolder = "";
public string GetRootFolder() { return rootFolder; }
/// <summary>
/// Stores null as an empty string, so the database load and each entry's base folder never receive
/// null.
/// </summary>
public void SetRootFolder(string p) { rootFolder = p == null ? "" : p; }
public void SetEnableFilter(bool p) { enableFilter = p; }
public bool GetEnableFilter() { return enableFilter; }
private bool headerCompression = true;
public void SetHeaderCompression(bool p) { headerCompression = p; }
public bool GetHeaderCompression() { return headerCompression; }
private string tempPath = "";
private bool headerEncryption;
public bool GetHeaderEncryption() { return headerEncryption; }
public void SetHeaderEncryption(bool p) { headerEncryption = p; }
public string GetTempPath() { return tempPath; }
public void SetTempPath(string p) { tempPath = p; }
private int priority;
public int GetPriority() { return priority; }
public void SetPriority(int p) { priority = p; }
public override void SetBlockSize(int p) { blockSize = p; }
public override DirEntryList GetEntries() { return entries; }
protected internal override void AddEntry() { entries.Add(new FileEntry3()); }
/// <summary>
/// Clearing archiveBytes makes GetReader use the stream or the new file name instead of bytes
/// supplied earlier.
/// </summary>
public override void SetArchiveName(string p) { base.SetArchiveName(p); archiveBytes = null; }
/// <summary>
/// For each known key, a get returns the current value as text; a set applies the parsed value and
/// ends by returning an empty string. IsEncrypted can only be read, so a set does nothing.
/// Files.CompressionLevel uses the setting's index into entries. Unknown keys go to the base class.
/// </summary>
protected internal override string GetOrSetProperty(SettingReader p) { if (p.Is("EnableFilter")) { if (p.IsGet()) return GetEnableFilter().ToString() ?? ""; SetEnableFilter(p.GetBool()); } else if (p.Is("writetoprogressevent")) { if (p.IsGet()) return GetWriteToProgressEvent().ToString() ?? ""; SetWriteToProgressEvent(p.GetBool()); } else if (p.Is("EnableHeaderCompression")) { if (p.IsGet()) return GetHeaderCompression().ToString() ?? ""; SetHeaderCompression(p.GetBool()); } else if (p.Is("EnableHeaderEncryption")) { if (p.IsGet()) return GetHeaderEncryption().ToString() ?? ""; SetHeaderEncryption(p.GetBool()); } else if (p.Is("TempPath")) { if (p.IsGet()) return GetTempPath() ?? ""; SetTempPath(p.GetString()); } else if (p.Is("Files.CompressionLevel")) { if (p.IsGet() && p.GetIndex() < entries.Count) return ((ZipEntryBase)entries[p.GetIndex()]).GetCompressionLevel() + ""; ((ZipEntryBase)entries[p.GetIndex()]).SetCompressionLevel(p.GetInt()); } else if (p.Is("InheritPermissions")) { if (p.IsGet()) return inheritPermissions + ""; inheritPermissions = p.GetBool(); } else if (p.Is("IsEncrypted")) { if (p.IsGet()) return HasEncryptedEntries() + ""; } else if (p.Is("BeginFileOnUpdate")) { if (p.IsGet()) return beginFileOnUpdate + ""; beginFileOnUpdate = p.GetBool(); } else return base.GetOrSetProperty(p); return ""; }
/// <summary>
/// Picks the reader source in this order: archiveStream, then the file name when no bytes are held,
/// then archiveBytes. An empty file name raises error 119. The reader is rewound to offset 0, and
/// an IOException is rewrapped as a CryptoException.
/// </summary>
public RandomAccessReader GetReader() { if (reader != null) return reader; try { if (archiveStream != null) reader = new RandomAccessReader(archiveStream); else if (archiveBytes == null || archiveBytes.Length == 0) { if (archiveName.Equals("")) ThrowError(119, "A valid archive filename must be specified."); reader = new RandomAccessReader(archiveName, "r"); } else reader = new RandomAccessReader(archiveBytes); reader.Seek(0L); } catch (System.IO.IOException p) { throw new CryptoException(p); } return reader; }
/// <summary>
/// Writes to dataStream when one is set. Otherwise it opens the archive file for read and write, or
/// builds a writer with no target when the name is empty. Each writer gets the temp path.
/// </summary>
public ArchiveWriter CreateWriter(IStreamStore p) { FileInfoPath s = archiveName.Equals("") ? null : new FileInfoPath(archiveName); ArchiveWriter z = null; if (dataStream != null) z = new ArchiveWriter(dataStream, p, GetTempPath()); else if (s != null) { try { z = new ArchiveWriter(new FileWriterStream(s, "rw"), p, GetTempPath()); } catch (System.IO.IOException ab) { throw new CryptoException(ab); } } else z = new ArchiveWriter(p, GetTempPath()); return z; }
public FileReaderStream OpenEntryStream(int p) { FileEntry3 s = (FileEntry3)entries[p]; try { return new FileReaderStream(((ZipEntryBase)s).GetLocalPath()); } catch (System.IO.FileNotFoundException aa) { throw new CryptoException(aa); } }
/// <summary>
/// Adds one entry per database item in order, so an entry's index equals its item index. A zero
/// item size leaves the entry's default size. Every entry gets the current root folder.
/// </summary>
private void LoadEntries(ArchiveDatabase p) { entries.Clear(); for (int s = p.GetItemCount(), z = 0; z < s; z++) { ArchiveItem aa = p.GetItem(z); AddEntry(); FileEntry3 ab = (FileEntry3)entries[z]; if (aa.Size != 0L) ab.SetSize(SizeHelper.Normalize(aa.Size)); ab.SetName(GetFileName(aa.Path).Replace('\u00A0', 'á')); ab.SetFullPath(NormalizePath(aa.Path).Replace('\u00A0', 'á')); ab.SetModifiedTime(aa.ModifiedTime); ab.SetCreatedTime(aa.CreatedTime); ab.SetAttributes(aa.Attributes); ab.SetBaseFolder(rootFolder); ab.SetCrc(aa.Crc); ab.SetPackedSize(aa.PackedSize); } }
/// <summary>
/// With p set, an entry is flagged only when its name matches s and does not match excludedFiles;
/// without p, every entry is flagged. In both cases only entries with a packed size of 0 are queued
/// for ExpandItem. The attribute pass runs afterward, so an entry with any excluded attribute bit
/// is unflagged even if its name matched. An ArchiveException is swallowed so Finish still runs;
/// any other failure clears the entries and state before HandleError.
/// </summary>
private void CompressEntries(bool p, string s) { try { aborted = false; if (IsBusy()) ThrowError(125, "Component is busy."); if (state != 1) Open(); Reset(); bytesTransferred = 0L; progressBytes = 0L; CompressorBlockStore z = new CompressorBlockStore(this); SegmentList aa = new SegmentList(); if (p) { for (int ab = 0; ab < entries.Count; ab++) { FileEntry3 af = (FileEntry3)entries[ab]; bool ag = MatchesPattern(af.GetName(), s, false) && !MatchesPattern(af.GetName(), excludedFiles, false); z.SetBlockFlag(ab, ag); if (ag && af.GetPackedSize() == 0L) aa.Add(ab); } } else { z.SetAll(); for (int ai = 0; ai < entries.Count; ai++) if (((FileEntry3)entries[ai]).GetPackedSize() == 0L) aa.Add(ai); } if (excludedAttributes != 0) for (int aj = 0; aj < entries.Count; aj++) if ((((FileEntry3)entries[aj]).GetAttributes() & excludedAttributes) != 0) z.SetBlockFlag(aj, false); z.Commit(); try { if (!aa.IsEmpty()) for (int ak = 0; ak < aa.GetCount(); ak++) { if (!aborted && !(GetExcludeDirectories() && (((FileEntry3)entries[aa.Get(ak)]).GetAttributes() & 16) == 16)) database.ExpandItem(z, aa.Get(ak)); } database.Update(z, GetTempPath(), GetReader()); } catch (ArchiveException) { } Finish(); } catch (System.Exception al) { entries.Clear(); ClearState(); HandleError(al); } }
/// <summary>
/// The skip flag sits in a one-element array so FireBeginFile handlers can change it. An entry
/// outside the root folder is always skipped and reports error 136. After a write that was not
/// aborted, the entry takes the packed size, times and CRC of the written item. An ArchiveException
/// is swallowed so Save moves on to the next entry.
/// </summary>
private void WriteEntry(int p, ArchiveWriter s, IStreamStore z) { FileEntry3 aa = (FileEntry3)entries[p]; bool ab = PrepareEntry(aa); bool[] af = new bool[] { ShouldSkip(((ZipEntryBase)aa).GetLocalPath(), p) }; if (!IsInsideRoot(p)) { af[0] = true; FireError("File has relative path outside the root folder.", 136, p, ((ZipEntryBase)entries[p]).GetName(), true); } FireBeginFile(p, af); if (af[0]) return; try { ArchiveItem ag = s.WriteEntry(z, ab, p, aa.GetName(), aa.GetAttributes(), aa.GetData(), aa.GetPackedSize(), aa.GetSize()); if (!aborted) { aa.SetPackedSize(ag.PackedSize); aa.SetModifiedTime(ag.ModifiedTime); aa.SetCreatedTime(ag.CreatedTime); aa.SetCrc(ag.Crc); FireEndFile(p); } } catch (ArchiveException) { } }
/// <summary>
/// Entries with in-memory data keep their stored size and attributes. Entries backed by a local
/// path are refreshed from disk. The directory result is passed on to the writer.
/// </summary>
private bool PrepareEntry(FileEntry3 p) { bool s = false; long z = p.GetSize(); int aa = p.GetAttributes(); if (p.GetData() == null) { s = IsDirectory(((ZipEntryBase)p).GetLocalPath()); aa = ReadFileAttributes(new FileInfoPath(((ZipEntryBase)p).GetLocalPath()), s); z = SizeHelper.Normalize(new FileInfoPath(((ZipEntryBase)p).GetLocalPath()).Length()); } p.SetAttributes(aa); p.SetSize(z); return s; }
public override void Compress() { CompressEntries(false, null); }
public override void CompressFile(string p) { CompressEntries(true, p); }
/// <summary>
/// Writes selected entries in order until aborted. The writer is closed only when no external
/// dataStream is set or closeStream is true. On failure, state returns to 0 and an IOException goes
/// to HandleError. A CryptoException is rethrown, and any other exception becomes code 700 with its
/// type name. After an abort, it tries to delete the archive file and then closes the component.
/// </summary>
public override void Save() { ArchiveWriter p = null; try { if (!PrepareSave()) return; state = 2; CompressorStreamStore s = new CompressorStreamStore(this); p = CreateWriter(s); p.Begin(); for (int z = 0; z < entries.Count; z++) if (selected[z] && !aborted) WriteEntry(z, p, s); if (!aborted) p.Finish(); if (dataStream == null || closeStream) p.Close(); } catch (System.Exception aa) { try { if (dataStream == null || closeStream) if (p != null) p.Close(); } catch (System.Exception) { } state = 0; if (aa is System.IO.IOException) { HandleError((System.IO.IOException)aa); } else { if (aa is CryptoException) throw (CryptoException)aa; string ab = aa.GetType().Name; string ae = "Unknown exception type (" + ab + "): " + CryptoException.GetMessage(aa); throw new CryptoException(700, ae); } } state = 0; if (aborted) { try { new FileInfoPath(archiveName).Delete(); } catch (System.Exception) { } Close(); } }
/// <summary>
/// Releasing any earlier database first closes its cached reader, so the load reads from a fresh
/// reader. Finish then closes that reader again.
/// </summary>
public override void Open() { if (IsBusy()) ThrowError(125, "Component is busy."); state = 1; try { if (database != null) ReleaseDatabase(); database = new ArchiveDatabase(); database.Load(GetReader(), GetRootFolder()); LoadEntries(database); Finish(); } catch (System.Exception p) { entries.Clear(); ClearState(); HandleError(p); } }
/// <summary>
/// Without a database, a leftover reader is closed so GetReader reopens at offset 0 before loading.
/// With a database, it is only given a fresh reader.
/// </summary>
protected internal override void Reset() { if (database == null) { if (reader != null) { reader.Close(); reader = null; } database = new ArchiveDatabase(); database.Load(GetReader(), GetRootFolder()); } else database.SetReader(GetReader()); }
/// <summary>
/// Rewinds and closes the reader and clears the field so the next GetReader reopens it. The
/// database object stays set, so this needs a non-null database.
/// </summary>
protected internal override void Finish() { if (reader != null) { reader.Seek(0L); reader.Close(); reader = null; } database.Release(); }
protected internal override void Abort() { if (database != null) ReleaseDatabase(); }
public override void Close() { base.Close(); SetRootFolder(""); }
/// <summary>
/// Drops the database and closes the cached reader.
/// </summary>
private void ReleaseDatabase() { database = null; if (reader != null) { reader.Close(); reader = null; } }
private RandomAccessReader reader;
private ArchiveDatabase database;
private byte[] archiveBytes;
private bool inheritPermissions;
private bool beginFileOnUpdate = true;
protected internal override void OnItemChanged(int p) { }
/// <summary>
/// Returns true at the first encrypted entry and false for an empty list.
/// </summary>
private bool HasEncryptedEntries() { for (int p = 0; p < entries.Count; p++) { if (((FileEntry3)entries[p]).IsEncrypted()) return true; } return false; }
} // ArchiveCompressor2
internal sealed class FileEntry3 : ZipEntryBase
{
private int index = -1;
public int GetEntryIndex() { return index; }
/// <summary>
/// MemberwiseClone makes a shallow copy, so reference fields are shared with the original.
/// </summary>
public override object Clone() { return MemberwiseClone(); }
} // FileEntry3
internal sealed class ArchiveException : CryptoException
{
/// <summary>
/// Always uses error code 310. CompressEntries and WriteEntry catch this type to keep going.
/// </summary>
public ArchiveException(string a) : base(310, a) { }
} // ArchiveException
} // OAuthClient
namespace OAuthClient
{
internal sealed class ArchiveExtractor : ArchiveStreamBase, IReadableBuffer
{
/// <summary>
/// Keeps the sink only when it implements IExtractorEvents.
/// </summary>
public ArchiveExtractor(object s, object z) : base(z) { if (s is IExtractorEvents) eventSink = (IExtractorEvents)s; }
private string destination = "";
private string outputPath = "";
public void SetExtractionMode(int s) { extractionMode = s; }
/// <summary>
/// Handles two keys and returns an empty string after a set; all others go to the base class.
/// </summary>
protected internal override string GetOrSetProperty(SettingReader s) { if (s.Is("writetoprogressevent")) { if (s.IsGet()) return GetWriteToProgressEvent().ToString() ?? ""; SetWriteToProgressEvent(s.GetBool()); return ""; } if (s.Is("MergeExtractedData")) { if (s.IsGet()) return mergeExtractedData.ToString() ?? ""; mergeExtractedData = s.GetBool(); return ""; } return base.GetOrSetProperty(s); }
/// <summary>
/// Refuses the change with error 125 while state is 2, then stores the normalized path.
/// </summary>
public void SetDestination(string s) { if (state == 2) ThrowError(125, "Component is busy."); destination = NormalizePath(s); }
/// <summary>
/// Changing the source calls Abort, which finishes and drops any open output writer.
/// </summary>
public override void SetArchiveName(string s) { base.SetArchiveName(s); Abort(); }
public override void SetArchiveStream(DataStream s) { archiveStream = s; Abort(); }
public override void SetInputStream(DataStream s) { dataStream = s; }
/// <summary>
/// Adds PathSeparator when the raw argument is non-empty and lacks a trailing slash or backslash,
/// so "out" becomes "out" plus the separator. An empty path stays empty.
/// </summary>
public void SetOutputPath(string s) { outputPath = NormalizePath(s); if (!s.Equals("") && !EndsWithSeparator(s)) outputPath += ArchiveStreamBase.PathSeparator.ToString(); }
/// <summary>
/// The finally block clears currentWriter even when Finish throws, so a second Abort does nothing.
/// </summary>
protected internal override void Abort() { if (currentWriter != null) { try { currentWriter.Finish(); } catch (System.Exception s) { throw new CryptoException(s); } finally { currentWriter = null; } } }
/// <summary>
/// Applies the transform only to a non-null buffer with a positive length; otherwise the buffer is
/// passed on unchanged.
/// </summary>
public void ReadBuffer(byte[] s, int z, int aa) { if (s != null && aa > 0) { s = StringUtil.P(s, z, aa); } RaiseDataEvent(s, aa, archiveName, bytesTransferred); }
private bool mergeExtractedData;
private OutputWriter currentWriter;
/// <summary>
/// Returns false for an empty string and accepts either slash as a separator.
/// </summary>
private bool EndsWithSeparator(string s) { if (s.Length == 0) return false; char z = s[s.Length - 1]; return z == '/' || z == '\\'; }
private byte[] buffer = ConfigBase.EmptyBytes;
private int extractionMode;
} // ArchiveExtractor
} // OAuthClient
