/*
 * Accepts a child name only when it is a file and matches the pattern, "*" by default.
 */
namespace SqlFunctions {
internal sealed class FileNameFilter: NameFilterBase {
 private string pattern = "*"; 

 public FileNameFilter(): base() { 
 } 

 public FileNameFilter(string a): base() { 
  this.pattern = a; 
 } 

 public bool Accepts(FileEntry directory, string name) { 
  FileEntry entry = new FileEntry(directory.GetPath(), name); 
  return entry.IsFile() && MirorelUtils.MatchesPattern(name, this.pattern); 
 } 
}
}
