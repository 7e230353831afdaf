/*
 * Deletes a file or a whole directory tree through the file.service provider. Execute resolves the
 * path, requires it to exist, and reads its type. A file is removed directly; a directory is first
 * emptied by DeleteContents, which works depth-first and uses DeleteEntries to remove each listed
 * entry. The helpers use the context field set by Execute for storage, outputs and logs.
 */
using System;
using System.IO;

namespace DataAccess {
    /*
     * Deletes a file or directory.
     */
    class FileDeleteOperation : CacheHandlerBase
    {
        /// <summary>
        /// Set at the start of Execute; DeleteContents and DeleteEntries depend on it.
        /// </summary>
        internal CacheContext context;

        public string GetDescription()
        {
            return "<mirorel:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></mirorel:info>";
        }

        public void Execute(CacheContext context)
        {
            this.context = context;
            IStorageProvider files = (FileSystemOpener)context.GetService("file.service");
            string fileName, type;
            try
            {
                fileName = FileOperationUtilities.ConvertEncoding(context.ResolvePath(context.GetInputValue("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ProviderException("file:delete", FileOperationUtilities.GetErrorMessage(ex));
            }

            type = "";
            try
            {
                if (!files.RecordExists(fileName, ""))
                {
                    FileOperationUtilities.ThrowError("The specified file or directory \"" + fileName + "\" could not be found.");
                }
                type = files.ReadValue(fileName, "");
            }
            catch (IOException ex)
            {
                throw new ProviderException("file:delte", FileOperationUtilities.GetErrorMessage(ex));
            }

            // Entries whose type is neither file nor dir are left in place and produce no output.
            if (type.Equals("file"))
            {
                try
                {
                    files.RemoveRecord(fileName, "");
                    context.SetOutputValue("file", fileName);
                    context.WriteLog("File delete.", "Deleted file \"" + fileName + "\".");
                }
                catch (IOException)
                {
                    FileOperationUtilities.ThrowError("The specified file \"" + fileName + "\" could not be deleted.");
                }
            }
            else if (type.Equals("dir"))
            {
                // The contents go first, because the directory is removed only once it is empty.
                DeleteContents(fileName);
                try
                {
                    files.RemoveRecord(fileName, "");
                    context.SetOutputValue("file", fileName);
                    context.WriteLog("Directory delete", "Deleted directory \"" + fileName + "\".");
                }
                catch (IOException)
                {
                    FileOperationUtilities.ThrowError("The specified directory \"" + fileName + "\" could not be deleted.");
                }
            }
        }

        /* delete the files, then the subdirectories */
        private void DeleteContents(string directory)
        {
            IStorageProvider files = (FileSystemOpener)context.GetService("file.service");
            try
            {
                // Files are removed first, then each subdirectory is emptied recursively, and only
                // then are the now-empty subdirectories listed again and removed. For d/x.txt and
                // d/s/y.txt the order is x.txt, y.txt, then s, and Execute removes d last.
                this.DeleteEntries(files.FetchRecords(directory, "*", "file"));
                foreach (StoredRecord entry in files.FetchRecords(directory, "*", "dir"))
                {
                    DeleteContents(entry.Path);
                }
                this.DeleteEntries(files.FetchRecords(directory, "*", "dir"));
            }
            catch (IOException ex)
            {
                // A listing failure anywhere in the tree is reported under the file:delete code.
                throw new ProviderException("file:delete", FileOperationUtilities.GetErrorMessage(ex));
            }
        }

        private void DeleteEntries(StoredRecord[] entries)
        {
            IStorageProvider files = (FileSystemOpener)context.GetService("file.service");
            for (int index = 0; index < entries.Length; index++)
            {
                StoredRecord entry = entries[index];
                bool isDirectory = entry.Type.Equals("dir");
                try
                {
                    files.RemoveRecord(entry.Path, "");
                    // The file output is overwritten for each entry; Execute sets it last to the
                    // top-level path.
                    context.SetOutputValue("file", entry.Path);
                    context.WriteLog(entry.Path, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.Path + "\".");
                }
                catch (IOException)
                {
                    // The first entry that cannot be removed stops the deletion, and entries
                    // already removed stay removed.
                    FileOperationUtilities.ThrowError("The specified directory \"" + entry.Path + "\" could not be deleted.");
                }
            }
        }
    }
}
