/*
 * Creates or writes a text file through a stream from the file service's OpenWrite. The file input
 * is mapped and UTF-8 round-tripped, then the name GetFileName returns for it is validated. The
 * data input is encoded with the requested encoding and written. The access mode string starts as
 * w, gains + for append mode and f when force is set, and a separate truncate flag is passed for
 * truncate mode. On success the file path and a timestamp are set as outputs and one item is
 * pushed.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;
    
    internal class FileCreateOperation : MelmeTro.MIRORELOperation {
        /// <summary>
        /// Read from the force input on each Exec call; it adds f to the access mode.
        /// </summary>
        private bool force;
        public string Info() {
            return "<mirorel:info desc=\'Creates a text file, and optionally writes to it.\'><ns prefix=\'file\' name" +
                    "=\'http://www.melmetro.com/ns?FileOps/2.0\'/><input name=force desc=\'If force is set to true, t" +
                    "he operation will create missing directories.\' values=\'true,false\' def=\'true\'/><input nam" +
                    "e=file desc=\'The name of the file to be created.\' required=true/><input name=data desc=\'The" +
                    " data to be written in the file.\' default=\'\'/><input name=mode desc=\'The mode of writing.\' v" +
                    "alues=\'truncate,append\' default=\'truncate\'/><input name=encoding desc=\'The encoding of the " +
                    "file.\' default=\'UTF-8\' /><output name=file desc=\'The full path of the file created.\'/><outpu" +
                    "t name=cdate desc=\'The creation date of the file.\'/></mirorel:info>";
        }
        
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            string file;
            try {
                file = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("file")), "utf-8");
            }
            catch (Exception e) {
                throw new MelmeTro.MIRORELException("file:create", FileOpsHelper.GetErrorMessage(e));
            }
            IFileService fileService = (IFileService)mirorelContext.GetService("file.service");
            String filePath;
            try {
                // The value GetFileName returns is used only for the validity check below; the
                // full path in file is what gets opened.
                filePath = fileService.GetFileName(file);
            }
            catch (System.IO.IOException e) {
                throw new MelmeTro.MIRORELException("file:create", FileOpsHelper.GetErrorMessage(e));
            }
            this.force = MelmeTro.MIRORELUtils.GetAsBool(mirorelContext.GetInput("force"));
            // Null, empty and . are rejected before any data is encoded or any file opened.
            if ((filePath == null) || (filePath.Equals("")) || (filePath.Equals("."))) {
                FileOpsHelper.ThrowError("The file name specified \"" + filePath + "\" is not a valid file name.");
            }
            string data = mirorelContext.GetInput("data");
            string mode = mirorelContext.GetInput("mode");
            // A missing encoding input falls back to the documented default, UTF-8.
            String encoding = (mirorelContext.GetInput("encoding") ?? "UTF-8").ToUpper();
            // A missing mode becomes empty, which matches neither truncate nor append, giving
            // access mode w with truncate false.
            if (mode == null) {
                mode = "";
            }
            bool truncate = false;
            if (mode.Equals("truncate")) {
                truncate = true;
            }
            bool append = mode.Equals("append");
            // Example: mode append with force true gives w+f and truncate false; mode truncate
            // without force gives w and truncate true.
            string accessMode = "w";
            if (append) {
                accessMode = accessMode + "+";
            }
            if (this.force) {
                accessMode = accessMode + "f";
            }
            try {
                // GetEncoding throws for an unknown encoding name, and GetBytes throws on null
                // data; neither is an IOException, so both escape the catch below unwrapped.
                byte[] b_data = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
                BinaryValue oo = (BinaryValue)fileService.OpenWrite(file, accessMode, truncate);
                oo.nyO(b_data);
                oo.nyK();
            }
            catch (System.IO.IOException e) {
                string msg = FileOpsHelper.GetErrorMessage(e);
                FileOpsHelper.ThrowError("Unable to write data to \"" + file + "\". Error: " + msg + ".");
            }
            mirorelContext.SetOutput("file", file);
            mirorelContext.SetOutput("cdate", FileOpsHelper.GetTimestamp());
            mirorelContext.PushItem("File creation.", "File \"" + file + "\" was created on " + FileOpsHelper.GetTimestamp() + ".");
        }
    }
}
