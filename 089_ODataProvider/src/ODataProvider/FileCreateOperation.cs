/*
 * Writes text data to a file through the file service. It builds the path from the inputs,
 * validates the name that DF returns, converts the data to bytes in the requested encoding, and
 * opens a stream whose flags come from the mode and force inputs. The bytes are written with OUY
 * before OUV is called. On success the file path, a timestamp and a log line are reported on the
 * context.
 */
using System;
using System.Data;
using System.IO;
using System.Resources;

namespace ODataProvider {
  internal class FileCreateOperation : CommandBase {
    #region Private Instance Fields

    /// <summary>
    /// Parsed from the force input in Execute; it only adds the "f" flag.
    /// </summary>
    private bool force;

    #endregion

    #region Public Instance Methods

    public String GetDescription() {
      return "<mirorel:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></mirorel:info>";
    }

    public void Execute(IStreamContext context) {
      string file;
      FileService service;
      String fileName, data, mode, encoding;
      bool truncate;
      String flags;
      try {
        file = FileOperationHelper.ReencodeText(context.pz(context.pp("file")), "utf-8");
      } catch (Exception ex) {
        throw new ConnectorException("file:create", FileOperationHelper.GetExceptionMessage(ex));
      }
      service = (LocalFileService)context.Dr("file.service");
      try {
        // DF is run on the full path. An IOException from it is reported under the "file:create"
        // code before any validation.
        fileName = service.DF(file);
      } catch (IOException ex) {
        throw new ConnectorException("file:create", FileOperationHelper.GetExceptionMessage(ex));
      }
      force = ValueParser.ParseBool(context.pp("force"));
      // A null, empty or "." name returned by DF is rejected before anything is written.
      if (fileName == null || fileName.Equals("") || fileName.Equals(".")) {
        FileOperationHelper.ThrowFileError("The file name specified \"" + fileName + "\" is not a valid file name.");
      }
      data = context.pp("data");
      mode = context.pp("mode");
      // A missing encoding input falls back to the documented default, UTF-8.
      encoding = (context.pp("encoding") ?? "UTF-8").ToUpper();
      if (mode == null) {
        mode = "";
      }
      // Worked values: "append" with force gives flags "w+f" and truncate false. "truncate"
      // without force gives "w" and truncate true. Any other mode, including a missing one, gives
      // "w" with truncate false.
      truncate = false;
      if (mode.Equals("truncate")) {
        truncate = true;
      }
      int append = mode.Equals("append") ? 1 : 0;
      flags = "w";
      if (append != 0) {
        flags += "+";
      }
      if (force) {
        flags += "f";
      }
      try {
        // Only IOException is caught here. An unknown encoding name or a null data input makes
        // GetEncoding or GetBytes throw ArgumentException-derived errors, which leave this method
        // unchanged.
        byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        IRequestBody stream = (IRequestBody)service.MT(file, flags, truncate);
        stream.OUY(bytes);
        stream.OUV();
      } catch (IOException ex) {
        String message = FileOperationHelper.GetExceptionMessage(ex);
        FileOperationHelper.ThrowFileError("Unable to write data to \"" + file + "\". Error: " + message + ".");
      }
      context.hz("file", file);
      // The output timestamp and the one in the log message come from two separate calls.
      context.hz("cdate", FileOperationHelper.GetCurrentTimestamp());
      context.La("File creation.", "File \"" + file + "\" was created on " + FileOperationHelper.GetCurrentTimestamp() + ".");
    }

    #endregion
  }
}
