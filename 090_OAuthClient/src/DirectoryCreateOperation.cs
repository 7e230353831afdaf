/*
 * Creates a directory through the file service. The path input is mapped through the context and
 * passed through ReadTextFile's UTF-8 round trip. The path is then checked for null or empty and
 * handed to the file service's Gp method together with an options string, which gains the letter f
 * when the force input is true. On success the path and a timestamp become outputs and one item
 * describing the creation is pushed. Failures while resolving the path or inside Gp become
 * MIRORELException messages.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;
    
    internal class DirectoryCreateOperation : MelmeTro.MIRORELOperation {
        public string Info() {
            return "<mirorel:info desc=\'Creates the directory specified by the path.\'><ns prefix=\'file\' name=" +
                    "\'http://www.melmetro.com/ns?FileOps/2.0\'/><input name=force desc=\'If force is set to true" +
                    ", the operation will create missing directories.\' values=\'true,false\' def=\'true\'/><inp" +
                    "ut name=path desc=\'The path of the directory to be created.\' required=true/><output name=p" +
                    "ath desc=\'The directory created.\'/><output name=cdate desc=\'The create date of the directo" +
                    "ry.\'/></mirorel:info>";
        }
        
        public void Exec(MelmeTro.MIRORELContext mirorelContext) {
            string path;
            IFileService fileService = (IFileService)mirorelContext.GetService("file.service");
            try {
                // ReadTextFile encodes the mapped path to UTF-8 bytes and decodes them back with
                // the same encoding; any exception here is rethrown under the file:MakeDir name.
                path = FileOpsHelper.ReadTextFile(mirorelContext.MapPath(mirorelContext.GetInput("path")), "utf-8");
            }
            catch (Exception e) {
                throw new MelmeTro.MIRORELException("file:MakeDir", FileOpsHelper.GetErrorMessage(e));
            }
            string options = "";
            if (MelmeTro.MIRORELUtils.GetAsBool(mirorelContext.GetInput("force"))) {
                options = options + "f";
            }
            // This check runs before the file service is touched, so an empty path never reaches
            // Gp.
            if (path == null || path.Equals("")) {
                FileOpsHelper.ThrowError("Directory could not be created because invalid path was specified.");
            }
            try {
                fileService.Gp(path, options);
            }
            catch (System.IO.IOException e) {
                string msg = FileOpsHelper.GetErrorMessage(e);
                FileOpsHelper.ThrowError("Unable to create directory to \"" + path + "\". Error: " + msg + ".");
            }
            mirorelContext.SetOutput("path", path);
            mirorelContext.SetOutput("cdate", FileOpsHelper.GetTimestamp());
            mirorelContext.PushItem("Directory creation.", "Directory \"" + path + "\" was created on " + FileOpsHelper.GetTimestamp() + ".");
        }
    }
}
