/*
 * Opens a JSON handle and outputs it. A uri input opens it in read mode; otherwise the text input
 * is passed in write mode. The handle is set as output and pushed as one item.
 */
using MelmeTro;

namespace OAuthClient {
    internal class OpenOperation2 : MIRORELOperation {
        public string Info() {
            return "";
        }

        public void Exec(MIRORELContext context) {
            var uri = context.GetInput("uri");
            var text = context.GetInput("text");
            string handle = null;

            if (StringUtil2.Tk(uri) && StringUtil2.Tk(text)) {
                throw new MIRORELException("Open", "URI or Text must be supplied.");
            }
            
            // The uri wins when both uri and text are given.
            if (!StringUtil2.Tk(uri)) {
               handle = JsonHandles.OpenHandle(context, JsonHandles.MODE_READ, uri);
            }else if (!StringUtil2.Tk(text)) {
                handle = JsonHandles.OpenHandle(context, JsonHandles.MODE_WRITE, text);
            }

            context.SetOutput("handle", handle);
            context.PushItem();
        }
    }
}
