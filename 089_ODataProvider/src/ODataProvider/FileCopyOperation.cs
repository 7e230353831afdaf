/*
 * Copies a single file, or the entries of a directory that match a pattern, from a source path to
 * a destination through the file service stored in the stream context. Execute reads the inputs
 * and fills the instance fields: response context, service, flags, source path and mask. It then
 * decides whether the source is one file or a directory or pattern, prepares the destination, and
 * calls CopyFile or CopyDirectory. Those private methods read only what Execute stored, so they
 * work only after Execute has assigned the fields. Each copied item is reported on the context as
 * a source/destination pair plus a log line.
 */
using System;
using System.IO;
using System.Resources;

namespace ODataProvider {
  internal class FileCopyOperation : CommandBase {
    #region Internal Instance Fields

    /// <summary>
    /// Where copying starts. For a wildcard source it is replaced by the text before the last
    /// separator, when the source contains one.
    /// </summary>
    internal string sourcePath;
    /// <summary>
    /// Pattern that CopyDirectory applies to file names. A null value lets every file through, and
    /// directories are never filtered by it.
    /// </summary>
    internal String sourceMask;
    /// <summary>
    /// Set only when a source without wildcards has kind "file" according to nr. It selects
    /// CopyFile over CopyDirectory.
    /// </summary>
    internal bool isFileSource;
    /// <summary>
    /// Parsed from the force input. It both permits the na call for a missing destination directory
    /// and permits replacing an existing file in CopyFile.
    /// </summary>
    internal bool overwriteAllowed;
    /// <summary>
    /// When false, CopyDirectory handles only the first level of the source.
    /// </summary>
    internal bool recurseDirectories;
    /// <summary>
    /// Kept so that CopyFile and CopyDirectory can report each copied item on the same context that
    /// Execute received.
    /// </summary>
    internal IStreamContext operationResponse;
    internal FileService fileService;

    #endregion

    #region Public Instance Methods

    public String GetDescription() {
      return "<mirorel:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></mirorel:info>";
    }

