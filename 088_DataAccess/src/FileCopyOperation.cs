/*
 * Copies one file, or the entries of a directory, between paths served by the file.service storage
 * provider. Execute resolves both paths and works out the source directory and the file mask,
 * taken either from a wildcard in the source or from the mask input. It then chooses between a
 * single-file copy and a directory copy, storing these choices in fields that CopyFile and
 * CopyDirectory read. The force input also gives permission to create missing destination
 * directories and to overwrite existing files. Each copied entry sets the source and destination
 * outputs and writes a log line.
 */
using System;
using System.IO;

namespace DataAccess {
    /*
     * Copies a file or directory.
     */
    class FileCopyOperation : CacheHandlerBase
    {
        /// <summary>
        /// After Execute runs, this holds the directory to copy from, or for a single file the file
        /// path itself.
        /// </summary>
        internal string sourceDirectory;
        /// <summary>
        /// Name pattern for files in directory copies; null means every file.
        /// </summary>
        internal string fileMask;
        internal bool isSingleFile;
        /// <summary>
        /// Taken from the force input; CopyFile refuses to replace an existing file without it.
        /// </summary>
        internal bool overwrite;
        /// <summary>
        /// When false, only the top level is copied, though its subdirectories are still created
        /// empty.
        /// </summary>
        internal bool recurse;
        /// <summary>
        /// Stored by Execute so the copy helpers can reach storage and write outputs and logs.
        /// </summary>
        internal CacheContext context;
        internal IStorageProvider fileService;

        public string GetDescription()
        {
            // Describes the operation's inputs and outputs; Execute reads the same names: force,
            // source, destination, mask and recurse.
            return "<mirorel:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></mirorel:info>";
        }

