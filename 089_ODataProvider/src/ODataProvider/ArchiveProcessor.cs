/*
 * Base class for archive components. It holds the shared options and progress counters, exposes
 * them through ProcessProperty, and forwards events to the ICommandBase callbacks; each forwarder
 * does nothing when callbacks is null. It also provides file helpers: output file preparation
 * under the overwrite and read-only rules, directory creation, path splitting, and CopyEntryData,
 * the loop that moves an entry's bytes to a file or stream while reporting progress. Callback
 * decisions travel through one-element arrays the callback may overwrite. Setters guarded by
 * Fail(125) refuse changes while state is 2 or 3.
 */
namespace ODataProvider {
using System;
using System.IO;
internal abstract class ArchiveProcessor: ConnectionBase {
internal ICommandBase callbacks;
/// <summary>
/// States 2 and 3 count as busy; ResetState returns the value to 0.
/// </summary>
internal int state;
internal bool cancelled;
/// <summary>
/// The native separator used by the separator conversions; IsCaseSensitive also uses it as its
/// default test.
/// </summary>
internal static char directorySeparator = SchemaPath.uw ();
internal ByteSink outputStream;
internal ByteSink archiveStream;
internal string encodingName = "";
internal bool expectsSize;
internal bool deleteOnAbort = true;
internal bool closeStreamAfterCompress = true;
internal bool closeStreamAfterExtract = true;
internal bool writeToFile = true;
internal bool preserveModifiedTime = true;
internal bool checkFileLocks;
internal string hashAlgorithm = "";
/// <summary>
/// 0 means case-insensitive, 1 means case-sensitive, and any other value, including the default 2,
/// follows the separator test in IsCaseSensitive.
/// </summary>
int caseSensitivity = 2;
internal bool overwriteByDefault = true;
internal bool overwriteAll;
internal bool overwriteReadOnly;
internal bool streamEnabled;
internal long bytesProcessed;
internal long totalSize;
/// <summary>
/// SetCompressionLevel keeps this within 0 to 6.
/// </summary>
internal int compressionLevel = 4;
internal string archiveName = "";
/// <summary>
/// Size of the chunk array allocated by each CopyEntryData call.
/// </summary>
internal static int bufferSize = 4096;
/// <summary>
/// Called by ResetState and Dispose to free whatever reader or stream the subclass holds.
/// </summary>
protected internal abstract void ReleaseResources();
internal bool IsBusy() {
return (state == 2) ||(state == 3);
}
public bool ShouldPreserveModifiedTime() {
return preserveModifiedTime;
}
public bool IsCancelled() {
return cancelled;
}
public ArchiveProcessor(object owner):base (owner) {
Jc (0);
}
internal int GetAttributes(SchemaPath file, bool isDirectory) {
return ComputeAttributes (file, isDirectory, true);
}
/// <summary>
/// The bit values match System.IO.FileAttributes (ReadOnly 1, Hidden 2, System 4, Directory 16,
/// Archive 32), so SetAttributes can cast them back. Example: a hidden read-only directory gives
/// 16|2|1 = 19. When useGiven is false, file.uy() replaces isDirectory.
/// </summary>
internal int ComputeAttributes(SchemaPath file, bool isDirectory, bool useGiven) {
var attributes = 0;
if (!useGiven) {
isDirectory = file.uy ();
}
if (isDirectory) {
attributes|= 16;
}
var fileAttributes = new FileInfo (file.Z ()).Attributes ;
if ((fileAttributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
attributes|= 2;
}
if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
attributes|= 1;
}
if ((fileAttributes & FileAttributes.Archive) == FileAttributes.Archive) {
attributes|= 32;
}
if ((fileAttributes & FileAttributes.System) == FileAttributes.System) {
attributes|= 4;
}
return attributes;
}
internal void SetAttributes(SchemaPath file, int attributes) {
file.f ((FileAttributes )attributes);
}
public bool IsWriteToFile() {
return writeToFile;
}
public string GetHashAlgorithm() {
return hashAlgorithm;
}
/// <summary>
/// Always throws, so code after a Fail call runs only when the check passed.
/// </summary>
internal void Fail(int code, string message) {
throw new ProtocolException (code, message);
}
/// <summary>
/// A ProtocolException is rethrown unchanged; any other exception is wrapped so callers see one
/// exception type.
/// </summary>
internal void RethrowError(Exception error) {
if ((error)is ProtocolException) {
throw (ProtocolException )error;
}
throw new ProtocolException (error);
}
internal void ReportError(string message, int code, int index, string fileName) {
ConfirmError (message, code, index, fileName, false);
}
/// <summary>
/// proceed starts as overwriteAll or ignore, and the callback may change it. With no callbacks, an
/// error therefore throws unless overwriteAll or ignore is set.
/// </summary>
internal void ConfirmError(string message, int code, int index, string fileName, bool ignore) {
var proceed = new bool[1];
proceed[0] = overwriteAll|ignore;
RequestOverwriteDecision (message, code, index, fileName, proceed);
if (!proceed[0]) {
throw new ProtocolException (code, message);
}
}
/// <summary>
/// ResetState releases any open reader first, and clearing archiveName leaves the byte array as the
/// only source.
/// </summary>
internal void SetArchiveBytes(byte[] data) {
if (IsBusy ()) {
this.Fail (125, "Component is busy.")
;
}
this.ResetState ();
archiveStream = new ByteArrayStream (data);
archiveName = "";
}
public virtual void SetArchiveStream(ByteSink stream) {
archiveStream = stream;
}
public virtual ByteSink GetArchiveStream() {
return archiveStream;
}
public virtual void SetOutputStream(ByteSink stream) {
outputStream = stream;
}
/// <summary>
/// An IOException from ReleaseResources is swallowed, but other exceptions propagate before state
/// is reset.
/// </summary>
internal void ResetState() {
if (state != 0) {
try {
this.ReleaseResources ();
}
catch (IOException) {
}
}
state = 0;
}
/// <summary>
/// Errors during release are ignored, so disposal always reaches base.Dispose.
/// </summary>
public override void Dispose(bool disposing) {
if ((disposing)&&(hdz == false)) {
try {
this.ReleaseResources ();
}
catch (Exception) {
}
}
base .Dispose (disposing);
}
public bool IsCaseSensitive() {
if (caseSensitivity == 0) {
return false;
}
if (caseSensitivity == 1) {
return true;
}
return '/' == directorySeparator;
}
public long GetBytesProcessed() {
return bytesProcessed;
}
public void SetBytesProcessed(long value) {
bytesProcessed = value;
}
public long GetTotalSize() {
return totalSize;
}
public void SetTotalSize(long value) {
totalSize = value;
}
public int GetCompressionLevel() {
return compressionLevel;
}
/// <summary>
/// Out-of-range levels are clamped: 9 becomes 6 and -1 becomes 0.
/// </summary>
public virtual void SetCompressionLevel(int level) {
compressionLevel = level;
if (compressionLevel < 0) {
compressionLevel = 0;
}
if (compressionLevel > 6) {
compressionLevel = 6;
}
}
public void SetOverwriteAll(bool value) {
overwriteAll = value;
}
public void SetStreamEnabled(bool value) {
if (IsBusy ()) {
this.Fail (125, "Component is busy.")
;
}
streamEnabled = value;
}
public bool IsStreamEnabled() {
return streamEnabled;
}
internal void SetEncodingName(string name) {
encodingName = name;
}
public virtual void SetArchiveName(string name) {
if (IsBusy ()) {
this.Fail (125, "Component is busy.")
;
}
archiveName = name;
}
public string GetArchiveName() {
return archiveName;
}
/// <summary>
/// Only sets the flag; CopyEntryData checks it for each chunk.
/// </summary>
public virtual void Cancel() {
cancelled = true;
}
/// <summary>
/// names[0] is both input and output, since ResolveFileNames may rename the target. When file.N()
/// is true, the method proceeds if the callback renamed the file or allowed the overwrite; the
/// overwrite flag starts from overwriteByDefault.
/// </summary>
internal bool PrepareOutputFile(string[] names, int index, bool append) {
var proceed = false;
var original = names[0] ;
var file = new SchemaPath (names[0]);
if (!file.N ()) {
proceed = true;
}
else {
var overwrite = new bool[1];
overwrite[0] = overwriteByDefault;
ResolveFileNames(names, overwrite);
proceed = (!original.Equals (names[0]) )||(overwrite[0]) ;
}
file = new SchemaPath (names[0]);
// A read-only target is handled only when overwriteReadOnly is set; otherwise error 112 goes
// through ReportError, which throws unless overwriteAll or the callback allows continuing.
if ((file.N ())&&(proceed)&&(file.u ()& FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
if (overwriteReadOnly) {
file.f (file.u ()& ~FileAttributes.ReadOnly);
file.v ();
}
else {
proceed = false;
ReportError("File "+names[0]+" exists and is readonly.", 112, index, names[0]);
}
}
// When not appending, a FileOutputStream is created on the final name before any copying, so an
// IOException is reported as error 112 and gives false.
if ((proceed)&&(!append)) {
try {
new FileOutputStream (names[0]).hV ();
}
catch (IOException error) {
ReportError("Unable to write file: "+ProtocolException.K (error), 112, index, names[0]);
return false;
}
}
return proceed;
}
/// <summary>
/// With no archive name, an output stream or streaming must be available, or code 119 is raised.
/// Otherwise archiveName takes any name chosen by the overwrite callback.
/// </summary>
protected internal virtual bool PrepareExtraction() {
if (IsBusy ()) {
this.Fail (125, "Component is busy.")
;
}
bytesProcessed = 0;
cancelled = false;
if (archiveName.Equals ("")) {
if ((outputStream == null)&&(streamEnabled == false)) {
this.Fail (119, "No output would be produced. Specify an archive or enable streaming.")
;
}
return true;
}
try {
var names = new string[1];
names[0] = archiveName;
EnsureDirectory(archiveName);
var proceed = PrepareOutputFile(names, 0, false);
archiveName = names[0];
return proceed;
}
catch (IOException error) {
RethrowError (error);
return false;
}
}
/// <summary>
/// Creates only the parent directory of path; a path with no directory part does nothing, and a
/// failed creation raises code 113.
/// </summary>
internal void EnsureDirectory(string path) {
var directory = this.GetDirectoryPart (path);
if ((directory == null)||(directory.Length == 0)) {
return ;
}
var folder = new SchemaPath (directory);
if ((folder.N () == false)&&(CreateDirectories (directory) == false)) {
this.Fail (113, "Failed to create necessary directories.")
;
}
}
/// <summary>
/// Any exception from directory creation turns into false.
/// </summary>
bool CreateDirectories(string path) {
try {
Directory.CreateDirectory (Path.GetFullPath (new SchemaPath (path).Z ()));
}
catch (Exception) {
return false;
}
return true;
}
/// <summary>
/// Opens its own file output only when path is non-empty, writeToFile is set and no target is
/// given. It returns false when there is no path and streaming is off, or when the file could not
/// be prepared.
/// </summary>
internal bool CopyEntryData(string path, string entryName, ByteSink input, long modifiedTime, int index, bool append, ByteSink target) {
if ((path.Equals (""))&&(streamEnabled == false)) {
return false;
}
var output = target;
if (((!path.Equals (""))&&(writeToFile))&&(target == null)) {
// Both paths are compared in their SchemaPath.Z forms so that extraction cannot write over the
// archive being read.
if ((!archiveName.Equals (""))&& new SchemaPath (path).Z ().Equals (new SchemaPath (archiveName).Z ())) {
throw new IOException ("Archive may not be overwritten when decompressing.");
}
var names = new string[1];
names[0] = path;
if (PrepareOutputFile(names, index, append)) {
path = names[0];
output = (ByteSink )new StreamWrapper ((Stream)(ByteSink)new FileOutputStream (path, append));
}
else {
return false;
}
}
try {
var chunk = new byte[bufferSize];
var read = -1;
var copied = 0;
var expected = 0;
if (expectsSize) {
expected = input.hO ();
}
while ((read = input.Read (chunk, 0, chunk.Length)) > 0) {
// After Cancel, chunks are still read until the input ends, but nothing is counted, reported or
// written.
if (cancelled == false) {
if ((input)is IPositionedStream) {
// Positioned inputs report their own position through xw unless IsPositionTracked is overridden to
// return true, in which case bytes read are summed.
if (this.IsPositionTracked () == false) {
bytesProcessed = ((IPositionedStream )input).xw ();
}
else {
bytesProcessed += read;
}
}
else {
bytesProcessed += read;
}
// Without streaming, progress is still reported but with null data, so callbacks get only the
// position and percent.
if (streamEnabled) {
ReportProgress(chunk, read, entryName, bytesProcessed);
}
else {
ReportProgress (null, 0, entryName, bytesProcessed);
}
copied += read;
if (output!= null) {
output.Write (chunk, 0, read);
}
JL (0);
}
}
// With an unknown total, one final notification reports 100 percent.
if (totalSize == 0) {
NotifyProgress(Buffers.Empty2, entryName, 0, 100);
}
// Unlike ConfirmError, proceed starts false here, so with no callbacks a size mismatch always
// fails with code 156.
if ((expectsSize)&&(copied!= expected)&&(cancelled == false)) {
var proceed = new bool[1];
var message = "Unexpected EOF in archive.";
RequestOverwriteDecision(message, 156, index, path, proceed);
if (proceed[0] == false) {
this.Fail (156, message);
}
}
}
catch (Exception error) {
try {
if ((output!= null)&&(target == null)) {
output.hV ();
}
}
catch (Exception) {
}
RethrowError (error);
}
try {
// Inputs that are IPassthroughStream or ArchiveInputReader are not passed to hV, which keeps a
// shared archive reader usable for the next entry.
if ((!((input)is IPassthroughStream))&&(!((input)is ArchiveInputReader))) {
input.hV ();
}
}
catch (ProtocolException ex) {
try {
if ((output!= null)&&(target == null)) {
output.hV ();
}
}
catch (Exception) {
}
// Code 127 is reported as a CRC error unless cancelled, and the copy still returns true if
// reporting does not throw; every other ProtocolException is rethrown.
if (ex.m () == 127) {
if (cancelled == false) {
ReportError("The CRC checksum is incorrect.", 127, index, path);
}
}
else {
throw ex;
}
}
if (((!path.Equals (""))&&(writeToFile))&&(target == null)) {
output.hV ();
// After a cancel with deleteOnAbort, v is called on the partial file and failures are ignored;
// otherwise the entry's modified time is applied if preserveModifiedTime is set, and a false
// result or an exception becomes error 128.
if ((cancelled)&&(deleteOnAbort)) {
try {
new SchemaPath (path).v ();
}
catch (Exception) {
}
}
else if (preserveModifiedTime) {
try {
if (!(new SchemaPath (path).W (modifiedTime))) {
ReportError("Unable to set file date.", 128, index, path);
}
}
catch (Exception) {
ReportError("Unable to set file date.", 128, index, path);
}
}
}
return true;
}
/// <summary>
/// Each option is read back as text or set from the request; names not matched here go to
/// ConnectionBase.
/// </summary>
protected internal override string ProcessProperty(ArgumentReader request) {
if (request.pa ("encoding")) {
if (request.pM ()) {
return encodingName;
}
else {
SetEncodingName (request.pq ());
return "";
}
}
if (request.pa ("overwritereadonlyfiles")) {
if (request.pM ()) {
return overwriteReadOnly.ToString ()!= null ? (overwriteReadOnly.ToString ()) : ("");
}
else {
overwriteReadOnly = request.pe ();
return "";
}
}
if (request.pa ("DeleteOnAbort")) {
if (request.pM ()) {
return deleteOnAbort.ToString ()!= null ? (deleteOnAbort.ToString ()) : ("");
}
else {
deleteOnAbort = request.pe ();
return "";
}
}
if (request.pa ("CloseStreamAfterCompress")) {
if (request.pM ()) {
return closeStreamAfterCompress.ToString ()!= null ? (closeStreamAfterCompress.ToString ()) : ("");
}
else {
closeStreamAfterCompress = request.pe ();
return "";
}
}
if (request.pa ("CloseStreamAfterExtract")) {
if (request.pM ()) {
return closeStreamAfterExtract.ToString ()!= null ? (closeStreamAfterExtract.ToString ()) : ("");
}
else {
closeStreamAfterExtract = request.pe ();
return "";
}
}
if (request.pa ("WriteToFile")) {
if (request.pM ()) {
return writeToFile.ToString ()!= null ? (writeToFile.ToString ()) : ("");
}
else {
writeToFile = request.pe ();
return "";
}
}
if (request.pa ("PreserveModifiedTime")) {
if (request.pM ()) {
return preserveModifiedTime.ToString ()!= null ? (preserveModifiedTime.ToString ()) : ("");
}
else {
preserveModifiedTime = request.pe ();
return "";
}
}
if (request.pa ("fileHashAlgorithm")) {
if (request.pM ()) {
return hashAlgorithm!= null ? (hashAlgorithm) : ("");
}
else {
hashAlgorithm = request.pc ();
return "";
}
}
if (request.pa ("CheckForFileLocks")) {
if (request.pM ()) {
return checkFileLocks.ToString ()!= null ? (checkFileLocks.ToString ()) : ("");
}
else {
checkFileLocks = request.pe ();
return "";
}
}
if (request.pa ("FilenamesCaseSensitive")) {
if (request.pM ()) {
return ""+caseSensitivity;
}
else {
// Stores the raw integer, whose meaning is given by IsCaseSensitive.
caseSensitivity = request.ph ();
return "";
}
}
return base .ProcessProperty (request);
}
/// <summary>
/// percent = 100 * position / totalSize in long arithmetic; for example 512 of 2048 gives 25, and a
/// zero total gives 0. Only the first length bytes are passed on when length is shorter than the
/// buffer.
/// </summary>
public void ReportProgress(byte[] data, int length, string entryName, long position) {
var percent = 0L;
if (totalSize!= 0L) {
percent = (100L*position)/totalSize;
}
if ((length!= 0)&&(length < data.Length)) {
var part = new byte[length];
Array.Copy (data, 0, part, 0, length);
NotifyProgress(part, entryName, position, (int)percent);
}
else {
NotifyProgress(data, entryName, position, (int)percent);
}
}
internal virtual void NotifyProgress(byte[] data, string entryName, long position, int percent) {
if (callbacks!= null) {
callbacks.GM (data, entryName, position, percent);
}
}
public void ResolveFileNames(string[] names, bool[] overwrite) {
if (callbacks!= null) {
callbacks.en (names, overwrite);
}
}
/// <summary>
/// Without callbacks, the proceed array keeps the value the caller put in it.
/// </summary>
public void RequestOverwriteDecision(string message, int code, int index, string fileName, bool[] proceed) {
if (callbacks!= null) {
callbacks.rY (message, code, index, fileName, proceed);
}
}
public void RequestEntryDecision(int index, bool[] skip) {
if (callbacks!= null) {
callbacks.eT (index, skip);
}
}
public void NotifyEntryStarted(int index) {
if (callbacks!= null) {
callbacks.ka (index);
}
}
protected internal string ToNativeSeparators(string path) {
return path.Replace ('/', directorySeparator);
}
/// <summary>
/// When the path contains a colon, StringHelper.Sy is applied from the position after the last
/// colon before native separators become '/'.
/// </summary>
protected internal string ToArchiveSeparators(string path) {
var colon = path.LastIndexOf (':');
if (colon!=-1) {
path = StringHelper.Sy (path, colon+1);
}
return path.Replace (directorySeparator, '/');
}
/// <summary>
/// A separator at index 0 yields the first character, a path with no separator yields "", and a
/// separator right after a colon is kept by cutting at separator+1.
/// </summary>
protected internal string GetDirectoryPart(string path) {
var separator = this.FindLastSeparator (path);
if (separator == 0) {
return StringHelper.Mc (path, 0, 1);
}
if (separator==-1) {
return "";
}
if ((separator > 1)&&(path[separator -1] == ':')) {
return StringHelper.Mc (path, 0, separator +1);
}
return StringHelper.Mc (path, 0, separator);
}
protected internal string UnescapeBrackets(string text) {
return text.Replace ("\\[", "[").Replace ("\\]", "]");
}
protected internal string GetFileNamePart(string path) {
var separator = this.FindLastSeparator (path);
if (separator ==-1) {
return path;
}
return StringHelper.Sy (path, separator +1);
}
/// <summary>
/// Returns the larger index of '\' and '/', or -1 when neither appears.
/// </summary>
protected internal int FindLastSeparator(string path) {
var backslash = path.LastIndexOf ('\\');
var slash = path.LastIndexOf ('/');
if (backslash > slash) {
slash = backslash;
}
return slash;
}
protected internal virtual bool IsPositionTracked() {
return false;
}
}
}
