/*
 * Opens an XML handle and pushes its identifier in the "handle" output. The mode must be READ or
 * WRITE in any case, and it picks kind 1 or 2 for a uri. Text always uses kind 3, whatever the
 * mode. A uri is used first when both pass; if both uri and text satisfy the Tk check, the
 * operation throws.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class XmlOpenOperation : MIRORELOperation
    {
        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            string uri = context.GetInput("uri");
            string text = context.GetInput("text");

            string mode = StringUtil2.kq(context.GetInput("mode"), "READ").ToUpper();
            if (!mode.Equals("READ") && !mode.Equals("WRITE"))
            {
                throw new MIRORELException("Open", "Open requires Mode to be READ or WRITE");
            }

            string handle = null;
            if (StringUtil2.Tk(uri) && StringUtil2.Tk(text))
            {
                throw new MIRORELException("Open", "URI or Text must be supplied.");
            }

            if (!StringUtil2.Tk(uri))
            {
                // The uri input is read again here, so the value used is the one already checked
                // above.
                handle = XmlHandles.CreateHandle(mode.Equals("READ") ? 1 : 2, context.GetInput("uri"), context.GetInput("schemafile"), context);
            }
            else if (!StringUtil2.Tk(text))
            {
                handle = XmlHandles.CreateHandle(3, text, context.GetInput("schemafile"), context);
            }

            context.SetOutput("handle", handle);
            context.PushItem();
        }
    }
}
