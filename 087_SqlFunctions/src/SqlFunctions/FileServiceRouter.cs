/*
 * Routes each file operation through GetServiceFor, which returns a new LocalFileService or throws
 * NotSupportedException for absolute URIs whose scheme is not file. LocalFileService passes every
 * path through ResolvePath and then acts on it with FileEntry or System.IO. ResolvePath sends
 * absolute URIs through ParsedUri first, then MirorelUtils.ResolvePath with the context. OpenFile
 * maps mode letters to FileMode, FileAccess and FileShare, creating the parent directory for 'f'.
 * A failed move, delete or directory creation becomes a ProviderException.
 */
using System;
using System.IO;

namespace SqlFunctions {
internal sealed class FileServiceRouter: IDirectoryFileService, IFileService {
 private RequestContext context;

 public FileServiceRouter(RequestContext a): base() {
  context=a;
 }

 public Stream OpenStream(string path, string mode, bool truncate) {
 return GetServiceFor(path).OpenStream(path,mode,truncate);
 }

 public Stream OpenStreamWithMode(string path, string mode, bool truncate) {
 return GetServiceFor(path).OpenStreamWithMode(path,mode,truncate);
 }

 public void MoveFile(string source, string destination) {
 GetServiceFor(source).MoveFile(source, destination);
 }

 public void MoveFileWithOptions(string source, string destination, string options) {
 ((IDirectoryFileService)(GetServiceFor(source))).MoveFileWithOptions(source, destination, options);
 }

 public void DeleteFile(string path) {
 GetServiceFor(path).DeleteFile(path);
 }

 public void CopyFile(string source, string destination, string options) {
  // Both ends are routed, so a non-file absolute URI on either side throws NotSupportedException
  // before anything is copied.
  IDirectoryFileService sourceService = ((IDirectoryFileService)(GetServiceFor(source))); 
  IDirectoryFileService destinationService = ((IDirectoryFileService)(GetServiceFor(destination))); 

 sourceService.CopyFile(source, destination, options);
 }

 public void DeleteFileWithOptions(string path, string options) {
 ((IDirectoryFileService)(GetServiceFor(path))).DeleteFileWithOptions(path, options);
 }

 public void CreateDirectory(string path) {
 GetServiceFor(path).CreateDirectory(path);
 }

 public void CreateDirectoryWithOptions(string path, string options) {
 ((IDirectoryFileService)(GetServiceFor(path))).CreateDirectoryWithOptions(path, options);
 }

 public string GetFilePath(string path) {
 return GetServiceFor(path).GetFilePath(path);
 }

 public long GetFileSize(string path) {
 return (long)GetServiceFor(path).GetFileSize(path);
 }

 private IFileService GetServiceFor(string path) {
  Uri uri= null;

 // A string that does not parse as a URI at all falls through to the local service at the end.
 if (Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out uri)) 
{

   // An http URL is rejected, while C:\data\a.txt parses as a file URI and a.txt as a relative
   // URI, and both go to the local service.
   if (uri.IsAbsoluteUri &&!uri.IsFile) 
throw new NotSupportedException("URI scheme not supported by File Service");
return new LocalFileService(context);
  }


 return new LocalFileService(context);
 }

 public CacheEntryInfo[] ListEntries(string path, string pattern, string type) {
 return ((IDirectoryFileService)(GetServiceFor(path))).ListEntries(path, pattern, type);
 }

 public bool FileExists(string path, string options) {
 return ((IDirectoryFileService)(GetServiceFor(path))).FileExists(path, options);
 }

 public string GetEntryType(string path, string options) {
 return ((IDirectoryFileService)(GetServiceFor(path))).GetEntryType(path, options);
 }

 public string GetContainingDirectory(string path) {
 return ((IDirectoryFileService)(GetServiceFor(path))).GetContainingDirectory(path);
 }
 
 }

/**
 * A generic file service. Can read and write files to the local machine. 
 */
internal sealed class LocalFileService: IDirectoryFileService, IFileService {
 /// <summary>
 /// Passed to MirorelUtils.ResolvePath for every path this service touches.
 /// </summary>
 internal RequestContext Context;

 public LocalFileService(RequestContext a): base() {
  Context=a;
 }