        public void Execute(CacheContext context)
        {
            this.context = context;
            isSingleFile = false;
            overwrite = ValueParser.ParseBool(context.GetInputValue("force"));
            recurse = ValueParser.ParseBool(context.GetInputValue("recurse"));
            string source, destination;
            IStorageProvider files;
            try
            {
                // Both paths are resolved and sent through a UTF-8 round trip; any failure is
                // reported under the file:copy code.
                source = FileOperationUtilities.ConvertEncoding(context.ResolvePath(context.GetInputValue("source")), "utf-8");
                destination = FileOperationUtilities.ConvertEncoding(context.ResolvePath(context.GetInputValue("destination")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ProviderException("file:copy", FileOperationUtilities.GetErrorMessage(ex));
            }

            fileMask = context.GetInputValue("mask");
            files = (FileSystemOpener)context.GetService("file.service");
            fileService = files;

            // Identical paths are rejected before any storage call; the comparison is exact and
            // case-sensitive.
            if (source.Equals(destination))
            {
                FileOperationUtilities.ThrowError("The source path must be different from the destination.");
            }

            if (source.IndexOf('*') != -1 || source.IndexOf('?') != -1)
            {
                if (fileMask == null || fileMask.Equals("*"))
                {
                    sourceDirectory = source;
                    string path = sourceDirectory;
                    int separator = path.LastIndexOf(ContentInspector.GetPathSeparator());
                    if (separator != -1)
                    {
                        sourceDirectory = StringSlicer.Substring(path, 0, separator);
                    }
                    try
                    {
                        fileMask = files.GetFileName(source);
                    }
                    catch (IOException)
                    {
                        throw new ProviderException("file:copy", "Could not get source mask");
                    }
                }
                else
                {
                    FileOperationUtilities.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            else
            {
                // Without a wildcard the source must exist. It is a single file only when the
                // provider reports its type as file; otherwise it is copied as a directory. A
                // missing source is turned into an IOException so the same handler reports it.
                sourceDirectory = source;
                try
                {
                    if (files.RecordExists(sourceDirectory, ""))
                    {
                        if (files.ReadValue(sourceDirectory, "").Equals("file"))
                        {
                            isSingleFile = true;
                        }
                    }
                    else
                    {
                        throw new IOException();
                    }
                }
                catch (IOException)
                {
                    FileOperationUtilities.ThrowError("The source \"" + sourceDirectory + "\" specified in file copy does not exist.");
                }
            }

            if (isSingleFile)
            {
                // For a single file the destination is a file path, so only its parent directory
                // (the text before the last separator) is checked, and it is created when force is
                // set.
                string directory = destination;
                int separator = directory.LastIndexOf(ContentInspector.GetPathSeparator());
                if (separator != -1)
                {
                    directory = StringSlicer.Substring(directory, 0, separator);
                }
                try
                {
                    if (!files.RecordExists(directory, ""))
                    {
                        if (overwrite)
                        {
                            files.UpdateRecord(directory, "f");
                        }
                        else
                        {
                            FileOperationUtilities.ThrowError("The destination directory \"" + directory + "\" does not exist.");
                        }
                    }
                    this.CopyFile(sourceDirectory, destination);
                }
                catch (IOException ex)
                {
                    FileOperationUtilities.ThrowWrappedError(ex, "Unable to copy file \"" + sourceDirectory + "\" to \"" + destination + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
                }
            }
            else
            {
                try
                {
                    // A directory source cannot be copied onto an existing file. The destination
                    // directory itself is created when force is set.
                    if (files.ReadValue(destination, "").Equals("file") && files.RecordExists(destination, ""))
                    {
                        FileOperationUtilities.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
                    }
                    if (!files.RecordExists(destination, ""))
                    {
                        if (overwrite)
                        {
                            files.UpdateRecord(destination, "f");
                        }
                        else
                        {
                            FileOperationUtilities.ThrowError("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }
                    CopyDirectory(sourceDirectory, destination);
                }
                catch (IOException ex)
                {
                    FileOperationUtilities.ThrowWrappedError(ex, "Unable to copy directory \"" + sourceDirectory + "\" to \"" + destination + "\". Error: " + FileOperationUtilities.GetErrorMessage(ex) + ".");
                }
            }
        }

        /// <summary>
        /// Copies through InsertRecord. An existing destination file is kept unless force was
        /// given, and the IOException raised then is wrapped by Execute with both paths.
        /// </summary>
        private void CopyFile(string source, string destination)
        {
            if (fileService.RecordExists(destination, "") && fileService.ReadValue(destination, "").Equals("file") && !overwrite)
            {
                throw new IOException("Cannot overwrite existing file " + destination);
            }
            fileService.InsertRecord(source, destination, "f");
            // The outputs hold only the latest copy, so after a directory copy they describe the
            // last file or directory copied.
            context.SetOutputValue("source", source);
            context.SetOutputValue("destination", destination);
            context.WriteLog(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
        }

        private void CopyDirectory(string source, string destination)
        {
            // Subdirectories are created in the target when absent; only then are the outputs and
            // log written. They are descended into only with recurse. Files are copied when they
            // match the mask, or always when the mask is null; with mask *.csv, a.txt is skipped.
            foreach (StoredRecord entry in fileService.FetchRecords(source, "*", "all"))
            {
                string target = AttributeKeys.CombinePath(destination, entry.Name);
                if (entry.Type.Equals("dir"))
                {
                    if (!fileService.RecordExists(target, ""))
                    {
                        fileService.UpdateRecord(target, "f");
                        context.SetOutputValue("source", entry.Path);
                        context.SetOutputValue("destination", target);
                        context.WriteLog(entry.Path, "Directory \"" + entry.Path + "\" was copied to \"" + target + "\" on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
                    }
                    if (recurse)
                    {
                        CopyDirectory(entry.Path, target);
                    }
                }
                else if (entry.Type.Equals("file"))
                {
                    if (fileMask == null || AttributeKeys.MatchesMask(entry.Name, fileMask))
                    {
                        this.CopyFile(entry.Path, target);
                    }
                }
            }
        }
    }
}
