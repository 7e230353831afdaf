// EventHost.j, the request values put into a script run's input item, like its readable twin, 087's
// RequestHost.PopulateInput (088's ContextBinder.a at the same place of its EngineContext): the "_input" item is
// emptied, then a text value becomes the attribute of its name, each text of a list a value of "name#", and a stream
// an object "stream:name" of the run. 087 also encodes a name that is not an item name and then reads the "@"
// commands among the values (ProcessInputParameters: output formats, @info, @x-http-method into the run's meta
// item); of these, @x-http-method (EntityProvider's GET, POST, MERGE, DELETE or GETDELETED) is put on the meta item
// as 087 puts it when the meta's method is none, post or get (RequestContext.cs:547-562), under the name
// that 087's ProcessInputParameters reads that method by and its ScriptBlock filters the nested method scripts by
// (GetValue(""), symbols.ScriptBlock.cs:241; a hidden name, not decoded): without it every method block of a script
// ran; the rest waits on the interpreter.
using System.Collections;
using System.IO;

namespace ODataProvider {
    internal sealed partial class EventHost {
        public static void j(RequestContext context, ArgumentList values) {
            ODataEntryDocument input = context.GetOrCreateInput("_input");
            input.OUk("*");
            if (values == null) {
                return;
            }
            foreach (var entry in values) {
                string key = (string)entry.Key;
                object value = entry.Value;
                if (value is string) {
                    input.Add(key, (string)value);
                }
                else if (value is IList) {
                    foreach (object element in (IList)value) {
                        input.Add(key + "#", (string)element);
                    }
                }
                else if (value is Stream) {
                    context.N("stream:" + key, value);
                }
            }
            string method = context.GetCurrentData().Entry.Dq(""), requested = values["@x-http-method"] as string;
            if (requested != null && (method == null || method == "post" || method == "get")) context.GetCurrentData().Entry.Lc("", requested.ToLower());
        }
    }
}