 private Stream OpenFile(string path, string mode, bool truncate) {
  // Access starts empty and sharing at None; 'r' adds read access and lets others read, and 'w'
  // adds write access and switches to OpenOrCreate.
  FileAccess access=default(FileAccess);
  FileShare share=FileShare.None;
  FileMode fileMode=FileMode.Open;  
if (mode.IndexOf('r') >= 0) 
{
   access |= (FileAccess.Read);
   share |=FileShare.Read;
  }
;
  if (mode.IndexOf('w') >= 0) 
{
   access |=FileAccess.Write;
   fileMode=FileMode.OpenOrCreate;
  }
;
  // '+' replaces the file mode with Append, so "w+" opens with write access at the end of the
  // file.
  if (mode.IndexOf('+') >= 0) 
{
   fileMode=FileMode.Append;
  }
;
  Stream stream;
  // With 'f' the parent directory is created before opening, which is how the "wf" mode used for
  // cache files reaches new folders.
  if (mode.IndexOf('f') >= 0) 
{
   string directory=((new FileEntry(ResolvePath(path))).GetDirectory());
   this.CreateDirectory(directory);
  }
;
  stream=File.Open(ResolvePath(path), fileMode, access, share);
  // Truncation applies only with 'w'; since OpenOrCreate keeps existing content, this is what
  // empties an old file before it is rewritten.
  if ((truncate&&mode.IndexOf('w')>=0)) 
stream.SetLength(0L);
 return stream;
 }

 public void MoveFile(string source, string destination) {
  FileEntry entry=new FileEntry(ResolvePath(source));
  if (!entry.MoveTo(new FileEntry(ResolvePath(destination)))) 
{
  throw new ProviderException("file:FileService", "The specified file could not be moved.");
 }

 }

 public void DeleteFile(string path) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  if (!entry.Delete()) 
{
  throw new ProviderException("file:FileService", "The specified file could not be deleted.");
 }

 }

 public void CreateDirectory(string path) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  if (!entry.CreateDirectory()) 
{
  throw new ProviderException("file:FileService", "The specified directory could not be created.");
 }
 
 }

 public string GetFilePath(string path) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  return (entry.GetName());
 }

 public long GetFileSize(string path) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  if (!entry.Exists()) 
{
  throw new ProviderException("file:FileService", "The specified file does not exist.");
 }
return ((long)entry.LastModifiedUnixMillis());
 }

 public void CopyFile(string source, string destination, string options) {
  // Overwriting is allowed only when options contain 'f'; otherwise File.Copy throws IOException
  // if the target file exists.
  bool overwrite=true;
  if (options.IndexOf("f")<0) 
   overwrite=false;
  source=ResolvePath(source);
  destination=ResolvePath(destination);
  // Copying into an existing directory targets a same-named file inside it, so a.txt copied to
  // C:\out becomes C:\out\a.txt.
  if (Directory.Exists(destination)) 
destination=Path.Combine(destination,Path.GetFileName(source));
// Source and destination are passed to File.Copy after ResolvePath.
File.Copy(source, destination, overwrite);
 }

 public string ResolvePath(string path) {
 string resolved = path; 
 Uri uri = null;

 // Only absolute URIs go through ParsedUri; if it throws, the original string is kept.
 if (Uri.TryCreate(path, UriKind.Absolute, out uri)) {
  try {
   ParsedUri parsedUri=new ParsedUri(path);
   resolved = parsedUri.j();
  }
 catch(Exception){
  }
 }

 return (MirorelUtils.ResolvePath(this.Context, resolved));
 }

 public Stream OpenStream(string path, string mode, bool truncate) {
 return OpenFile(path, mode, truncate);
}

