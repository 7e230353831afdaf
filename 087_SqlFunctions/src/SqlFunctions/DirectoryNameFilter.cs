/*
 * Accepts a child name only when it is a directory and matches the pattern, "*" by default.
 */
namespace SqlFunctions {
internal sealed class DirectoryNameFilter: NameFilterBase {
 private string pattern = "*"; 

 public DirectoryNameFilter(): base() { 
 } 

 public DirectoryNameFilter(string a): base() { 
  this.pattern = a; 
 } 

 public bool Accepts(FileEntry directory, string name) { 
  FileEntry entry = new FileEntry(directory.GetPath(), name); 
  return entry.IsDirectory() && MirorelUtils.MatchesPattern(name, this.pattern); 
 } 
}
}