    public void Execute(IStreamContext context) {
      operationResponse = context;
      isFileSource = false;
      overwriteAllowed = ValueParser.ParseBool(context.pp("force"));
      recurseDirectories = ValueParser.ParseBool(context.pp("recurse"));
      String source, destination;
      FileService service;
      try {
        // Round-trips both paths through UTF-8. Any exception raised while reading or re-encoding
        // the inputs is reported under the "file:copy" code.
        source = FileOperationHelper.ReencodeText(context.pz(context.pp("source")), "utf-8");
        destination = FileOperationHelper.ReencodeText(context.pz(context.pp("destination")), "utf-8");
      } catch (Exception ex) {
        throw new ConnectorException("file:copy", FileOperationHelper.GetExceptionMessage(ex));
      }
      sourceMask = context.pp("mask");
      // The cast means a service of another type stored under this key fails with
      // InvalidCastException before any copying.
      service = (LocalFileService)context.Dr("file.service");
      fileService = service;
      // This is an exact ordinal comparison, so only character-identical paths are rejected here.
      if (source.Equals(destination)) {
        FileOperationHelper.ThrowFileError("The source path must be different from the destination.");
      }
      // A '*' or '?' anywhere in the source selects the pattern branch. No nO check is made on
      // this path, and isFileSource stays false, so the directory copy is used.
      if (source.IndexOf('*') != -1 || source.IndexOf('?') != -1) {
        // A mask input other than null or "*", combined with a pattern in the path, is rejected.
        // Otherwise the mask is replaced by what DF returns for the full source.
        if (sourceMask == null || sourceMask.Equals("*")) {
          sourcePath = source;
          String path = sourcePath;
          int index = path.LastIndexOf(ContentInspector.H());
          if (index != -1) {
            sourcePath = StringUtil2.d(path, 0, index);
          }
          try {
            sourceMask = service.DF(source);
          } catch (IOException) {
            throw new ConnectorException("file:copy", "Could not get source mask");
          }
        }
        else {
          FileOperationHelper.ThrowFileError("Mask cannot be repeated both as part of the source path and as an input attribute.");
        }
      }
      else {
        // A non-pattern source that nO rejects throws an IOException on purpose. The catch below
        // turns it into the "does not exist" error. Any kind other than "file" goes to the
        // directory copy.
        sourcePath = source;
        try {
          if (service.nO(sourcePath, "")) {
            if (service.nr(sourcePath, "").Equals("file")) {
              isFileSource = true;
            }
          }
          else
            throw new IOException();
        }
        catch (IOException) {
            FileOperationHelper.ThrowFileError("The source \"" + sourcePath + "\" specified in file copy does not exist.");
        }
      }
      if (isFileSource) {
        // With no separator in the destination, the whole destination string is treated as the
        // directory to check.
        String directory = destination;
        int index = directory.LastIndexOf(ContentInspector.H());
        if (index != -1) {
          directory = StringUtil2.d(directory, 0, index);
        }
        try {
          // A missing parent directory is passed to na only when force is set; without force the
          // copy stops before any file is touched.
          if (!(service.nO(directory, ""))) {
            if (overwriteAllowed) {
              service.na(directory, "f");
            }
            else {
              FileOperationHelper.ThrowFileError("The destination directory \"" + directory + "\" does not exist.");
            }
          }
          CopyFile(sourcePath, destination);
        } catch (IOException ex) {
          // An IOException from the service calls or from CopyFile's overwrite check ends up as a
          // ConnectorException that carries the original message.
          FileOperationHelper.ThrowWrappedError(ex, "Unable to copy file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileOperationHelper.GetExceptionMessage(ex) + ".");
        }
      }
      else {
        try {
          // A pattern or directory source cannot target a destination whose kind is "file" and
          // that nO accepts.
          if (service.nr(destination, "").Equals("file") && service.nO(destination, "")) {
            FileOperationHelper.ThrowFileError("The source specfied can be one or more files which cannot be copied to a single file.");
          }
          // For a directory copy the destination itself is the target directory, so it is what
          // gets passed to na when force is set.
          if (!(service.nO(destination, ""))) {
            if (overwriteAllowed) {
              service.na(destination, "f");
            }
            else {
              FileOperationHelper.ThrowFileError("The destination directory \"" + destination + "\" does not exist.");
            }
          }
          CopyDirectory(sourcePath, destination);
        } catch (IOException ex) {
          FileOperationHelper.ThrowWrappedError(ex, "Unable to copy directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileOperationHelper.GetExceptionMessage(ex) + ".");
        }
      }
    }

    #endregion

    #region Private Instance Methods

    /// <summary>
    /// Refuses to replace an existing destination of kind "file" unless force was set. Execute
    /// turns the thrown IOException into an "Unable to copy file" error. Each call adds one
    /// source/destination output pair, so a directory copy reports one pair per copied item.
    /// </summary>
    private void CopyFile(String source, string destination) {
      if (fileService.nO(destination, "") && fileService.nr(destination, "").Equals("file") && !overwriteAllowed) {
        throw new IOException("Cannot overwrite existing file " + destination);
      }
      fileService.Jp(source, destination, "f");
      operationResponse.hz("source", source);
      operationResponse.hz("destination", destination);
      operationResponse.La(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileOperationHelper.GetCurrentTimestamp() + ".");
    }

    private void CopyDirectory(String source, String destination) {
      // Lists one level with pattern "*" and kind "all". Each target path is built by
      // KeyFactory.nM from the destination and entry.a.
      FileEntry[] entries = fileService.JD(source, "*", "all");
      foreach (FileEntry entry in entries) {
        string target = KeyFactory.nM(destination, entry.a);
        if (entry.n.Equals("dir")) {
          // A subdirectory is passed to na and reported only when nO rejects its target, so
          // directories that already exist produce no output.
          if (!(fileService.nO(target, ""))) {
            fileService.na(target, "f");
            operationResponse.hz("source", entry.S);
            operationResponse.hz("destination", target);
            operationResponse.La(entry.S, "Directory \"" + entry.S + "\" was copied to \"" + target + "\" on " + FileOperationHelper.GetCurrentTimestamp() + ".");
          }
          // Without recurse, the na call and report for the subdirectory still happen; only the
          // descent into it is skipped.
          if (recurseDirectories) {
            CopyDirectory(entry.S, target);
          }
        }
        else if (entry.n.Equals("file")) {
          // The mask test is applied to entry.a. Entries whose n is neither "dir" nor "file" are
          // skipped.
          if (sourceMask == null || KeyFactory.nc(entry.a, sourceMask)) {
            CopyFile(entry.S, target);
          }
        }
      }
    }

    #endregion
  }
}
