/*
 * Writes the data input to a file through the file.service provider, choosing the open mode from
 * the mode and force inputs, and reports the path and a timestamp.
 */
using System;
using System.IO;
using System.Text;

namespace DataAccess {
    /*
     * Creates a text file and optionally writes to it.
     */
    class FileCreateOperation : CacheHandlerBase
    {
        private bool force;

        public string GetDescription()
        {
            return "<mirorel:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></mirorel:info>";
        }

        public void Execute(CacheContext context)
        {
            string fileName;
            IServiceLocator files;
            string name, data, mode, encoding;
            bool truncate;
            string openMode;
            try
            {
                fileName = FileOperationUtilities.ConvertEncoding(context.ResolvePath(context.GetInputValue("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ProviderException("file:create", FileOperationUtilities.GetErrorMessage(ex));
            }

            files = (FileSystemOpener)context.GetService("file.service");
            try
            {
                name = files.GetFileName(fileName);
            }
            catch (IOException ex)
            {
                throw new ProviderException("file:create", FileOperationUtilities.GetErrorMessage(ex));
            }

            this.force = ValueParser.ParseBool(context.GetInputValue("force"));
            // A null, empty or "." name part is rejected before anything is opened.
            if (name == null || name.Equals("") || name.Equals("."))
            {
                FileOperationUtilities.ThrowError("The file name specified \"" + name + "\" is not a valid file name.");
            }

            data = context.GetInputValue("data");
            mode = context.GetInputValue("mode");
            // A missing or empty encoding input defaults to UTF-8.
            encoding = StringUtil.II(context.GetInputValue("encoding"), "UTF-8").ToUpper();
            // A null mode becomes empty, which opens with plain w and no truncation.
            if (mode == null)
            {
                mode = "";
            }
            truncate = false;
            if (mode.Equals("truncate"))
            {
                truncate = true;
            }
            bool append = mode.Equals("append");
            // The open mode is built from the flags: append adds + and force adds f. So append
            // with force gives w+f, and truncate without force gives w with the truncate flag set.
            // Any other mode value behaves like the empty mode.
            openMode = "w";
            if (append)
            {
                openMode += "+";
            }
            if (this.force)
            {
                openMode += "f";
            }

            try
            {
                // The text is encoded before the stream is opened. An unknown encoding name or
                // null data makes Encoding throw an ArgumentException, which the IOException
                // handler below does not catch.
                byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                StreamWrapper stream = (StreamWrapper)files.OpenStream(fileName, openMode, truncate);
                stream.Write(bytes);
                stream.CloseStream();
            }
            catch (IOException ex)
            {
                string message = FileOperationUtilities.GetErrorMessage(ex);
                FileOperationUtilities.ThrowError("Unable to write data to \"" + fileName + "\". Error: " + message + ".");
            }

            // cdate is the time the write finished, not a value read from the file.
            context.SetOutputValue("file", fileName);
            context.SetOutputValue("cdate", FileOperationUtilities.GetCurrentTimestamp());
            context.WriteLog("File creation.", "File \"" + fileName + "\" was created on " + FileOperationUtilities.GetCurrentTimestamp() + ".");
        }
    }
}
