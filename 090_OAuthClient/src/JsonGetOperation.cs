/*
 * Turns a JSON response into pushed output rows. Exec turns many inputs into a JsonItemParser
 * configuration and runs the request. The parser calls SinkItems with batches of rows, each copied
 * into the output item and pushed, optionally with a running row counter and selected response
 * headers. Afterwards a parked error is thrown first, and then the mapped response status values
 * are checked. When parsedata is off, the request runs before any parser is configured.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient {
    internal class JsonGetOperation : RequestProcessor, MIRORELOperation, IItemReceiver {
        /// <summary>
        /// Kept for SinkItems, which is called back without a context argument.
        /// </summary>
        internal MIRORELContext context;
        internal bool pushRowsNext;
        internal bool hasResponseHeaders;
        /// <summary>
        /// Running count across all batches, used for rows@next.
        /// </summary>
        internal int rowCount;
        public string Info() {
            return "";
        }

        public void Exec(MIRORELContext context) {
            this.context = context;

            if(!StringUtil2.kd(context.GetInput("parsedata"), true)) {
                ProcessRequest(context);
                return;
                // if we're not processing the response data
                // then we're done at this point, we don't need
                // to do anything else
            }

            hasResponseHeaders = (context.GetInputCount("pushresponseheader") > 0);
            pushRowsNext = StringUtil2.kd(context.GetInput("pushrowsnext"), false);

            Consumer = new JsonItemParser(context);
            Consumer.SetItemSink(this);
            Consumer.SetSkipCount(StringUtil2.kW(context.GetInput("pagesize"), 1000));
            Consumer.SetUseVectorItems(StringUtil2.kd(context
                .GetInput("usevectoritems"), false));
            Consumer.SetKeyPrefix(StringUtil2.kq(context.GetInput("pushprefix"),
                     ""));
            Consumer.SetRepeatOrder(StringUtil2.kd(context.GetInput("pushrepeatelementorder"),false));
            Consumer.SetSeparatorChar(StringUtil2.kq(context
                .GetInput("pathdelimiter"), "_").ToCharArray()[0]);

            Consumer.SetElementName(
                StringUtil2.kd(context.GetInput("pushrepeatelementname"), false),
                StringUtil2.kq(
                        context.GetInput("pushrepeatelementattrname"),
                        "json:repeatElementName"));
            Consumer.SetFlattenArrays(
                            StringUtil2.kd(context.GetInput("pushrowifmissingsubrepeat"), true));

            var elementmap = new HeaderCollection();
            // Each pair of path and name inputs must have equal counts; a mismatch throws before
            // the request is made.
            if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname")) {
                throw new MIRORELException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
            }
            for(var i = 0; i < context.GetInputItem().GetAttrCount("elementmappath"); i++) {
                // Each path maps to the name at the same index, and this map later also receives
                // the response status paths.
                elementmap.t(context.GetInput("elementmappath", i), context.GetInput("elementmapname", i));
            }
            var elementArrayMap = new HeaderCollection();
            if (context.GetInputCount("elementarraymappath") != context.GetInputCount("elementarraymapname")) {
                throw new MIRORELException("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
            }
            for (var i = 0; i < context.GetInputCount("elementarraymappath"); i++) {
                elementArrayMap.t(context.GetInput("elementarraymappath", i), context.GetInput("elementarraymapname", i));
            }
            Consumer.SetNameMap(elementArrayMap);
            Consumer.SetNestingLevel(StringUtil2.kW(context.GetInput("flattenrepeatelementdepth"), -1));

            var aggregatecol = new HeaderCollection();
            if (context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename")) {
                throw new MIRORELException("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
            }
            for(var i = 0; i < context.GetInputCount("aggregatepath"); i++) {
                aggregatecol.t(context.GetInput("aggregatepath", i), context.GetInput("aggregatename", i));
            }
            Consumer.SetValueMap(aggregatecol);
            Consumer.SetFormat(StringUtil2.kq(context.GetInput("aggregateformat"), JsonItemParser.JsonFormat));

            var delimitedcol = new HeaderCollection();
            if (context.GetInputCount("delimitedpath") != context.GetInputCount("delimitedname")) {
                throw new MIRORELException("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
            }
            for(var i = 0; i < context.GetInputCount("delimitedpath"); i++) {
                delimitedcol.t(context.GetInput("delimitedpath", i), context.GetInput("delimitedname", i));
            }
            Consumer.SetLinkMap(delimitedcol);
            Consumer.SetSeparator(StringUtil2.kq(context.GetInput("fielddelimiter"), ","));
            Consumer.SetMaxDepth(StringUtil2.kW(context.GetInput("maxarraydepth"), -1));

            Consumer.SetIndexBase(StringUtil2.kd(context.GetInput("includezeroindexes"), false));

            // Each status xpath is keyed by its own value and mapped to a fixed name, so the
            // checks after the request can look it up by that name.
            if(!(StringUtil2.Tk(context.GetInput("resultcodexpath"))))
                elementmap.t(context.GetInput("resultcodexpath"), "resultcodexpath");

            if(!(StringUtil2.Tk(context.GetInput("resultsuccesscode"))))
                elementmap.t(context.GetInput("resultsuccesscode"),"resultsuccesscode");

            if(!(StringUtil2.Tk(context.GetInput("errormsgxpath"))))
                elementmap.t(context.GetInput("errormsgxpath"), "errormsgxpath");

            // Detail mappings
            var paths = new ItemList<string>();
            for(var i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++) {
                paths.Add(context.GetInput("repeatelement", i));
            }
            var subpaths = new ItemList<string>();
            for (var i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++) {
                subpaths.Add(context.GetInput("subrepeatelement", i));
            }
            Consumer.AddRepeatPaths(subpaths);
            Consumer.SetKeepAttributes(StringUtil2.kd(context.GetInput("indexparentnodes"), true));
            Consumer.SetDropPrefix(StringUtil2.kd(context.GetInput("trimstartingparentindexes"), false));

            Consumer.SetStrictPaths(StringUtil2.kd(context.GetInput("pushemptyarrayobjects"), false));
            Consumer.SetAutoSplit(StringUtil2.kd(context.GetInput("pushmissingarrayelements"), false));

            // Without a primitivecollectionmode input, PushEachEntry is used.
            if (!StringUtil2.Tk(context.GetInput("primitivecollectionmode")))
                Consumer.SetPushMode(context.GetInput("primitivecollectionmode"));
            else
                Consumer.SetPushMode(JsonItemParser.PushEachEntry);

            Consumer.ConfigureParser(elementmap, paths, StringUtil2.kd(context.GetInput("getallrepeatelementtags"), true));

            ProcessRequest(context);
            if (PendingError != null)
                throw PendingError;

            var resultMap = Consumer.GetRecordMap();
            if (resultMap.ContainsKey("resultcodexpath")) {
                // Compared with the resultsuccesscode input, ignoring case. An errormsgxpath entry
                // without a result code path throws its first value as the message.
                if(!resultMap.N("resultcodexpath").P(0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower())) {
                    throw new MIRORELException("JSONGetOps", resultMap.N("").P(0));
                }
            }else if(resultMap.ContainsKey("errormsgxpath")) {
                throw new MIRORELException("JSONGetOps",resultMap.N("").P(0));
            }
        }

        public void SinkContext(MIRORELContext context) {
        }

        public void SinkItems(ItemList<MIRORELItem> results) {
            using (var enumerator = results.a()) {
                while (enumerator.MoveNext()) {
                    var item2 = enumerator.Current;
                    ++rowCount;
                    if(pushRowsNext) {
                        // The counter is attached before the copy; for example, the third row
                        // overall gets TE(3) as rows@next.
                        item2.AppendAttr("rows@next", StringUtil2.TE(rowCount));
                    }
                    var Output1 = context.GetOutputItem();
                    Output1.UseVectorItem(StringUtil2.kd(context.GetInput("usevectoritems"), false));
                    // The output item is reused, so clearing it before the copy keeps attributes
                    // of the previous row from surviving.
                    Output1.ClearAttrs("*");
                    Output1.CopyFrom(item2);
                    // Each requested header name is lower-cased and written as header:name with
                    // the value N returns for it; nothing is added when HeaderHandler is null.
                    if(HeaderHandler != null && hasResponseHeaders) {
                        var smap = HeaderHandler.GetCapturedHeaders();
                        var headerCount = context.GetInputCount("pushresponseheader");
                        for (var i = 0; i < headerCount; ++i) {
                            var key = context.GetInput("pushresponseheader", i).ToLower();
                            Output1.SetAttr("header:" + key, smap.N(key));
                        }
                    }
                    // One output item is pushed per parsed row.
                    context.PushItem();
                }
            }
        }
    }

}
