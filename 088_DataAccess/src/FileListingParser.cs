/*
 * Turns a column pattern into an array of column names, then reads listing lines token by token
 * against those columns, keeping the values found under the filename, filetime and filesize
 * columns. The constructor calls SetListing, so the column array exists before ParseLine first
 * runs.
 */
namespace DataAccess {
	using System;
	internal sealed class FileListingParser {
		private string[] columns;
		private string listing;
		private bool valid;
		private long fileSize;
		private string fileTime = "";
		private string fileName = "";
		internal FileListingParser(string pattern) {
			SetListing(pattern);
		}
		public string GetListing() {
			return listing;
		}
		public void SetListing(string pattern) {
			StringCollection names = new StringCollection();
			StringTokenizer tokens = new StringTokenizer(pattern, " ;");
			while(tokens.f()) {
				string column = tokens.w();
				column = column.Trim();
				names.Add(column);
			}
			columns = (string[]) names.ToArray(typeof(string));
			listing = pattern;
		}
		public bool IsValid() {
			return valid;
		}
		public long GetFileSize() {
			return fileSize;
		}
		public string GetFileTime() {
			return fileTime;
		}
		public string GetFileName() {
			return fileName;
		}
		public void ParseLine(string line) {
			StringTokenizer tokens = new StringTokenizer(line, " ;");
			// Stops at whichever runs out first, so extra tokens are ignored and columns without a
			// token leave their fields unchanged.
			for(int index = 0; index < columns.Length && tokens.f(); index++) {
				string value = tokens.w();
				string column = columns[index];
				if(StringUtil.Gd(column, "filename")) {
					fileName = value;
				} else if(StringUtil.Gd(column, "filetime")) {
					// Several filetime columns are joined with one space, so a date token and a
					// time token end up as one string.
					if(fileTime.Length > 0) {
						fileTime += " ";
					}
					fileTime += value;
				} else if(StringUtil.Gd(column, "filesize")) {
					// long.Parse throws on a value that isn't a number or is too large for a long.
					fileSize = long.Parse(value);
				}
			}
		}
	}
}
