/*
 * Deletes a file, or a directory together with everything beneath it, through the file service.
 * Exec resolves the file input, checks with GI that it exists and reads its type with Ge. A file
 * is removed with one GC call; a directory is first emptied by Remove and then removed itself.
 * Remove and DeleteEntries reach the file service through the context field that Exec sets, and
 * each removed entry sets the file output and pushes an item. A type other than file or dir is
 * left in place without an error.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;
    
    internal class FileDeleteOperation : MelmeTro.MIRORELOperation {
        /// <summary>
        /// Set at the start of Exec; Remove and DeleteEntries fetch the file service through it.
        /// </summary>
        internal MelmeTro.MIRORELContext context;
        public string Info() {
            return "<mirorel:info desc=\'Deletes a file or directory.\'><ns prefix=\'file\' name=\'http://www.melmetro" +
                    ".com/ns?FileOps/2.0\'/><input name=file desc=\'The name of the file or directory to be deleted" +
                    ".\' required=true/><output name=file desc=\'The name of the file or directory that got deleted" +
                    ".\'/></mirorel:info>";
        }
        
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            this.context = mirorelContext;
            IFileService fileService = (IFileService)mirorelContext.GetService("file.service");
            string filePath;
            try {
                filePath = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("file")), "utf-8");
            }
            catch (Exception e) {
                throw new MelmeTro.MIRORELException("file:delete", FileOpsHelper.GetErrorMessage(e));
            }
            // Stays empty unless Ge returns a type, and an empty value matches neither branch
            // below, so nothing is deleted in that case.
            string fileOrDir = "";
            try {
                if (!fileService.GI(filePath, "")) {
                    FileOpsHelper.ThrowError("The specified file or directory \"" + filePath + "\" could not be found.");
                }
                else {
                    fileOrDir = fileService.Ge(filePath, "");
                }
            }
            catch (System.IO.IOException e) {
                throw new MelmeTro.MIRORELException("file:delte", FileOpsHelper.GetErrorMessage(e));
            }
            if (fileOrDir.Equals("file")) {
                try {
                    fileService.GC(filePath, "");
                    mirorelContext.SetOutput("file", filePath);
                    mirorelContext.PushItem("File delete.", "Deleted file \"" + filePath + "\".");
                }
                catch (System.IO.IOException) {
                    FileOpsHelper.ThrowError("The specified file \"" + filePath + "\" could not be deleted.");
                }
            }
            else {
                if (fileOrDir.Equals("dir")) {
                    // Remove runs outside the try below, so its failures surface as file:delete
                    // exceptions rather than as the could-not-be-deleted message.
                    Remove(filePath);
                    try {
                        fileService.GC(filePath, "");
                        mirorelContext.SetOutput("file", filePath);
                        mirorelContext.PushItem("Directory delete", "Deleted directory \"" + filePath + "\".");
                    }
                    catch (System.IO.IOException) {
                        FileOpsHelper.ThrowError("The specified directory \"" + filePath + "\" could not be deleted.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Deletes depth first: files at this level go first, then each subdirectory's contents by
        /// recursion, then the emptied subdirectories. Td is called twice for directories, once to
        /// recurse and again to delete, so the listing is read afresh after recursion. Any
        /// IOException becomes a file:delete exception.
        /// </summary>
        private void Remove(string path) {
            IFileService fileService = (IFileService)context.GetService("file.service");
            try {
                //Delete all files in this directory
                this.DeleteEntries(fileService.Td(path, "*", "file"));
                //Delete all the directories in this directory
                FileEntry[] dirs = fileService.Td(path, "*", "dir");
                for (int i = 0; i < dirs.Length; ++i) {
                    Remove(dirs[i].N);
                }
                //Delete all of these directories
                this.DeleteEntries(fileService.Td(path, "*", "dir"));
            }
            catch (System.IO.IOException e) {
                throw new MelmeTro.MIRORELException("file:delete", FileOpsHelper.GetErrorMessage(e));
            }
        }
        
        /// <summary>
        /// Each entry is deleted with GC and reported through the file output, which is overwritten
        /// per entry; Exec sets it to the top path once the directory itself is gone.
        /// </summary>
        private void DeleteEntries(FileEntry[] entries) {
            IFileService fileService = (IFileService)context.GetService("file.service");
            for (int i = 0; i < entries.Length; ++i) {
                FileEntry entry = entries[i];
                bool isDir = entry.V.Equals("dir");
                try {
                    fileService.GC(entry.N, "");
                    context.SetOutput("file", entry.N);
                    context.PushItem(entry.N, "Deleted " + (isDir ? "directory " : "file \"") + entry.N + "\".");
                }
                catch (System.IO.IOException) {
                    FileOpsHelper.ThrowError("The specified directory \"" + entry.N + "\" could not be deleted.");
                }
            }
        }
    }
}
