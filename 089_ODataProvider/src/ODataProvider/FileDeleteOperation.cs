/*
 * Deletes a file or a whole directory tree through the file service. Execute requires nO to accept
 * the path, reads its kind with nr, and passes a "file" directly to Yz. For a "dir" it first
 * clears the contents depth-first through DeleteDirectoryContents and DeleteEntries, then passes
 * the directory itself to Yz. The context is kept in a field because the helpers fetch the service
 * and report every deleted entry through it. A kind other than "file" or "dir" deletes nothing and
 * reports nothing.
 */
using System;
using System.IO;

namespace ODataProvider {
  internal class FileDeleteOperation : CommandBase {
    #region Internal Instance Fields

    /// <summary>
    /// Set at the start of Execute; the helper methods depend on it for both the service and the
    /// outputs.
    /// </summary>
    internal IStreamContext operationContext;

    #endregion

    #region Public Instance Methods

    public String GetDescription() {
      return "<mirorel:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></mirorel:info>";
    }

    public void Execute(IStreamContext context) {
      operationContext = context;
      FileService service = (LocalFileService)context.Dr("file.service");
      String file, kind;
      try {
        file = FileOperationHelper.ReencodeText(context.pz(context.pp("file")), "utf-8");
      } catch (Exception ex) {
        throw new ConnectorException("file:delete", FileOperationHelper.GetExceptionMessage(ex));
      }
      kind = "";
      try {
        if (!(service.nO(file, ""))) {
          FileOperationHelper.ThrowFileError("The specified file or directory \"" + file + "\" could not be found.");
        }
        // kind starts as "" so the comparisons below never run on null when nr succeeds.
        kind = service.nr(file, "");
      } catch (IOException ex) {
        throw new ConnectorException("file:delte", FileOperationHelper.GetExceptionMessage(ex));
      }
      if (kind.Equals("file")) {
        try {
          service.Yz(file, "");
          context.hz("file", file);
          context.La("File delete.", "Deleted file \"" + file + "\".");
        } catch (IOException) {
          FileOperationHelper.ThrowFileError("The specified file \"" + file + "\" could not be deleted.");
        }
      }
      else if (kind.Equals("dir")) {
        // Contents go first, so the Yz call on the directory comes after every nested entry has
        // been handled.
        DeleteDirectoryContents(file);
        try {
          service.Yz(file, "");
          context.hz("file", file);
          context.La("Directory delete", "Deleted directory \"" + file + "\".");
        } catch (IOException) {
          FileOperationHelper.ThrowFileError("The specified directory \"" + file + "\" could not be deleted.");
        }
      }
    }

    #endregion

    #region Private Instance Methods

    /// <summary>
    /// Order matters. Files at this level go to DeleteEntries first, then each subdirectory is
    /// cleared recursively, then the subdirectories themselves are passed to DeleteEntries. The
    /// "dir" listing is fetched again after the recursion. An IOException from a listing stops the
    /// whole delete.
    /// </summary>
    private void DeleteDirectoryContents(String path) {
      FileService service = (LocalFileService)operationContext.Dr("file.service");
      try {
        DeleteEntries(service.JD(path, "*", "file"));
        foreach (FileEntry entry in service.JD(path, "*", "dir")) {
          DeleteDirectoryContents(entry.S);
        }
        DeleteEntries(service.JD(path, "*", "dir"));
      } catch (IOException ex) {
        throw new ConnectorException("file:delete", FileOperationHelper.GetExceptionMessage(ex));
      }
    }

    /// <summary>
    /// Each entry yields its own "file" output and log line. The first entry that fails stops the
    /// loop, and entries already handled stay deleted.
    /// </summary>
    private void DeleteEntries(FileEntry[] entries) {
      FileService service = (LocalFileService)operationContext.Dr("file.service");
      for (int i = 0; i < entries.Length; i++) {
        FileEntry entry = entries[i];
        bool isDirectory = entry.n.Equals("dir");
        try {
          service.Yz(entry.S, "");
          operationContext.hz("file", entry.S);
          operationContext.La(entry.S, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.S + "\".");
        } catch (IOException) {
          FileOperationHelper.ThrowFileError("The specified directory \"" + entry.S + "\" could not be deleted.");
        }
      }
    }

    #endregion
  }
}
