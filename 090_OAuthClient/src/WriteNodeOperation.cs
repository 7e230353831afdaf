/*
 * Writes one node to an XML writer handle. The "type" input is uppercased and mapped to a node
 * code from 1 to 7, and every "name", "value" and "namespace" input value is gathered in order.
 * The three lists and the code go to XmlHandles.WriteNodes in a single call.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class WriteNodeOperation : MIRORELOperation
    {
        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            XmlWriterHandle document = XmlHandles.GetWriterHandle(context, context.GetInput("handle"));

            try
            {
                // ELEMENT is passed to kq as the fallback before uppercasing, and it maps to code
                // 1.
                string writeType = StringUtil2.kq(context.GetInput("type"), "ELEMENT").ToUpper();
                int nodeType = -1;
                if (writeType.Equals("ELEMENT"))
                {
                    nodeType = 1;
                }
                else if (writeType.Equals("ENDELEMENT"))
                {
                    nodeType = 2;
                }
                else if (writeType.Equals("ATTRIBUTE"))
                {
                    nodeType = 3;
                }
                else if (writeType.Equals("STRING"))
                {
                    nodeType = 4;
                }
                else if (writeType.Equals("EVDEFEN"))
                {
                    nodeType = 5;
                }
                else if (writeType.Equals("COMMENT"))
                {
                    nodeType = 6;
                }
                else if (writeType.Equals("RAW"))
                {
                    nodeType = 7;
                }
                else
                {
                    // An unlisted type stops the operation before any node is written.
                    throw new TimeParseException("Unknown input type.");
                }

                // All values for each input name are kept in input order, so WriteNodes receives
                // positional lists; name i lines up with value i only if both were given the same
                // number of times.
                ItemQueue<string> names = new ItemQueue<string>();
                int count = context.GetInputCount("name");
                for (int i = 0; i < count; i++)
                {
                    names.Add(context.GetInput("name", i));
                }
                ItemQueue<string> values = new ItemQueue<string>();
                count = context.GetInputCount("value");
                for (int i = 0; i < count; i++)
                {
                    values.Add(context.GetInput("value", i));
                }
                ItemQueue<string> namespaces = new ItemQueue<string>();
                count = context.GetInputCount("namespace");
                for (int i = 0; i < count; i++)
                {
                    namespaces.Add(context.GetInput("namespace", i));
                }
                XmlHandles.WriteNodes(document, nodeType, names, values, namespaces);
            }
            finally
            {
                // The finally block runs even if the type is rejected or the write fails. V is
                // called on the writer only when the handle input passes the Tk check.
                if (document != null && StringUtil2.Tk(context.GetInput("handle")))
                {
                    document.V();
                }
            }
        }
    }
}
