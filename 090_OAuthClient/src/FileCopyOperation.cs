/*
 * Copies a single file or the contents of a directory through the file service, driven by the
 * source, destination, mask, force and recurse inputs. Exec resolves both paths, stores the
 * settings in fields shared with CopyFile and CopyDirectory, and chooses between a single-file
 * copy and a directory copy. A source containing * or ? is split into a root and a mask obtained
 * from the full source path, and it then always takes the directory-copy path. CopyDirectory
 * creates destination subdirectories and calls CopyFile for files matching the mask, recursing
 * only when recurse is true. Every copied file, and every directory CopyDirectory creates, sets
 * the source and destination outputs and pushes one item.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;
    
    internal class FileCopyOperation : MelmeTro.MIRORELOperation {
        /// <summary>
        /// Root of the copy; for a wildcard source this holds the part derived before the last
        /// separator, not the input string.
        /// </summary>
        internal string sourcePath;
        /// <summary>
        /// Mask compared against file names in CopyDirectory; a null value lets every file through.
        /// </summary>
        internal string fileMask;
        /// <summary>
        /// Set only when a non-wildcard source exists and Ge returns file for it; it selects the
        /// single-file branch.
        /// </summary>
        internal bool isSourceFile;
        /// <summary>
        /// From the force input; it lets CopyFile replace an existing file and lets Exec create a
        /// missing destination directory.
        /// </summary>
        internal bool forceOverwrite;
        /// <summary>
        /// When false, CopyDirectory copies only top-level files, though it still creates the
        /// immediate subdirectories.
        /// </summary>
        internal bool recurseCopy;
        /// <summary>
        /// Set at the start of Exec and read by CopyFile and CopyDirectory for outputs and items,
        /// so those methods rely on Exec having run.
        /// </summary>
        internal MelmeTro.MIRORELContext context;
        internal IFileService fileService;
        public string Info() {
            return "<mirorel:info desc=\'Copies a file or directory to the path specified.\'><ns prefix=\'file\' name=" +
                    "\'http://www.melmetro.com/ns?FileOps/2.0\'/><input name=force desc=\'If force is set to true" +
                    ", the operation will create missing directories.\' values=\'true,false\' def=\'true\'/><inp" +
                    "ut name=source desc=\'The name of the file to be copied.\' required=true/><input name=desti" +
                    "nation desc=\'The name of the file after copying.\' required=true/><input name=mask desc=\'The" +
                    " pattern that will be used to select the entries to be copied.\' default=\'*\'/><input name=re" +
                    "curse desc=\'Recursively copy files and directories. In this case the destination is assume" +
                    "d to be a directory.\' values=\'false,true\' defaul=\'false\'/><output name=source desc=\'The fu" +
                    "ll path of the source file.\'/><output name=destination desc=\'The full path of the destinati" +
                    "on file.\'/></mirorel:info>";
        }
        
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            this.context = mirorelContext;
            this.isSourceFile = false;
            this.forceOverwrite = MelmeTro.MIRORELUtils.GetAsBool(mirorelContext.GetInput("force"));
            this.recurseCopy = MelmeTro.MIRORELUtils.GetAsBool(mirorelContext.GetInput("recurse"));
            string sourcePath;
            string destinationPath;
            try {
                // Both paths go through MapPath and ReadTextFile's UTF-8 round trip; a failure in
                // either is reported under file:copy.
                sourcePath = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("source")), "utf-8");
                destinationPath = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("destination")), "utf-8");
            }
            catch (Exception e) {
                throw new MelmeTro.MIRORELException("file:copy", FileOpsHelper.GetErrorMessage(e));
            }
            this.fileMask = mirorelContext.GetInput("mask");
            IFileService fileService = ((IFileService)(mirorelContext.GetService("file.service")));
            this.fileService = fileService;
            // The comparison is an exact string match on the resolved paths.
            if (sourcePath.Equals(destinationPath)) {
                FileOpsHelper.ThrowError("The source path must be different from the destination.");
            }
            // A wildcard in the source path already supplies the mask, so a mask input other than
            // null or * is rejected.
            if ((sourcePath.IndexOf('*') != -1) || (sourcePath.IndexOf('?') != -1)) {
                if (this.fileMask == null || this.fileMask.Equals("*")) {
                    this.sourcePath = sourcePath;
                    String parentPath = this.sourcePath;
                    //If source is a wildcard, get the parent and set it as the root of the file structure.
                    int lastIndex = parentPath.LastIndexOf(PathSeparatorHolder.q());
                    if (lastIndex != -1) {
                        this.sourcePath = StringHelper.S(parentPath, 0, lastIndex);
                    }
                    try {
                        // The mask is what GetFileName returns for the full wildcard source held
                        // in the local variable, not for the shortened field.
                        this.fileMask = fileService.GetFileName(sourcePath);
                    }
                    catch (System.IO.IOException) {
                        throw new MIRORELException("file:copy", "Could not get source mask");
                    }
                }
                else {
                    FileOpsHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            else {
                this.sourcePath = sourcePath;
                try {
                    // GI returning false is turned into an IOException, so a missing source and an
                    // I/O failure end in the same does-not-exist message.
                    if (fileService.GI(this.sourcePath, "")) {
                        if (fileService.Ge(this.sourcePath, "").Equals("file")) {
                            this.isSourceFile = true;
                        }
                    }
                    else {
                        throw new System.IO.IOException();
                    }
                }
                catch (System.IO.IOException) {
                    FileOpsHelper.ThrowError("The source \"" + this.sourcePath + "\" specified in file copy does not exist.");
                }
            }
            // For a single file, the destination's parent is derived the same way as the wildcard
            // root and is created with Gp and the f option only when force is set.
            if (this.isSourceFile) {
                String destDir = destinationPath;
                int lastIndex = destDir.LastIndexOf(PathSeparatorHolder.q());
                if (lastIndex != -1) {
                    destDir = StringHelper.S(destDir, 0, lastIndex);
                }
                try {
                    if (!(fileService.GI(destDir, ""))) {
                        if (this.forceOverwrite) {
                            fileService.Gp(destDir, "f");
                        }
                        else {
                            FileOpsHelper.ThrowError("The destination directory \"" + destDir + "\" does not exist.");
                        }
                    }
                    // CopyFile receives the full destination path, so the file is written under
                    // that name rather than into a directory of that name.
                    this.CopyFile(this.sourcePath, destinationPath);
                }
                catch (System.IO.IOException e) {
                    FileOpsHelper.ThrowFileError(e, "Unable to copy file \"" + this.sourcePath + "\" to \"" + destinationPath + "\". Error: " + FileOpsHelper.GetErrorMessage(
                            e) + ".");
                }
            }
            else {
                try {
                    //if destinationPath is a wildcard it will need to point to a location
                    if ((fileService.Ge(destinationPath, "").Equals("file")) && (fileService.GI(destinationPath, ""))) {
                        FileOpsHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
                    }
                    // A missing destination directory is created only with force; otherwise the
                    // copy stops before the source is listed.
                    if (!(fileService.GI(destinationPath, ""))) {
                        if (this.forceOverwrite) {
                            fileService.Gp(destinationPath, "f");
                        }
                        else {
                            FileOpsHelper.ThrowError("The destination directory \"" + destinationPath + "\" does not exist.");
                        }
                    }
                    this.CopyDirectory(this.sourcePath, destinationPath);
                }
                catch (System.IO.IOException e) {
                    FileOpsHelper.ThrowFileError(e, "Unable to copy directory \"" + this.sourcePath + "\" to \"" + destinationPath + "\". Error: " + FileOpsHelper.GetErrorMessage(
                            e) + ".");
                }
            }
        }
        
        private void CopyFile(string source, string destination) {
            // Te is called with the f option in every case, so refusing an existing destination
            // file without force happens only here.
            if (fileService.GI(destination, "")) {
                if (fileService.Ge(destination, "").Equals("file")) {
                    if (!(forceOverwrite)) {
                        throw new System.IO.IOException("Cannot overwrite existing file " + destination);
                    }
                }
            }
            fileService.Te(source, destination, "f");
            context.SetOutput("source", source);
            context.SetOutput("destination", destination);
            // One item is pushed per file, keyed by its source path, and the source and
            // destination outputs are overwritten on each copy.
            context.PushItem(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileOpsHelper.GetTimestamp() + ".");
        }
        
        private void CopyDirectory(string source, string destination) {
            // Td is asked for all entry types with mask *, so filtering by fileMask happens in
            // this loop and not in the listing.
            FileEntry[] entries = fileService.Td(source, "*", "all");
            for (int i = 0; i < entries.Length; ++i) {
                FileEntry entry = entries[i];
                // Each entry's target is the destination combined with the entry's B value through
                // ResourceHelper.CombineWithNullBase.
                String newDestination = ResourceHelper.CombineWithNullBase(destination, entry.B);
                // A directory already present at the destination produces no output or item, but
                // it is still recursed into when recurseCopy is set.
                if (entry.V.Equals("dir")) {
                    if (!(fileService.GI(newDestination, ""))) {
                        // Create destination directory
                        fileService.Gp(newDestination, "f");
                        // copy source directory to destination
                        context.SetOutput("source", entry.N);
                        context.SetOutput("destination", newDestination);
                        context.PushItem(entry.N, "Directory \"" + entry.N + "\" was copied to \"" + newDestination + "\" on " +
                                FileOpsHelper.GetTimestamp() + ".");
                    }
                    // Recursive copy
                    if (recurseCopy) {
                        this.CopyDirectory(entry.N, newDestination);
                    }
                }
                else {
                    // Entries whose V is neither dir nor file are skipped.
                    if (entry.V.Equals("file")) {
                        // Files are filtered by a case-insensitive glob match with the mask
                        // (ResourceHelper.EqualsIgnoreCase), so a mask of "*" matches every file.
                        if ((this.fileMask == null) || (ResourceHelper.EqualsIgnoreCase(entry.B, this.fileMask))) {
                            this.CopyFile(entry.N, newDestination);
                        }
                    }
                }
            }
        }
    }
}
