/*
 * Runs an XPath search and pushes one output item for each matching node, with the node's path in
 * the "xpath" output. With a handle input, paths come from the reader behind that handle and
 * nothing else changes. Otherwise the "_xml" context object is reused, or a temporary handle is
 * opened from the uri or text input. Before each push the reader is moved to the match with OU.
 * After the pushes, "_xml" is set back to its earlier value and any handle held here is closed.
 */
using MelmeTro;

namespace OAuthClient
{
    internal class DomSearchOperation4 : MIRORELOperation
    {
        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            string handle = context.GetInput("handle");
            string xpath = context.GetInput("xpath");

            // The xpath check comes first, so neither route runs without a search expression.
            if (StringUtil2.Tk(xpath))
            {
                throw new MIRORELException("DOMSearch", "XPath required by DOMSearch operation");
            }

            if (!StringUtil2.Tk(handle))
            {
                // This route never moves a reader or touches "_xml". It only reports the matching
                // paths in order.
                ItemQueue<string> paths = XmlHandles.SelectNodePaths(XmlHandles.GetReaderHandle(context, handle), xpath);
                int n = 0;
                while (n < paths.H())
                {
                    context.SetOutput("xpath", paths.P(n));
                    context.PushItem();
                    n++;
                }
            }
            else
            {
                object xml = context.GetObject("_xml");
                IXPathSource xdoc = (IXPathSource)xml;

                string uri = context.GetInput("uri");
                string text = context.GetInput("text");

                if (!StringUtil2.Tk(uri))
                {
                    // The loaded document is kept when zR accepts this uri. Otherwise a new handle
                    // is made with kind 1, the same kind XmlOpenOperation uses for a READ uri, and
                    // its reader replaces xdoc.
                    if (xdoc == null || !xdoc.zR(uri))
                    {
                        handle = XmlHandles.CreateHandle(1, uri, context.GetInput("schemafile"), context);
                        xdoc = XmlHandles.GetReaderHandle(context, handle);
                    }
                }
                else if (!StringUtil2.Tk(text))
                {
                    if (xdoc == null || !xdoc.zR(text))
                    {
                        // Kind 3 is the kind XmlOpenOperation uses for text input.
                        handle = XmlHandles.CreateHandle(3, text, context.GetInput("schemafile"), context);
                        xdoc = XmlHandles.GetReaderHandle(context, handle);
                    }
                }
                else if (xdoc == null)
                {
                    throw new MIRORELException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
                }

                try
                {
                    // Without a handle, the search is relative to the position dC gives on the
                    // existing document. With a handle, the root "/" is the base. After each push
                    // the reader goes back to the base, so every relative match starts from the
                    // same place. A null base skips this repositioning.
                    string pushXpath = handle == null ? xdoc.dC() : "/";

                    ItemQueue<string> paths = XmlHandles.SelectNodePaths(xdoc, CombinePaths(pushXpath, xpath));

                    // "_xml" points at the searched document only while items are pushed. The
                    // inner finally puts the saved object back even if a push throws.
                    context.SetObject("_xml", xdoc);

                    try
                    {
                        for (int i = 0; i < paths.H(); i++)
                        {
                            xdoc.OU(paths.P(i));
                            context.SetOutput("xpath", paths.P(i));
                            context.PushItem();
                            if (pushXpath != null)
                            {
                                xdoc.OU(pushXpath);
                            }
                        }
                    }
                    finally
                    {
                        if (pushXpath != null)
                        {
                            xdoc.OU(pushXpath);
                        }
                        context.SetObject("_xml", xml);
                    }
                }
                finally
                {
                    if (handle != null)
                    {
                        XmlHandles.CloseHandle(handle);
                    }
                }
            }
        }

        /// <summary>
        /// Joins a base and a path with exactly one "/" between them. For example, "/a" with "b"
        /// gives "/a/b" and "/a/" with "b" gives "/a/b". A path starting with "/" replaces the
        /// base, so "/a" with "/c" gives "/c". If the Tk check holds for either argument, the other
        /// one is returned.
        /// </summary>
        private string CombinePaths(string basePath, string path)
        {
            if (StringUtil2.Tk(basePath))
            {
                return path;
            }
            if (StringUtil2.Tk(path))
            {
                return basePath;
            }
            if (path.StartsWith("/"))
            {
                return path;
            }
            if (!basePath.EndsWith("/"))
            {
                return "" + basePath + "/" + path;
            }
            return "" + basePath + path;
        }
    }
}