public Stream OpenStreamWithMode(string path, string mode, bool truncate) {
 return OpenFile(path, mode, truncate);
}


 /// <summary>
 /// The options argument is not read here, in DeleteFileWithOptions, or in FileExists.
 /// </summary>
 public void MoveFileWithOptions(string source, string destination, string options) {
  FileEntry sourceEntry=new FileEntry(ResolvePath(source));
  FileEntry destinationEntry=new FileEntry(ResolvePath(destination));
  if (!sourceEntry.MoveTo(destinationEntry))
   {
  throw new ProviderException("file:FileService", "The specified file could not be moved.");
 }
 }

 public void DeleteFileWithOptions(string path, string options) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  if (!entry.Delete()) 
{
  throw new ProviderException("file:FileService", "The specified file could not be deleted.");
 }
 }

 public void CreateDirectoryWithOptions(string path, string options) {
  bool parentExists=false;
  FileEntry entry=new FileEntry(ResolvePath(path));
  // A directory that already exists counts as success.
  if (entry.IsDirectory()) {
   return;
 }
 
 string parent=null;
parent = entry.GetDirectory();
// A null parent leaves parentExists false, so only 'f' lets creation go ahead.
if (parent!=null) 
parentExists=((new FileEntry(parent)).Exists());
// Without 'f' the parent must already exist: creating a/b/c when a/b is missing throws, while 'f'
// skips this check.
bool force=options.IndexOf("f")>-1;
if (!parentExists&&!force) 
{
 string message=(("The specified directory \""+path)+"\" could not be created.");
 throw new ProviderException("fileService: createDir", message);
}
 // The unresolved path is passed on, and CreateDirectory resolves it itself.
 this.CreateDirectory(path);
 }

 public CacheEntryInfo[] ListEntries(string path, string pattern, string type) {
  FileEntry directory=new FileEntry(ResolvePath(path));
  string[] names=null;
  // type selects files, directories, or all names for "all" or ""; any other type leaves names
  // null and returns null.
  if (type.Equals("file")) 
names=directory.ListNamesFiltered(new FileNameFilter(pattern));
 else if (type.Equals("dir")) 
names=directory.ListNamesFiltered(new DirectoryNameFilter(pattern));
 else if ((type.Equals("all")||type.Equals(""))) 
names=directory.ListNames();
  if (names==null) 
return (null);
  CacheEntryInfo[] entries=new CacheEntryInfo[names.Length];
  for (int g=0;g<names.Length;g++) {
  entries[g]=new CacheEntryInfo();
  entries[g].Name=names[g];
  // Each entry is built from the resolved directory and the listed name.
  FileEntry entry=new FileEntry(ResolvePath(path), names[g]);
  entries[g].ModifiedTicks=(entry.LastModifiedUnixMillis());
  entries[g].FilePath=(entry.GetFullPath());
  FileInfo info= new FileInfo(entries[g].FilePath);
  // Creation, last access and last write times go into Category, Author and Revision in the
  // sortable "s" format.
  entries[g].Category=info.CreationTime.ToString("s");
  entries[g].Author=info.LastAccessTime.ToString("s");
  entries[g].Revision=info.LastWriteTime.ToString("s");
  FileAttributes attributes=info.Attributes;
  bool isReadOnly=((attributes&FileAttributes.ReadOnly)==FileAttributes.ReadOnly);
  bool isHidden=((attributes&FileAttributes.Hidden)==FileAttributes.Hidden);
  bool isArchive=((attributes&FileAttributes.Archive)==FileAttributes.Archive);
  bool isSystem=((attributes&FileAttributes.System)==FileAttributes.System);
  // Checksum holds a text summary of four attribute flags, such as IsReadOnly:False IsHidden:False
  // IsArchive:True IsSystem:False.
  entries[g].Checksum=("IsReadOnly:"+isReadOnly.ToString()+" IsHidden:"+isHidden.ToString()+" IsArchive:"+isArchive.ToString()+" IsSystem:"+isSystem.ToString());
  // SizeBytes is filled only for files; directories and unknown entries keep the default.
  if (entry.IsFile()) 
{
   entries[g].MimeType="file";
   entries[g].SizeBytes=(entry.Size());
  }
 else if (entry.IsDirectory()) 
{
   entries[g].MimeType="dir";
  }
 else 
{
   entries[g].MimeType="unknown";
  }
 }

 return entries;
 }

 public bool FileExists(string path, string options) {
 return new FileEntry(ResolvePath(path)).Exists(); 
 }

 public string GetEntryType(string path, string options) {
  FileEntry entry=new FileEntry(ResolvePath(path));
  if (entry.IsFile()) 
return ("file");
  else if (entry.IsDirectory()) 
   return ("dir");
return ("unknown");
 }

 public string GetContainingDirectory(string path) {
  string resolved=ResolvePath(path);
  FileEntry entry=new FileEntry(resolved);
  // Only a file gets its absolute containing directory; for anything else the path argument is
  // returned unchanged and unresolved.
  if (entry.IsFile()) 
{
   // The directory is taken from the resolved path and then made absolute.
   path=Path.GetDirectoryName(resolved);
   path=Path.GetFullPath(path);
  }
 return (path);
 }

 }
}
