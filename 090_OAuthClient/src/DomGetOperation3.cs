/*
 * Reads values from an opened XML reader handle into output items, one output column per map:*
 * input whose value is an XPath relative to each root path. Repeatelement inputs are expanded into
 * node paths with XmlHandles.SelectNodePaths, and without them a single empty root is used. In
 * ITEM repeat mode each root path yields its own pushed item; otherwise all values go into one
 * item at index j.
 */
using MelmeTro;
using System;

namespace OAuthClient {
    internal class DomGetOperation3 : MIRORELOperation {
        public string Info() {
            return "";
        }

        public void Exec(MIRORELContext context) {
            IXPathSource handle = XmlHandles.GetReaderHandle(context, context.GetInput("handle"));
            var mappings = StringUtil2.Ek(context.GetInputItem(), "map:*");
            // Fails when mappings.c() returns 0, since no output column would be produced.
            if (mappings.c() == 0) {
                throw new MIRORELException("DOMGet", "At least one entry for map:* required by DOMGet operation");
            }
            ItemQueue<string> paths = new ItemQueue<string>();
            if (context.GetInputCount("repeatelement") > 0) {
                for (var i = 0; i < context.GetInputCount("repeatelement"); i++) {
                    var repeatElement = StringUtil2.kq(context.GetInput("repeatelement", i), "");
                    // A repeatelement input that passes the Tk check adds the empty root, so the
                    // mappings are evaluated as given.
                    if (StringUtil2.Tk(repeatElement)) {
                        paths.Add("");
                    } else {
                        paths.M(XmlHandles.SelectNodePaths(handle, repeatElement));
                    }
                }
            } else {
                paths.Add("");
            }
            var itemMode = StringUtil2.kC(StringUtil2.kq(context.GetInput("repeatmode"), "ITEM"), "ITEM");

            for (var j = 0; j < paths.H(); j++) {
                var rootPath = paths.P(j);
                // Ensures a single separator; for example, root a/b with mapping c evaluates
                // a/b/c.
                if (!StringUtil2.Tk(rootPath) && !rootPath.EndsWith ("/"))
                    rootPath += "/";

                var outcols = mappings.E();
                while (outcols.nwb()) {
                    var outcol = (string)outcols.nwm();
                    string fullPath = (string)mappings.k(outcol);
                    string tmpvalue = XmlHandles.EvaluateXPath(handle, rootPath + fullPath);
                    if (itemMode) {
                        if (tmpvalue != null) {
                            context.SetOutput(outcol, tmpvalue);
                        }
                    } else {
                        // Outside item mode, null results are written as empty strings so every
                        // index j holds a value.
                        context.SetOutput(outcol, tmpvalue == null ? "" : tmpvalue, j);
                    }
                }
                if (itemMode) {
                    context.PushItem();
                }
            }
            if (!itemMode) {
                context.PushItem();
            }
        }
    }
}
