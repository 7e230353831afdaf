/*
 * Abstracts file access: read and write streams opened with an access string and a truncate flag,
 * moving, deleting, creating directories, file names, and modification times as a long.
 */
using System;
using System.IO;

namespace MelmeTro {
	
	public interface MIRORELFileService{
		Stream Open(String path, String access, Boolean truncate);
		Stream OpenWrite(String path, String access, Boolean truncate);
		void Move(String sourcePath, String targetPath);
		void Delete(String path);
		void CreateDir(String path);
		String GetFileName(String path);
		long GetLastModified(String path);
	}
}
