/*
 * Lists files and directories under a path, pushing one item per entry. The entry's name, full
 * name, extension, times, attributes, size and directory flag are its outputs. Exec resolves the
 * path, copies the mask and listing choices from the inputs into fields, and splits a wildcard
 * path into a parent directory and a mask. ListEntries asks the file service for files and then
 * directories matching the mask. When recurse is set it descends into every subdirectory, whatever
 * the mask. OutputEntries sets all outputs for an entry before calling PushItem for it.
 */
namespace OAuthClient {
    using System;
    using System.IO;
    using MelmeTro;
    
    internal class FileListOperation : MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {
        /// <summary>
        /// Set in Exec and read by OutputEntries for every entry.
        /// </summary>
        private MelmeTro.MIRORELContext context;
        /// <summary>
        /// From the recurse input; ListEntries descends into subdirectories only when it is true.
        /// </summary>
        private bool recurse;
        public string Info() {
            return "<mirorel:info desc=\'Lists the files and directories in the specified path.\'><ns prefix=\'file\' name=\'" +
                    "http://www.melmetro.com/ns?FileOps/2.0\'/><input name=\'path\' desc=\'The path whose directories a" +
                    "nd files will be listed.\' default=\'.\' required=true/><input name=\'mask\' desc=\'The pattern tha" +
                    "t will be used for filtering the result entries.\' default=\'*\'/><input name=\'recurse\' desc=\'To l" +
                    "ist entries recursively.\' default=\'false\' values=\'false,true\'/><input name=\'fileordir\' desc=" +
                    "\'To list only files or directories.\' default=\'all\' values=\'all,files,dirs\'/><output name=\'fullnam" +
                    "e\' desc=\'The full path of the file or directory in the current entry.\'/><output name=\'name\' desc" +
                    "=\'The name of the file or directory in the current entry.\'/><output name=\'mtime\' desc=\'The time a" +
                    "t which the file or directory in the current entry was written to.\'/><output name=\'ctime\' desc=" +
                    "\'The time at which the file or directory in the current entry was created.\'/><output name=\'atime" +
                    "\' desc=\'The time at which the file or directory in the current entry was last read from or wr" +
                    "itten to.\'/><output name=\'attributes\' desc=\'A list of attributes of the file or directory in " +
                    "the current entry.\'/><output name=\'extension\' desc=\'The extension of the entry.\'/><output name=" +
                    "\'size\' desc=\'The size of the file in bytes.\'/><output name=\'isdir\' desc=\'Whether the entry is" +
                    " a file or directory.\'/></mirorel:info>";
        }
        
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            this.context = mirorelContext;
            IFileService fileService = (IFileService)mirorelContext.GetService("file.service");
            string path;
            try {
                path = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("path")), "utf-8");
            }
            catch (Exception e) {
                throw new MelmeTro.MIRORELException("file:listDir", FileOpsHelper.GetErrorMessage(e));
            }
            string fileOrDir = mirorelContext.GetInput("fileordir");
            if (fileOrDir == null) {
                fileOrDir = "";
            }
            // A fileordir value of files turns off directories and dirs turns off files; any other
            // value, including all or a missing input, keeps both.
            if (fileOrDir.Equals("files")) {
                listDirs = false;
            }
            else {
                if (fileOrDir.Equals("dirs")) {
                    listFiles = false;
                }
            }
            // A missing mask input leaves mask null, replacing the field's * default.
            mask = mirorelContext.GetInput("mask");
            recurse = MelmeTro.MIRORELUtils.GetAsBool(mirorelContext.GetInput("recurse"));
            // The wildcard test uses the mapped, round-tripped path, but the split below works on
            // the raw path input.
            if ((path.IndexOf('*') != -1) || (path.IndexOf('?') != -1)) {
                if (mask == null || mask.Equals("*")) {
                    String temp = mirorelContext.GetInput("path");
                    //If source is a wildcard, get the parent and set it as the root of the file structure.
                    if (temp.EndsWith(PathSeparatorHolder.q())) {
                        temp = StringHelper.S(temp, 0, (temp.Length - 1));
                    }
                    // Without a separator there is no parent to list, so the operation fails.
                    // Otherwise StringHelper.S up to the last separator is mapped again through
                    // MapPath as the new root, and StringHelper.S from the following index becomes
                    // the mask.
                    int lastIndex = temp.LastIndexOf(PathSeparatorHolder.q());
                    if (lastIndex != -1) {
                        path = mirorelContext.MapPath(StringHelper.S(temp, 0, lastIndex));
                        mask = StringHelper.S(temp, lastIndex + 1);
                    }
                    else {
                        FileOpsHelper.ThrowError("Can\'t find parent path and mask");
                    }
                }
                else {
                    FileOpsHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            try {
                // The path must exist and Ge must return dir for it; both checks throw before any
                // listing starts.
                if (!(fileService.GI(path, ""))) {
                    FileOpsHelper.ThrowError("The source path \"" + path + "\" specified does not exist.");
                }
                else {
                    if (!(fileService.Ge(path, "").Equals("dir"))) {
                        FileOpsHelper.ThrowError("The source path \"" + path + "\" specified is not a valid directory.");
                    }
                }
                this.ListEntries(path, fileService);
            }
            catch (System.IO.IOException e) {
                FileOpsHelper.ThrowFileError(e, "Unable to list directory \"" + path + "\". Error: " + FileOpsHelper.GetErrorMessage(e) + ".");
            }
        }
        
        public void FireItem(MelmeTro.MIRORELItem mirorelItem) {
        }
        
        /// <summary>
        /// Entries at each level are output before recursion, files first and then directories, so
        /// items arrive in pre-order. The subdirectory list for recursion is requested with mask *,
        /// so recursion also reaches directories the mask excludes.
        /// </summary>
        private void ListEntries(string path, IFileService fileService) {
            //List rows for the given fileordir
            if (listFiles) {
                this.OutputEntries(fileService.Td(path, mask, "file"));
            }
            if (listDirs) {
                this.OutputEntries(fileService.Td(path, mask, "dir"));
            }
            if (recurse) {
                //Get all directories
                FileEntry[] dirs = fileService.Td(path, "*", "dir");
                // A null listing is skipped here and in OutputEntries alike.
                if (dirs != null) {
                    for (int i = 0; i < dirs.Length; ++i) {
                        FileEntry entry = dirs[i];
                        ListEntries(entry.N, fileService);
                    }
                }
            }
        }
        
        private void OutputEntries(FileEntry[] entries) {
            if (entries == null) {
                return;
            }
            for (int i = 0; i < entries.Length; ++i) {
                //set all the outputs for the entries
                context.SetOutput("name", entries[i].B);
                context.SetOutput("fullname", entries[i].N);
                string extension = "";
                // The extension is StringHelper.S of the name from the last dot's index; a name
                // with no dot gives an empty extension.
                int index = entries[i].B.LastIndexOf('.');
                if (index >= 0) {
                    extension = StringHelper.S(entries[i].B, index);
                }
                context.SetOutput("extension", extension);
                context.SetOutput("ctime", entries[i].I);
                context.SetOutput("atime", entries[i].q);
                context.SetOutput("mtime", entries[i].K);
                context.SetOutput("attributes", entries[i].a);
                // Size is the entry's Q value for files and 0 for any other entry type.
                context.SetOutput("size", entries[i].V.Equals("file") ? ("" + entries[i].Q) : "0");
                context.SetOutput("isdir", entries[i].V.Equals("dir") ? "true" : "false");
                context.SetOutput("rss:guid", entries[i].N + "-" + entries[i].n);
                context.PushItem(entries[i].N, entries[i].B + (entries[i].V.Equals("dir") ? " (directory)" : " (file)"));
            }
        }
        
        /// <summary>
        /// Starts true and is only cleared in Exec, from the fileordir input.
        /// </summary>
        private bool listFiles = true;
        
        /// <summary>
        /// Starts true and is only cleared in Exec, from the fileordir input.
        /// </summary>
        private bool listDirs = true;
        
        /// <summary>
        /// Default mask, used until Exec overwrites it with the mask input, which may be null.
        /// </summary>
        private string mask = "*";
    }
}
