/*
 * Extracts entries one at a time from an archive given as a file name or a ByteSink, and writes
 * each entry to a path built from the destination folder, the entry name or the archive name.
 * Extract first runs the parameterless GetCompressionLevel, which checks the source and opens the
 * reader. It then runs ExtractEntry, which builds the output path, lets the callbacks skip or
 * rename the entry, and copies the data through the base CopyEntryData. OpenReader creates the
 * shared reader lazily, and entryIndex counts processed entries from zero for each new reader.
 * Setting a new archive name or stream releases the reader, so the next call reopens it.
 */
namespace ODataProvider {
using System;
using System.IO;
using System.Resources;
internal sealed class ArchiveExtractor: ArchiveProcessor, IBlockWriter2 {
int entryIndex;
bool opened;
bool mergeExtractedData;
ArchiveInputReader reader;
int blockSize = 9;
string entryName = "";
string destinationPath = "";
/// <summary>
/// callbacks is assigned only when callbackSource is an ExtractionCallbacksProvider; otherwise it
/// stays null and every callback forwarder in the base class does nothing.
/// </summary>
public ArchiveExtractor(object callbackSource, object owner):base (owner) {
if (callbackSource is ExtractionCallbacksProvider) {
callbacks = (ExtractionCallbacksProvider )callbackSource;
}
}
/// <summary>
/// For each recognized name, request.pM decides whether to return the current value as text or to
/// store the argument; any other name falls through to the base class's shared options.
/// </summary>
protected internal override string ProcessProperty(ArgumentReader request) {
if (request.pa("writetoprogressevent")) {
if (request.pM()) {
return this.IsStreamEnabled ().ToString ()!= null ? (this.IsStreamEnabled ().ToString ()) : ("");
}
else {
// SetStreamEnabled fails with code 125 while base state is 2 or 3.
this.SetStreamEnabled (request.pe ());
return "";
}
}
if (request.pa("BlockSize")) {
if (request.pM()) {
return ""+blockSize;
}
else {
blockSize = request.ph ();
return "";
}
}
if (request.pa("MergeExtractedData")) {
if (request.pM()) {
return mergeExtractedData.ToString ()!= null ? (mergeExtractedData.ToString ()) : ("");
}
else {
mergeExtractedData = request.pe ();
return "";
}
}
return base .ProcessProperty (request);
}
public void SetEntryName(string name) {
// Only state 2 is rejected here, so entryName can still change in state 3, while ExtractEntry is
// asking the callbacks about the entry.
if (state == 2) {
this.Fail (125, "Component is busy.")
;
}
entryName = ToNativeSeparators (name);
return ;
}
public override void SetArchiveName(string name) {
base .SetArchiveName (name);
// Dropping the reader makes the next extraction reopen against the new name and restart entryIndex
// at 0.
this.ReleaseResources ();
}
public override void SetArchiveStream(ByteSink stream) {
archiveStream = stream;
this.ReleaseResources ();
}
/// <summary>
/// Sets the destination folder with native separators and appends a separator unless the path is
/// empty or already ends in '/' or '\', so BuildOutputPath can append a file name directly.
/// </summary>
public void ToArchiveSeparators(string path) {
destinationPath = ToNativeSeparators (path);
if ((!path.Equals (""))&&(!this.EndsWithSeparator (path))) {
destinationPath += ArchiveProcessor.directorySeparator;
}
}
public void Extract() {
if (base .IsBusy ()) {
this.Fail (125, "Component is busy.")
;
}
base .cancelled = false;
// This parameterless GetCompressionLevel returns nothing; it checks that a source is set and opens
// the reader, and it must run before ExtractEntry.
GetCompressionLevel();
ExtractEntry();
// The unqualified IsBusy is this class's version, which opens the reader if needed and asks
// reader.y, unlike base.IsBusy, which only checks for state 2 or 3.
if (IsBusy()) {
state = 0;
}
else {
state = 1;
if (reader!= null) {
reader.hV ();
}
}
}
/// <summary>
/// reader is set to null in the finally block, so it is cleared even when reader.hV throws; that
/// failure is rethrown wrapped in a ProtocolException.
/// </summary>
protected internal override void ReleaseResources() {
if (reader!= null) {
try {
reader.hV ();
}
catch (Exception ex) {
throw new ProtocolException (ex);
}
finally {
reader = null;
}
}
}
/// <summary>
/// A ProtocolException from OpenReader is swallowed, so this returns false when no source is set or
/// opening failed.
/// </summary>
public bool IsBusy() {
try {
this.OpenReader ();
}
catch (ProtocolException) {
}
if (reader == null) {
return false;
}
return reader.y ();
}
/// <summary>
/// Runs the open step only once until ExtractEntry clears opened. On failure the reader is dropped,
/// and reader.hV is called only when the reader came from a file name, so a caller-supplied stream
/// is not passed to hV; the error is then rethrown.
/// </summary>
public void GetCompressionLevel() {
if (base .IsBusy()) {
this.Fail (125, "Component is busy.")
;
}
if ((archiveStream == null)&&(archiveName.Equals (""))) {
this.Fail (119, "A valid archive filename must be specified.")
;
}
if (!opened) {
try {
this.OpenReader ();
if (IsBusy ()) {
reader.N ();
}
opened = true;
}
catch (ProtocolException ex) {
if (reader!= null) {
if (archiveStream == null) {
reader.hV ();
}
reader = null;
}
throw ex;
}
}
}
/// <summary>
/// The data is forwarded with the archive name and the current bytesProcessed, so the progress
/// percent comes from the totals kept by the base class.
/// </summary>
public void ReportData(byte[] data, int offset, int count) {
ReportProgress (data, count, archiveName, bytesProcessed);
}
void ExtractEntry() {
if ((archiveStream == null)&&(archiveName.Equals (""))) {
this.Fail (119, "A valid archive stream or filename must be specified.")
;
}
// entryName temporarily holds the built output path so the entry callback can see and change it;
// the finally block restores the caller's value.
var savedName = entryName;
var outputPath = this.BuildOutputPath ();
entryName = outputPath;
try {
bytesProcessed = 0;
this.OpenReader ();
// totalSize becomes the denominator for the progress percent in ReportProgress.
totalSize = reader.A ();
if (IsBusy ()) {
reader.N (false);
}
// State 3 makes base.IsBusy true during the callbacks and the copy, so setters guarded by code 125
// fail meanwhile.
state = 3;
var skip = new bool[1];
var requestedName = entryName;
RequestEntryDecision (entryIndex, skip);
// If the callback replaced entryName, the output path is rebuilt from the new name.
if (!StringHelper.SQ (entryName, requestedName)) {
outputPath = this.BuildOutputPath ();
}
var skipped = skip[0] ;
if (skipped) {
this.SkipRemaining ();
}
else {
var modifiedTime = DateTimeTicks.X (DateTime.Now.Ticks);
// Appending is used only for entries after the first when mergeExtractedData is set. A false
// result (no path while streaming is off, or an output file that was not prepared) drains the
// entry instead.
if (!(CopyEntryData (outputPath, outputPath, (ByteSink )reader, modifiedTime, 0, (entryIndex!= 0)&&(mergeExtractedData), null))) {
this.SkipRemaining ();
}
}
if ((!base .cancelled)&&(!skipped)) {
NotifyEntryStarted (entryIndex);
JL (0);
}
// Skipped entries also advance entryIndex, so the numeric prefix from BuildOutputPath counts every
// processed entry.
entryIndex++;
}
catch (Exception error) {
// Failures while discarding the reader are ignored so that the original error reaches
// RethrowError.
try {
if (reader!= null) {
reader.hV ();
}
reader = null;
}
catch (Exception) {
}
RethrowError (error);
}
finally {
// Clearing opened makes the next GetCompressionLevel repeat its open step, and state 1 ends the
// busy period.
entryName = savedName;
state = 1;
opened = false;
}
}
bool EndsWithSeparator(string path) {
if (path.Length == 0) {
return false;
}
var last = path[path.Length -1] ;
return (last == '/')||(last == '\\');
}
/// <summary>
/// Reads and discards bytes until ReadByte returns -1.
/// </summary>
void SkipRemaining() {
if (reader!= null) {
do {
} while (reader.ReadByte () !=-1);
}
}
/// <summary>
/// A stream takes precedence over a file name. An IOException discards any partly built reader and
/// is rethrown as a ProtocolException.
/// </summary>
void OpenReader() {
if (reader == null) {
try {
if (archiveStream!= null) {
reader = new ArchiveInputReader (archiveStream);
reader.C (base .closeStreamAfterExtract);
}
else if (archiveName.Length > 0) {
var archiveFile = new SchemaPath (archiveName);
reader = new ArchiveInputReader (new FileInputStream (archiveName), archiveFile.m ());
}
}
catch (IOException error) {
try {
if (reader!= null) {
reader.hV ();
}
}
catch (Exception) {
}
throw new ProtocolException (error);
}
entryIndex = 0;
opened = false;
}
}
/// <summary>
/// With both parts empty the result is "". With no destination, the entry name is used as is.
/// Otherwise the destination is prefixed to the entry name when that name has no directory part, or
/// else to the archive name. Example: destination "out/", no entry name, archive "Data.BZ2",
/// entryIndex 2, merge off gives "out/2_Data".
/// </summary>
string BuildOutputPath() {
if ((destinationPath.Length == 0)&&(entryName.Length == 0)) {
return "";
}
var path = "";
if (destinationPath.Length > 0) {
EnsureDirectory(destinationPath);
path = destinationPath;
}
var directory = this.GetDirectoryPart (entryName);
if ((destinationPath.Length == 0)&&(entryName.Length > 0)) {
path += entryName;
}
else {
var useEntryName = (directory.Length == 0)&&(entryName.Length > 0) ;
var fileName = GetFileNamePart(useEntryName ? entryName : archiveName) ;
// The extension check ignores case, so both ".bz2" and ".BZ2" are stripped by cutting the last
// four characters.
if (fileName.ToLower (System.Globalization.CultureInfo.InvariantCulture).EndsWith (".bz2", StringComparison.Ordinal)) {
fileName = StringHelper.Mc (fileName, 0, fileName.Length -4);
}
// The index prefix keeps later entries derived from the archive name from overwriting earlier
// ones, unless they are being merged into one file.
if ((entryIndex > 0)&&((useEntryName)==false)&&(!mergeExtractedData)) {
path = ""+path+entryIndex+"_";
}
path += fileName;
}
if (path.Length == 0) {
path = "noname";
}
return path;
}
}
}
