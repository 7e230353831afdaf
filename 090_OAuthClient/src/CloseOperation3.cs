/*
 * Closes the handle named by the handle input through XmlHandles.CloseHandle, and throws a Close
 * MIRORELException first when the Tk check on that input passes.
 */
using MelmeTro;


namespace OAuthClient {
    internal class CloseOperation3 : MIRORELOperation {
        public string Info() {
            return "";
        }

        public void Exec(MIRORELContext context) {
            string handle = context.GetInput("handle");

            if (StringUtil2.Tk(handle)) {
                throw new MIRORELException("Close", "Handle required by Close operation");
            }
            
            XmlHandles.CloseHandle(handle);
        }
    }
}
