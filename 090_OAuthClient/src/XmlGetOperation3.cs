/*
 * Fetches one or more URIs and turns each XML response into output rows. XMLFormat XMLTABLE uses
 * an XmlStreamTable and XML uses a RelationalXmlBuilder; either handler gets this object as its
 * item sink. Exec reads and checks the inputs, configures the handler, then calls ExecuteRequest
 * for each URI. SinkContext takes each row given to the sink, adds result-code checks, paging,
 * header, cookie, resource, reflected and currency columns, and pushes it. With PushErrors,
 * per-URI failures go into ResultUris/ResultErrors instead of being thrown. With pageidcolumns,
 * the builder's indexes are restored from a StateStore and saved back to it.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class XmlGetOperation3 : DataGetOperationBase, MIRORELOperation, IContextReceiver
    {
        /// <summary>
        /// Set at the start of Exec. SinkContext and GetInputUris read it, so neither can run
        /// before Exec.
        /// </summary>
        internal MIRORELContext Context = null;

        /// <summary>
        /// Stays null unless currencyname inputs exist, in which case SinkContext rewrites each
        /// named column.
        /// </summary>
        internal ItemList<string> CurrencyNames = null;

        /// <summary>
        /// Parallel lists: ResultErrors[i] is the message for ResultUris[i]. Both are cleared
        /// before each parsed run.
        /// </summary>
        internal ItemList<string> ResultUris = new ItemList<string>();
        internal ItemList<string> ResultErrors = new ItemList<string>();

        internal bool PushNextRows;
        internal bool PushErrors;
        internal int Limit;
        internal bool IncludeResourceColumns;
        /// <summary>
        /// The URI being requested, set just before each ExecuteRequest and written into the
        /// resource column.
        /// </summary>
        internal string currentUri = null;
        /// <summary>
        /// Paired by index and added to every row. reflectedColumnIndexes is filled on the first
        /// row and used for all later rows.
        /// </summary>
        internal string[] reflectedNames = null;
        internal string[] reflectedValues = null;
        internal int[] reflectedColumnIndexes = null;
        internal string[] pushHeaders = null;
        internal string[] pushCookies;

        /// <summary>
        /// Kept between Exec calls. It is read from the uri inputs only while it is still null, so
        /// SetUris before Exec takes priority.
        /// </summary>
        internal ItemList<string> uris = null;
        /// <summary>
        /// Counts rows over all URIs and is never reset here. The first-row checks in SinkContext
        /// therefore apply only to the first row of the whole run.
        /// </summary>
        internal int rowCount = 0;

        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            Context = context;

            if (uris == null)
            {
                uris = GetInputUris();
            }

            // When kd of parsedata (fallback true) is false, only the first URI is requested, no
            // handler is configured and no per-URI error handling applies.
            if (!StringUtil2.kd(context.GetInput("parsedata"), true))
            {
                ExecuteRequest(context, uris.bf(0));
                return;
            }

            bool pageIdColumns = StringUtil2.kd(context.GetInput("pageidcolumns"), false);
            PushErrors = StringUtil2.kd(context.GetInput("pusherrorsinresultset"), false);
            IncludeResourceColumns = StringUtil2.kd(context.GetInput("includeresourcecolumns"), false);

            XmlIndexState savedIndexes = null;
            StateStore stateStore = null;
            // The saved indexes are read from the "statestore" context object under
            // "xmlsavedindexes". A non-null stateStore also triggers the save after the loop.
            if (pageIdColumns)
            {
                stateStore = (StateStore)context.GetObject("statestore");
                savedIndexes = (XmlIndexState)stateStore.nmz("xmlsavedindexes");
            }

            int headerCount = context.GetInputCount("pushresponseheader");
            if (headerCount > 0)
            {
                pushHeaders = new string[headerCount];
                for (int i = 0; i < headerCount; i++)
                {
                    // Header names are lowercased here, and "header:" plus the lowercased name
                    // becomes the column name. Cookie names below are kept as given.
                    string header = context.GetInput("pushresponseheader", i).ToLower();
                    pushHeaders[i] = header;
                }
            }

            int cookieCount = context.GetInputCount("pushresponsecookie");
            if (cookieCount > 0)
            {
                pushCookies = new string[cookieCount];
                for (int i = 0; i < cookieCount; i++)
                {
                    string cookie = context.GetInput("pushresponsecookie", i);
                    pushCookies[i] = cookie;
                }
            }

            PushNextRows = StringUtil2.kd(context.GetInput("pushrowsnext"), false);
            Limit = StringUtil2.kW(context.GetInput("Limit"), 0);

            int pageSize = StringUtil2.kW(context.GetInput("PageSize"), 1000);

            // A positive Limit below the page size replaces it. For example, Limit 50 with
            // PageSize 1000 gives 50, while Limit 0 leaves 1000.
            if (Limit > 0 && Limit < pageSize)
            {
                pageSize = Limit;
            }

            string parentTablePath = context.GetInput("parenttablepath");
            int collectionMode = XmlStream.DefaultValueMode;

            // Only PUSHEACHENTRY, in any case, selects DefaultAttributeMode; every other value
            // keeps DefaultValueMode. The mode goes to SetRowLimit or SetLimit below.
            if (StringUtil2.kq(context.GetInput("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
            {
                collectionMode = XmlStream.DefaultAttributeMode;
            }

            textEncoding = StringUtil2.kq(context.GetInput("decoding"), "NONE").ToUpper();
            // processAsText is true only when StringHelper.i(textEncoding, "NONE") holds.
            if (!StringHelper.i(textEncoding, "NONE"))
            {
                processAsText = false;
            }
            else
            {
                processAsText = true;
            }

            for (int i = 0; i < context.GetInputItem().GetAttrCount("currencyname"); i++)
            {
                // The list is created on the first name only, so with no currencyname inputs it
                // stays null and SinkContext skips that step.
                if (CurrencyNames == null)
                {
                    CurrencyNames = new ItemList<string>();
                }
                CurrencyNames.Add(context.GetInput("currencyname", i));
            }

            HeaderCollection elementMap = new HeaderCollection();
            // Paths and names pair by index, so unequal counts are rejected before any pair is
            // added.
            if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname"))
            {
                throw new MelmeTro.MIRORELException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
            }
            for (int i = 0; i < context.GetInputItem().GetAttrCount("elementmappath"); i++)
            {
                elementMap.t(context.GetInput("elementmappath", i), context.GetInput("elementmapname", i));
            }

            HeaderCollection aggregates = new HeaderCollection();
            if (context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename"))
            {
                throw new MelmeTro.MIRORELException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
            }
            for (int i = 0; i < context.GetInputItem().GetAttrCount("aggregatepath"); i++)
            {
                aggregates.t(context.GetInput("aggregatepath", i), context.GetInput("aggregatename", i));
            }

            // These three inputs join elementMap under fixed names. SinkContext looks for the
            // resultcodexpath and errormsgxpath names among the first row's keys.
            if (!StringUtil2.Tk(context.GetInput("resultcodexpath")))
            {
                elementMap.t(context.GetInput("resultcodexpath"), "resultcodexpath");
            }
            if (!StringUtil2.Tk(context.GetInput("resultsuccesscode")))
            {
                elementMap.t(context.GetInput("resultsuccesscode"), "resultsuccesscode");
            }
            if (!StringUtil2.Tk(context.GetInput("errormsgxpath")))
            {
                elementMap.t(context.GetInput("errormsgxpath"), "errormsgxpath");
            }

            // Names and values are copied into arrays here. SinkContext writes them into every
            // row.
            if (context.GetInputCount("reflectedelementname") > 0)
            {
                if (context.GetInputCount("reflectedelementname") != context.GetInputCount("reflectedelementvalue"))
                {
                    throw new MelmeTro.MIRORELException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
                }

                int reflectedCount = context.GetInputItem().GetAttrCount("reflectedelementname");
                reflectedNames = new string[reflectedCount];
                reflectedValues = new string[reflectedCount];
                for (int i = 0; i < reflectedCount; i += 1)
                {
                    reflectedNames[i] = context.GetInput("reflectedelementname", i);
                    reflectedValues[i] = context.GetInput("reflectedelementvalue", i);
                }
            }

            string xmlFormat = StringUtil2.kq(context.GetInput("XMLFormat"), "XML").ToUpper();

            // Only XML and XMLTABLE pass. XMLTABLE configures streamHandler, and XML configures
            // resultHandler.
            if (!xmlFormat.Equals("XML") && !xmlFormat.Equals("XMLTABLE"))
            {
                throw new MIRORELException("xmlStreamTableColumnsParser", "Invalid xmlFormat specified: " + xmlFormat);
            }
            if (xmlFormat.Equals("XMLTABLE"))
            {
                streamHandler = new XmlStreamTable(context);
                streamHandler.SetItemSink(this);

                streamHandler.SetColumnMap(elementMap);
                streamHandler.SetRowPath(context.GetInput("rowspath"));
                streamHandler.SetColumnNamePath(context.GetInput("columnnamepath"));
                streamHandler.SetColumnValuePath(context.GetInput("columnvaluepath"));
                streamHandler.SetRowLimit(collectionMode);
                streamHandler.SetStateFlag(false);
                streamHandler.AddBufferName(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
                streamHandler.SetRowCapacity(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
                streamHandler.SetStartRow(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));

                HeaderCollection rowColumnMap = new HeaderCollection();
                if (context.GetInputCount("rowcolumnmapname") != context.GetInputCount("rowcolumnmapalias"))
                {
                    throw new MelmeTro.MIRORELException("XMLGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
                }
                for (int i = 0; i < context.GetInputItem().GetAttrCount("rowcolumnmapname"); i++)
                {
                    rowColumnMap.t(context.GetInput("rowcolumnmapname", i), context.GetInput("rowcolumnmapalias", i));
                }
                streamHandler.SetNameMap(rowColumnMap);
                streamHandler.Open();
            }
            else
            {
                resultHandler = new RelationalXmlBuilder(context);
                resultHandler.SetItemSink(this);
                resultHandler.SetEmitValues(StringUtil2.kd(context.GetInput("getallrepeatelementtags"), false));
                resultHandler.SetWriteAttributes(StringUtil2.kd(context.GetInput("pushattributes"), false));
                resultHandler.SetRootName(StringUtil2.kq(context.GetInput("acceptcontenttype"), ""));
                resultHandler.SetAggregate(StringUtil2.kd(context.GetInput("identifyaggregates"), false));
                resultHandler.SetLimit(collectionMode);
                // Only the first character of the kq result (fallback ".") is passed as the path
                // delimiter.
                resultHandler.AppendChar(StringUtil2.kq(context.GetInput("pathdelimiter"), ".")[0]);
                resultHandler.AppendRaw(StringUtil2.kq(context.GetInput("valuedelimiter"), ","));
                resultHandler.AppendOutput(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
                resultHandler.SetCounter(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
                resultHandler.AdvanceCounter(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));

                resultHandler.SetOuterValue(StringUtil2.kd(context.GetInput("pushoutervaluerow"), false));
                resultHandler.SetForceEmpty(StringUtil2.kd(context.GetInput("selfclosingtagsasempty"), false));
                ((RelationalXmlBuilder)resultHandler).SetOutputMode(StringUtil2.kq(context.GetInput("datamodel"), ""));
                ((RelationalXmlBuilder)resultHandler).SetUseRepeatGroups(false);
                ((RelationalXmlBuilder)resultHandler).SetIncludeIds(StringUtil2.kd(context.GetInput("pushkeycolumn"), true));
                ((RelationalXmlBuilder)resultHandler).SetIdColumn(StringUtil2.kq(context.GetInput("keycolumnname"), ""));
                ((RelationalXmlBuilder)resultHandler).SetSeparator(StringUtil2.kq(context.GetInput("keycolumntabledelimiter"), ":"));
                ((RelationalXmlBuilder)resultHandler).SetBasePath(parentTablePath);

                // Applies index state saved by an earlier Exec through the SaveState call after
                // the URI loop.
                if (savedIndexes != null)
                {
                    ((RelationalXmlBuilder)resultHandler).RestoreState(savedIndexes.Indexes);
                }

                ItemList<string> repeatElements = new ItemList<string>();
                for (int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++)
                {
                    repeatElements.Add(context.GetInput("repeatelement", i));
                }
                resultHandler.SetPredicates(elementMap);
                resultHandler.SetAggregateFilters(aggregates);
                resultHandler.Configure(repeatElements);
            }

            this.ResultUris.Clear();
            this.ResultErrors.Clear();

            // With more than one URI, completeOnReturn is cleared. CompleteResult then runs once,
            // in the finally block, after every URI has been tried.
            int uriCount = uris.yC();

            if (uriCount > 1)
            {
                this.completeOnReturn = false;
            }

            try
            {
                for (int index = 0; index < uriCount; index += 1)
                {
                    // A URI whose request leaves rowCount unchanged is reported as having no
                    // results when PushErrors is on.
                    int previousRowCount = rowCount;
                    try
                    {
                        // FinishParsing runs before every request, including the first, on the
                        // relational builder only.
                        if (resultHandler != null)
                        {
                            resultHandler.FinishParsing();
                        }
                        currentUri = uris.bf(index);
                        ExecuteRequest(context, currentUri);
                        // With PushErrors, an error left in pendingError is recorded against this
                        // URI and cleared, so later URIs still run. Without PushErrors it stays
                        // set and is thrown after the loop.
                        if (PushErrors)
                        {
                            if (pendingError != null)
                            {
                                this.ResultUris.Add(currentUri);
                                this.ResultErrors.Add(pendingError.GetMessage());
                                pendingError = null;
                            }
                            else if (previousRowCount == rowCount)
                            {
                                this.ResultUris.Add(currentUri);
                                this.ResultErrors.Add("No results found in the file.  May be invalid XML or an incorrect XML document structure for the table.");
                            }
                        }
                    }
                    catch (MIRORELException ex)
                    {
                        // The recorded URI is read from the uri input at this index rather than
                        // from currentUri. The loop then moves on. Without PushErrors the
                        // exception leaves Exec after CompleteResult has run.
                        if (PushErrors)
                        {
                            this.ResultUris.Add(context.GetInput("uri", index));
                            this.ResultErrors.Add(ex.GetMessage());
                            pendingError = null;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            finally
            {
                CompleteResult();
            }

            // State is saved only when pageidcolumns fetched a StateStore and the relational
            // builder was used.
            if (stateStore != null && resultHandler != null)
            {
                savedIndexes = new XmlIndexState();
                savedIndexes.Indexes = ((RelationalXmlBuilder)resultHandler).SaveState();
                stateStore.fd("xmlsavedindexes", savedIndexes);
            }

            if (pendingError != null)
            {
                throw pendingError;
            }
        }

        /// <summary>
        /// Receives each row given to this sink and pushes it after adding the extra columns. For
        /// row 1, a resultcodexpath value that differs from resultsuccesscode (ignoring case), or
        /// an errormsgxpath column without a result code, throws with the errormsgxpath value.
        /// </summary>
        public void SinkContext(MIRORELContext context)
        {
            rowCount++;

            MIRORELItem item = Context.GetOutputItem();
            if (rowCount == 1)
            {
                if (item.GetKeyIndex().ContainsKey("resultcodexpath"))
                {
                    if (!item.GetAttr("resultcodexpath", 0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower()))
                    {
                        throw new MIRORELException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
                    }
                }
                else if (item.GetKeyIndex().ContainsKey("errormsgxpath"))
                {
                    throw new MIRORELException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
                }
            }

            // rows@next is built from TE of the running row count across all URIs.
            if (PushNextRows)
            {
                item.AppendAttr("rows@next", StringUtil2.TE(rowCount));
            }

            // Needs both requested header names and the base-class headerHandler; missing names
            // get whatever N returns.
            if (pushHeaders != null && headerHandler != null)
            {
                VariableDictionary<string, string> headers = headerHandler.S();
                foreach (string header in pushHeaders)
                {
                    item.SetAttr("header:" + header, headers.N(header));
                }
            }

            if (pushCookies != null && headerHandler != null)
            {
                VariableDictionary<string, string> cookies = headerHandler.l();
                foreach (string cookie in pushCookies)
                {
                    item.SetAttr("cookie:" + cookie, cookies.N(cookie));
                }
            }

            if (IncludeResourceColumns)
            {
                // The column name is "_ResourceURI" lowercased, giving "_resourceuri", and the
                // value is the URI being processed.
                item.SetAttr(XmlStreamTablesParser.ResourceUriColumn.ToLower(), currentUri);
            }

            if (reflectedValues != null)
            {
                // On the first row the reflected columns are set by name, and their positions are
                // taken from the normalized names. Later rows write by those positions, and
                // reflectedNames is released.
                if (rowCount == 1)
                {
                    reflectedColumnIndexes = new int[reflectedValues.Length];
                    for (int i = 0; i < reflectedNames.Length; i++)
                    {
                        item.SetAttr(reflectedNames[i], reflectedValues[i]);
                        reflectedColumnIndexes[i] = item.GetAttrIndex(ResourceHelper.ToNormalizedName(reflectedNames[i]));
                    }
                }
                else
                {
                    reflectedNames = null;
                    for (int i = 0; i < reflectedValues.Length; i++)
                    {
                        item.SetAttr(reflectedColumnIndexes[i], reflectedValues[i]);
                    }
                }
            }

            if (CurrencyNames != null)
            {
                foreach (string name in CurrencyNames)
                {
                    string value = item.GetAttr(name);
                    // Only columns whose value fails the Tk check are rewritten with nE.
                    if (!StringUtil2.Tk(value))
                    {
                        value = StringUtil2.nE(value);
                        item.SetAttr(name, value);
                    }
                }
            }
            Context.PushItem();
        }

        /// <summary>
        /// Returns the live list, which is cleared by the next parsed Exec.
        /// </summary>
        public ItemList<string> GetResultUris()
        {
            return this.ResultUris;
        }

        public ItemList<string> GetResultErrors()
        {
            return this.ResultErrors;
        }

        /// <summary>
        /// Takes effect only before Exec reads uris, and the list is kept for later Exec calls.
        /// </summary>
        public void SetUris(ItemList<string> uriList)
        {
            uris = uriList;
        }

        /// <summary>
        /// Reads through Context, so it is valid only once Exec has set it.
        /// </summary>
        private ItemList<string> GetInputUris()
        {
            ItemList<string> result = new ItemList<string>();
            int count = Context.GetInputCount("uri");
            for (int i = 0; i < count; i++)
            {
                result.Add(Context.GetInput("uri", i));
            }
            return result;
        }
    }
}
