/*
 * Operations that read or write XML for the pipeline. XmlGetOperation and SchemaDetectionOperation
 * configure an IContentSink from context inputs, let the XmlDocumentLoader base load the document
 * and receive the parsed rows through SinkItems. The first pushes each row after merging
 * aggregates and response headers; the second scans rows to infer column types and pushes one
 * schema row per column. OpenOperation registers a handle in HandleRegistry, and XmlWriteOperation
 * turns typed inputs into WriteValues calls. DomSearchOperation lists nodes that match an XPath,
 * using a loaded reader or streaming through XPathStreamHandler, and it restores the context
 * object _xml when it finishes.
 */
using System;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	class XmlGetOperation : XmlDocumentLoader, MIRORELOperation, IContextSink
    {
        /// <summary>
        /// Kept from Exec so that SinkItems, which is called back while the document loads, can
        /// read inputs and push output.
        /// </summary>
        internal MIRORELContext context;
        internal HeaderCollection aggregateMap;
        internal VariableDictionary<string, string> splitAggregateMap;
        /// <summary>
        /// pushRowsNext adds a running rows@next number to each row; pushResponseHeaders copies the
        /// requested response headers onto each row.
        /// </summary>
        internal bool pushRowsNext;
        internal bool pushResponseHeaders;
        /// <summary>
        /// A limit of 0 means no limit. rowCount keeps counting across every SinkItems call on this
        /// instance.
        /// </summary>
        internal int limit;
        internal int rowCount;
        public string Info()
        {
            return "";
        }

        public void Exec(MIRORELContext context)
        {
            this.context = context;

            // With parsedata false, the document is loaded without any of the sink setup below.
            if (!StringUtil2.kd(context.GetInput("parsedata"), true))
            {
                LoadDocument(context);
                return;
            }

            pushResponseHeaders = context.GetInputCount("pushresponseheader") > 0;
            pushRowsNext = StringUtil2.kd(context.GetInput("pushrowsnext"), false);
            limit = StringUtil2.kW(context.GetInput("Limit"), 0);
            int pageSize = StringUtil2.kW(context.GetInput("PageSize"), 1000);
            // A page never exceeds the limit: Limit 50 with PageSize 1000 gives pages of 50.
            if (limit > 0 && limit < pageSize)
            {
                pageSize = limit;
            }

            // Any decoding value that StringHelper.i does not match to NONE turns decoding on.
            decodeMode = StringUtil2.kq(context.GetInput("decoding"), "NONE").ToUpper();
            if (!StringHelper.i(decodeMode, "NONE"))
            {
                skipDecoding = false;
            }
            else
            {
                skipDecoding = true;
            }

            // Every sink setting below has to be in place before LoadDocument runs, because the
            // rows are produced during loading.
            outputHandler = new IContentSink(context);
            outputHandler.Pt(this);
            outputHandler.PU(pageSize);
            outputHandler.t(StringUtil2.kd(context.GetInput("usevectoritems"), false));
            outputHandler.E(StringUtil2.kq(context.GetInput("pushprefix"), ""));
            outputHandler.M(StringUtil2.kd(context.GetInput("outputprefix"), false));
            outputHandler.PP(StringUtil2.kd(context.GetInput("pushrepeatelementorder"), false));
            outputHandler.Pn(StringUtil2.kd(context.GetInput("pushrowifmissingsubrepeat"), true));
            HeaderCollection elementMap = new HeaderCollection();
            // Each path is paired with the name at the same index, so the counts must be equal.
            // The array, aggregate, delimited and split-aggregate lists are checked the same way.
            if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname"))
            {
                throw new MIRORELException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
            }

            for (int index = 0; index < context.GetInputItem().GetAttrCount("elementmappath"); index++)
            {
                elementMap.t(context.GetInput("elementmappath", index), context.GetInput("elementmapname", index));
            }

            HeaderCollection arrayMap = new HeaderCollection();
            if (context.GetInputCount("elementarraymappath") != context.GetInputCount("elementarraymapname"))
            {
                throw new MIRORELException("XMLGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
            }

            for (int i = 0; i < context.GetInputCount("elementarraymappath"); i++)
            {
                arrayMap.t(context.GetInput("elementarraymappath", i), context.GetInput("elementarraymapname", i));
            }

            outputHandler.a(arrayMap);
            aggregateMap = new HeaderCollection();
            if (context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename"))
            {
                throw new MIRORELException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
            }

            for (int j = 0; j < context.GetInputCount("aggregatepath"); j++)
            {
                aggregateMap.t(context.GetInput("aggregatepath", j), context.GetInput("aggregatename", j));
            }

            outputHandler.o(aggregateMap);
            outputHandler.g(StringUtil2.kq(context.GetInput("aggregateformat"), IContentSink.iei));
            HeaderCollection delimitedMap = new HeaderCollection();
            if (context.GetInputCount("delimitedpath") != context.GetInputCount("delimitedname"))
            {
                throw new MIRORELException("XMLGetOps", "You must specify a delimitedpath for each delimitedname, and vice versa.");
            }

            for (int k = 0; k < context.GetInputCount("delimitedpath"); k++)
            {
                delimitedMap.t(context.GetInput("delimitedpath", k), context.GetInput("delimitedname", k));
            }

            outputHandler.c(delimitedMap);
            outputHandler.x(StringUtil2.kq(context.GetInput("fielddelimiter"), ","));
            splitAggregateMap = new VariableDictionary<string, string>();
            if (context.GetInputCount("splitaggregatepath") != context.GetInputCount("splitaggregatename"))
            {
                throw new MIRORELException("XMLGetOps", "You must specify a splitaggregatepath for each splitaggregatename, and vice versa.");
            }

            // Only the first name given for a split-aggregate path is kept; later duplicates are
            // ignored.
            for (int l = 0; l < context.GetInputCount("splitaggregatepath"); l++)
            {
                if (!splitAggregateMap.ContainsKey(context.GetInput("splitaggregatepath", l)))
                {
                    splitAggregateMap.S(context.GetInput("splitaggregatepath", l), context.GetInput("splitaggregatename", l));
                }
            }

            // The result-check xpaths go into elementMap under fixed names, and the checks after
            // loading find their values in the sink's results under those names.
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

            ItemList<string> repeatElements = new ItemList<string>();
            for (int m = 0; m < context.GetInputItem().GetAttrCount("repeatelement"); m++)
            {
                repeatElements.Add(context.GetInput("repeatelement", m));
            }

            outputHandler.k(StringUtil2.kd(context.GetInput("indexparentnodes"), true));
            ItemList<string> subRepeatElements = new ItemList<string>();
            for (int subIndex = 0; subIndex < context.GetInputItem().GetAttrCount("subrepeatelement"); subIndex++)
            {
                subRepeatElements.Add(context.GetInput("subrepeatelement", subIndex));
            }

            outputHandler.H(subRepeatElements);
            outputHandler.P(elementMap, repeatElements, StringUtil2.kd(context.GetInput("getallrepeatelementtags"), true));
            LoadDocument(context);
            // An error recorded while loading is thrown only after loading returns.
            if (pendingError != null)
            {
                throw pendingError;
            }

            // When a result code was captured, its first value must equal resultsuccesscode
            // ignoring case, or the operation fails. With no result code, any captured error
            // message fails it.
            VariableDictionary<string, ItemQueue<string>> results = outputHandler.i();
            if (results.ContainsKey("resultcodexpath"))
            {
                if (!results.N("resultcodexpath").P(0).ToLower().Equals(context.GetInput("resultsuccesscode")
                    .ToLower()))
                {
                    throw new MIRORELException("XMLGetOps", results.N("").P(0));
                }
            }
            else if (results.ContainsKey("errormsgxpath"))
            {
                throw new MIRORELException("XMLGetOps", results.N("").P(0));
            }
        }

        public void SinkContext(MIRORELContext context)
        {
        }

        /// <summary>
        /// The loader calls this with each page of rows. Each row is copied into a cleared output
        /// item, enriched and pushed.
        /// </summary>
        public void SinkItems(ItemList<MIRORELItem> rows)
        {
            using (ItemEnumerator<MIRORELItem> enumerator = rows.a())
            {
                while (enumerator.MoveNext())
                {
                    MIRORELItem current = enumerator.Current;
                    rowCount++;
                    // Once the count passes limit, the loader is told to finish and the rest of
                    // the page is dropped. With limit 50, the 51st row stops the load and is not
                    // pushed.
                    if (limit > 0 && rowCount > limit)
                    {
                        FinishLoad();
                        break;
                    }

                    bool useVectorItems = StringUtil2.kd(context.GetInput("usevectoritems"), false);
                    if (pushRowsNext)
                    {
                        current.AppendAttr("rows@next", StringUtil2.TE(rowCount));
                    }

                    MIRORELItem output = context.GetOutputItem();
                    output.UseVectorItem(useVectorItems);
                    // Clearing before the copy keeps attributes from the previous row out of this
                    // one.
                    output.ClearAttrs("*");
                    output.CopyFrom(current);
                    if (headerCapture != null && pushResponseHeaders)
                    {
                        // Header names are lowercased for both the lookup and the header:
                        // attribute name.
                        VariableDictionary<string, string> headers = headerCapture.V();
                        for (int j = 0; j < context.GetInputCount("pushresponseheader"); j++)
                        {
                            string headerName = context.GetInput("pushresponseheader", j).ToLower();
                            output.SetAttr("header:" + headerName, headers.N(headerName));
                        }
                    }

                    // For each aggregate name present on the row, its values are joined with CRLF,
                    // so values a and b give a\r\nb. A split entry keyed name[1] receives only
                    // that single value; a split entry keyed by the bare name receives the joined
                    // text.
                    int inputCount = context.GetInputCount("aggregatename");
                    for (int k = 0; k < inputCount; k++)
                    {
                        string attrName = StringUtil2.kq(context.GetInput("aggregatename", k), "").ToLower();
                        bool found = false;
                        int attrIndex = -1;
                        // Vector items locate the attribute once by index and read its values by
                        // that index; other items read them by name.
                        if (useVectorItems)
                        {
                            attrIndex = output.GetAttrIndex(attrName);
                            if (attrIndex >= 0)
                            {
                                found = true;
                            }
                        }
                        else if (output.GetAttrCount(attrName) > 0)
                        {
                            found = true;
                        }

                        if (!found)
                        {
                            continue;
                        }

                        string aggregateName = context.GetInput("aggregatename", k).ToLower();
                        TextBuilder2 joined = new TextBuilder2();
                        int valueCount = (useVectorItems ? output.GetAttrCount(attrIndex) : output.GetAttrCount(attrName));
                        for (int l = 0; l < valueCount; l++)
                        {
                            if (joined.t() > 0)
                            {
                                joined.nwd("\r\n");
                            }

                            if (useVectorItems)
                            {
                                joined.nwd(output.GetAttr(attrIndex, l));
                            }
                            else
                            {
                                joined.nwd(output.GetAttr(attrName, l));
                            }

                            string indexedName = aggregateName + "[" + l + "]";
                            if (splitAggregateMap.ContainsKey(indexedName))
                            {
                                output.SetAttr(splitAggregateMap.N(indexedName), useVectorItems ? output.GetAttr(attrIndex, l) : output.GetAttr(attrName, l));
                            }
                        }

                        if (splitAggregateMap.ContainsKey(aggregateName))
                        {
                            output.SetAttr(splitAggregateMap.N(aggregateName), joined.ToString());
                        }
                    }

                    context.PushItem();
                }
            }
        }
	}

	class OpenOperation : MIRORELOperation
	{
		public string Info()
		{
			return "";
		}

		/// <summary>
		/// Mode defaults to READ. A uri wins over text, and text always opens a mode 3 reader
		/// whatever the mode. The new handle is pushed as the handle output for later operations to
		/// use.
		/// </summary>
		public void Exec(MIRORELContext p_context)
		{
			string uri = p_context.GetInput("uri");
			string text = p_context.GetInput("text");
			string handle = null;
			string mode = StringUtil2.kq(p_context.GetInput("mode"), "READ").ToUpper();
			if (!mode.Equals("READ") && !mode.Equals("WRITE"))
			{
				throw new MIRORELException("Open", "Open requires Mode to be READ or WRITE");
			}

			if (StringUtil2.Tk(uri) && StringUtil2.Tk(text))
			{
				throw new MIRORELException("Open", "URI or Text must be supplied.");
			}

			if (!StringUtil2.Tk(uri))
			{
				handle = HandleRegistry.RegisterHandle(mode.Equals("READ") ? 1 : 2, p_context.GetInput("uri"),
					p_context.GetInput("schemafile"), p_context);
			}
			else if (!StringUtil2.Tk(text))
			{
				handle = HandleRegistry.RegisterHandle(3, text, p_context.GetInput("schemafile"), p_context);
			}

			p_context.SetOutput("handle", handle);
			p_context.PushItem();
		}
	}

	class DomSearchOperation : MIRORELOperation
	{
		public string Info()
		{
			return "";
		}

		public void Exec(MIRORELContext p_context)
		{
			string xpath = p_context.GetInput("xpath");
			if (StringUtil2.Tk(xpath))
			{
				throw new MIRORELException("DOMSearch", "XPath required by DOMSearch operation");
			}

			string handle = null;
			bool p_recurse = StringUtil2.kB(p_context.GetInput("recursenodes"), false);
			// The reader a previous operation left in _xml is restored after the search, so
			// enclosing operations keep their reader.
			object savedReader = p_context.GetObject("_xml");
			IXPathSource reader = (IXPathSource)savedReader;
			string uri = p_context.GetInput("uri");
			string text = p_context.GetInput("text");
			if (!StringUtil2.Tk(uri))
			{
				// A new source is opened only when there is no current reader or it was built from
				// another uri. A simple path is streamed instead of being searched through a
				// registered reader.
				if (reader == null || !reader.MatchesFile(uri))
				{
					XPathStreamHandler streamHandler = CreateStreamHandler(p_context, uri);
					if (streamHandler != null)
					{
						streamHandler.Run(p_context, savedReader, p_recurse, true);
						return;
					}

					// This temporary handle is closed in the outer finally.
					handle = HandleRegistry.RegisterHandle(1, uri, p_context.GetInput("schemafile"), p_context);
					reader = HandleRegistry.GetXPathHandler(p_context, handle);
				}
			}
			else if (!StringUtil2.Tk(text))
			{
				if (reader == null || !reader.MatchesFile(text))
				{
					XPathStreamHandler streamHandler = CreateStreamHandler(p_context, text);
					if (streamHandler != null)
					{
						streamHandler.Run(p_context, savedReader, p_recurse, false);
						return;
					}

					handle = HandleRegistry.RegisterHandle(3, text, p_context.GetInput("schemafile"), p_context);
					reader = HandleRegistry.GetXPathHandler(p_context, handle);
				}
			}
			else if (reader == null)
			{
				throw new MIRORELException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
			}

			try
			{
				// savedPath is / for a fresh reader, or the reused reader's GetSender value.
				// SetTitle puts it back after each pushed node and again in finally.
				string savedPath = ((handle != null) ? "/" : reader.GetSender());
				ItemQueue<string> paths = XPathHelper.SelectNodes(reader, xpath, p_recurse);
				// While rows are pushed, _xml points at this reader, so operations run for each
				// row see it.
				p_context.SetObject("_xml", reader);

                try
                {
                    for (int i = 0; i < paths.H(); i++)
                    {
                        reader.SetTitle(paths.P(i));
                        p_context.SetOutput("xpath", paths.P(i));
                        p_context.SetOutput("xname", reader.GetTitle());
                        p_context.PushItem();
                        if (savedPath != null)
                        {
                            reader.SetTitle(savedPath);
                        }
                    }
                }
                finally
				{
					if (savedPath != null)
					{
						reader.SetTitle(savedPath);
					}

					p_context.SetObject("_xml", savedReader);
				}
			}
			finally
			{
				if (handle != null)
				{
					HandleRegistry.CloseHandle(handle);
				}
			}
		}

		private static XPathStreamHandler CreateStreamHandler(MIRORELContext p_context, string p_source)
		{
			string xpath = p_context.GetInput("xpath");
			if (!StringUtil2.Tk(xpath) && xpath[0] == '/' && xpath.LastIndexOf('/') > 1 && xpath.IndexOf('[') < 0 &&
			    xpath.IndexOf('@') < 0)
			{
				string[] parts = StringUtil2.EK(StringHelper.S(xpath, 1), true, '/');
				if (parts != null && parts.Length > 1)
				{
					return new XPathStreamHandler(p_source, StringUtil2.kB(p_context.GetInput("preservewhitespace"), false), parts);
				}
			}

			return null;
		}
	}

	internal sealed class XPathStreamHandler : XPathReader
	{
		private MIRORELContext context;
		/// <summary>
		/// Per depth, currentNames and positions hold the latest element name and its running
		/// sibling position. positions has one extra slot so the child counter below the deepest
		/// step can be reset. matchCounts counts elements at each depth whose name matched the path
		/// step.
		/// </summary>
		private string[] pathParts;
		private string[] currentNames;
		private int[] positions;
		private int[] matchCounts;
		private bool recurse;
		private int depth;
		private TextBuilder2 pathBuilder = new TextBuilder2();
		public XPathStreamHandler(string p_uri, bool p_preservewhite, string[] p_path) : base(p_uri, p_preservewhite)
		{
			pathParts = p_path;
		}

		/// <summary>
		/// Parsing happens while this instance is the _xml reader. A uri loads through Remove and
		/// text through Append, and the caller's reader is put back even if loading throws.
		/// </summary>
		public void Run(MIRORELContext p_context, object p_savedreader, bool p_recurse, bool p_local)
		{
			context = p_context;
			recurse = p_recurse;
			this.currentNames = new string[pathParts.Length];
			positions = new int[pathParts.Length + 1];
			matchCounts = new int[pathParts.Length];
			positions[0] = (matchCounts[0] = 0);
			depth = 0;
			try
			{
				p_context.SetObject("_xml", this);
				if (p_local)
				{
					Remove(filePath);
				}
				else
				{
                    Append(filePath);
                }

                Reset();
			}
			finally
			{
				p_context.SetObject("_xml", p_savedreader);
			}
		}
		/// <summary>
		/// OnSegment raises depth and OnTransfer lowers it, pairing them per element. Within the
		/// path's depth, every element bumps its depth's position and resets the position one level
		/// down, so the third element at depth 1 gets positions[1] of 3.
		/// </summary>
		public override void OnSegment(string p_localname, string p_namespace, string p_name, bool filled)
		{
			if (depth < pathParts.Length)
			{
				this.currentNames[depth] = p_name;
				positions[depth]++;
				positions[depth + 1] = 0;
				if (!recurse && p_name.Equals(pathParts[depth]))
				{
					matchCounts[depth]++;
				}
			}

			depth++;
		}
		/// <summary>
		/// OnTransfer runs before depth is decremented, so IsMatch sees the depth of the element
		/// that is closing. For a match with positions 1, 2 and 3, the pushed xpath is
		/// /[1]/[2]/[3]/.
		/// </summary>
		public override void OnTransfer(string p_localname, string p_namespace, string p_name, bool filled)
		{
			if (IsMatch())
			{
				this.pathBuilder.t(0);
				this.pathBuilder.nwd('/');
				for (int i = 0; i < pathParts.Length; i++)
				{
					this.pathBuilder.nwd('[').nwd(positions[i]).nwd("]/");
				}

				string text = this.pathBuilder.ToString();
				SetTitle(text);
                try
				{
					context.SetOutput("xpath", text);
					context.SetOutput("xname", p_name);
                    context.PushItem();
				}
				catch (Exception ex)
				{
					throw new Exception(StringUtil2.wZ(ex));
				}
				finally
				{
					SetTitle(text);
				}

                SetVerbose(false);
			}
			depth--;
		}
		/// <summary>
		/// Without recurse, an ancestor step that has matched more than once rejects the node; the
		/// last step is exempt. For /a/b/c, a second b makes matchCounts[1] 2, so no c inside that
		/// second b is pushed.
		/// </summary>
		private bool IsMatch()
		{
			if (depth != pathParts.Length)
			{
				return false;
			}

			for (int i = 0; i < pathParts.Length; i++)
			{
				if (!pathParts[i].Equals(this.currentNames[i]) || (!recurse && i < pathParts.Length - 1 && matchCounts[i] > 1))
				{
					return false;
				}
			}

			return true;
		}
	}

	class XmlWriteOperation : MIRORELOperation
	{
		public string Info()
		{
			return "";
		}

		/// <summary>
		/// Without a handle input, GetXmlWriter opens a writer from uri for this call only, and the
		/// finally flushes it. A writer reached through a handle is flushed by CloseHandle instead.
		/// </summary>
		public void Exec(MIRORELContext p_context)
		{
			XmlWriterHandler writer = HandleRegistry.GetXmlWriter(p_context, p_context.GetInput("handle"));
			try
			{
				string type = StringUtil2.kq(p_context.GetInput("type"), "ELEMENT").ToUpper();
				int kind = -1;
				if (type.Equals("ELEMENT"))
				{
					kind = 1;
				}
				else if (type.Equals("ENDELEMENT"))
				{
					kind = 2;
				}
				else if (type.Equals("ATTRIBUTE"))
				{
					kind = 3;
				}
				else if (type.Equals("STRING"))
				{
					kind = 4;
				}
				else if (type.Equals("EVDEFEN"))
				{
					kind = 5;
				}
				else if (type.Equals("COMMENT"))
				{
					kind = 6;
				}
				else
				{
					if (!type.Equals("RAW"))
					{
						throw new TimeParseException("Unknown input type.");
					}

					kind = 7;
				}

                // The name, value and namespace inputs are collected separately and matched by
                // index in WriteValues.
                ItemQueue<string> names = new ItemQueue<string>();
				int inputCount = p_context.GetInputCount("name");
				for (int i = 0; i < inputCount; i++)
				{
					names.Add(p_context.GetInput("name", i));
				}

                ItemQueue<string> values = new ItemQueue<string>();
				inputCount = p_context.GetInputCount("value");
				for (int j = 0; j < inputCount; j++)
				{
					values.Add(p_context.GetInput("value", j));
				}

                ItemQueue<string> namespaces = new ItemQueue<string>();
				inputCount = p_context.GetInputCount("namespace");
				for (int k = 0; k < inputCount; k++)
				{
					namespaces.Add(p_context.GetInput("namespace", k));
				}

                HandleRegistry.WriteValues(writer, kind, names, values, namespaces);
			}
			finally
			{
				if (writer != null && StringUtil2.Tk(p_context.GetInput("handle")))
				{
					writer.Flush();
				}
			}
		}
	}

	class SchemaDetectionOperation : XmlDocumentLoader, MIRORELOperation, IContextSink
	{
		/// <summary>
		/// rowScanDepth caps how many rows are examined; 0 or less scans every row.
		/// </summary>
		internal int rowScanDepth;

		internal int rowCount;

		/// <summary>
		/// Filled from the first row, with columnNames[i] naming attribute index i of every later
		/// row.
		/// </summary>
		internal string[] columnNames;

		public string Info()
		{
			return "";
		}

		public void Exec(MIRORELContext p_context)
		{
			string scheme = StringUtil2.kq(p_context.GetInput("TypeDetectionScheme"), "rowscan");

            // Any scheme other than rowscan still reads the rows, but every column ends up typed
            // as string.
            detectByRowScan = StringUtil2.kC(scheme, "rowscan");
			rowScanDepth = StringUtil2.kW(p_context.GetInput("RowScanDepth"), 100);
			int pageSize = StringUtil2.kW(p_context.GetInput("PageSize"), 1000);
			// Pages never exceed the scan depth: depth 100 with PageSize 1000 gives pages of 100.
			if (rowScanDepth < pageSize)
			{
				pageSize = rowScanDepth;
			}

			pathDelimiter = StringUtil2.kq(p_context.GetInput("pathdelimiter"), "|").Substring(0, 1);
			decodeMode = StringUtil2.kq(p_context.GetInput("decoding"), "NONE").ToUpper();
			// Unlike XmlGetOperation, decoding here is turned on only for HTML or XML.
			if (StringHelper.i(decodeMode, "HTML") || StringHelper.i(decodeMode, "XML"))
			{
				skipDecoding = false;
			}
			else
			{
				skipDecoding = true;
			}

			outputHandler = new IContentSink(p_context);
            outputHandler.Pt(this);
			outputHandler.PU(pageSize);
			outputHandler.t(true);
			outputHandler.l(false);
            outputHandler.PP(false);
			outputHandler.V(true);
			outputHandler.Ps(pathDelimiter[0]);
			outputHandler.i(true);
			HeaderCollection elementMap = new HeaderCollection();
			if (!StringUtil2.Tk(p_context.GetInput("resultcodexpath")))
			{
				elementMap.t(p_context.GetInput("resultcodexpath"), "resultcodexpath");
			}

			if (!StringUtil2.Tk(p_context.GetInput("resultsuccesscode")))
			{
				elementMap.t(p_context.GetInput("resultsuccesscode"), "resultsuccesscode");
			}

			if (!StringUtil2.Tk(p_context.GetInput("errormsgxpath")))
			{
				elementMap.t(p_context.GetInput("errormsgxpath"), "errormsgxpath");
			}

			ItemList<string> repeatElements = new ItemList<string>();
			for (int i = 0; i < p_context.GetInputItem().GetAttrCount("repeatelement"); i++)
			{
				repeatElements.Add(p_context.GetInput("repeatelement", i));
			}

			outputHandler.k(StringUtil2.kd(p_context.GetInput("indexparentnodes"), true));
			ItemList<string> subRepeatElements = new ItemList<string>();
			for (int j = 0; j < p_context.GetInputItem().GetAttrCount("subrepeatelement"); j++)
			{
				subRepeatElements.Add(p_context.GetInput("subrepeatelement", j));
			}

			outputHandler.H(subRepeatElements);
			outputHandler.P(elementMap, repeatElements, StringUtil2.kd(p_context.GetInput("getallrepeatelementtags"), true));
			LoadDocument(p_context);
			if (pendingError != null)
			{
				throw pendingError;
			}

			VariableDictionary<string, ItemQueue<string>> results = outputHandler.i();
			if (results.ContainsKey("resultcodexpath"))
			{
				if (!results.N("resultcodexpath").P(0).ToLower().Equals(p_context.GetInput("resultsuccesscode")
					    .ToLower()))
				{
					throw new MIRORELException("XMLGetOps", results.N("").P(0));
				}
			}
			else if (results.ContainsKey("errormsgxpath"))
			{
				throw new MIRORELException("XMLGetOps", results.N("").P(0));
			}

            // Schema rows are pushed only after loading and the result checks, once every scanned
            // row has updated typeTracker.
            this.PushSchema(p_context);
		}

		public void SinkContext(MIRORELContext p_context)
		{
		}

		public void SinkItems(ItemList<MIRORELItem> rows)
		{
			using (ItemEnumerator<MIRORELItem> enumerator = rows.a())
			{
				while (enumerator.MoveNext())
				{
					MIRORELItem current = enumerator.Current;
					rowCount++;
					// Past the scan depth, the loader is told to finish and the rest of this page
					// is skipped.
					if (rowScanDepth > 0 && rowCount > rowScanDepth)
					{
						FinishLoad();
						return;
					}

					// Each key of the first row's key index is stored at the index it maps to, so
					// the array lines up with attribute positions.
					if (columnNames == null)
					{
						columnNames = new string[((HeaderCollection)(object)current.GetKeyIndex()).c()];
						AttributeEnumerator keys = StringUtil2.jd((HeaderCollection)(object)current.GetKeyIndex());
						while (keys.nwb())
						{
							string key = (string)keys.nwm();
							int index = (int)((HeaderCollection)(object)current.GetKeyIndex()).k(key);
							columnNames[index] = key;
						}
					}

					for (int i = 0; i < columnNames.Length; i++)
					{
						// A column with more than one value in any row is forced to string and
						// recorded in multiValueIndexes, which later marks it delimited in the
						// schema.
						if (current.GetAttrCount(i) > 1)
						{
							if (!multiValueIndexes.ContainsKey(columnNames[i]))
							{
								multiValueIndexes.S(columnNames[i], i);
							}

							typeTracker.SetType(columnNames[i], "string");
						}

                        typeTracker.DetectType(columnNames[i], current.GetAttr(i, 0));
						if (!detectByRowScan)
						{
							typeTracker.SetType(columnNames[i], "string");
						}
					}
				}
			}
		}
		/// <summary>
		/// Does nothing when no row was seen. Columns are sorted unless sorttablecolumns is false,
		/// and currency is reported as decimal. The size goes out as ColumnSize for string and
		/// NumericPrecision for any other type except decimal, boolean, date and datetime, which
		/// get no size.
		/// </summary>
		private void PushSchema(MIRORELContext p_context)
		{
			if (columnNames == null)
			{
				return;
			}

			if (StringUtil2.kd(p_context.GetInput("sorttablecolumns"), true))
			{
				bool ordinal = StringUtil2.kd(p_context.GetInput("sorttablecolumnsordinal"), false);
				columnNames = StringUtil2.uq(columnNames, ordinal);
			}

			for (int i = 0; i < columnNames.Length; i++)
			{
				// The output is cleared for each column so that attributes such as
				// other:valueFormat do not carry over to the next column.
				p_context.GetOutputItem().ClearAttrs("*");
				p_context.SetOutput("ColumnName", ToColumnName(columnNames[i]));
				p_context.SetOutput("TableName", p_context.GetInput("TableName"));
				p_context.SetOutput("IsKey", "false");
				string typeName = typeTracker.GetTypeName(columnNames[i]);
				string sizeProperty = "NumericPrecision";
				if (typeName.Equals("currency"))
				{
					typeName = "decimal";
				}

				if (typeName.Equals("decimal"))
				{
					sizeProperty = null;
				}

                p_context.SetOutput("DataTypeName", typeName);
				if (typeName.Equals("string"))
				{
					sizeProperty = "ColumnSize";
				}
				else if (typeName.Equals("boolean") || typeName.Equals("date") || typeName.Equals("datetime"))
				{
					sizeProperty = null;
				}

                if (sizeProperty != null)
				{
					p_context.SetOutput(sizeProperty, typeTracker.GetSize(columnNames[i]) + "");
				}

                p_context.SetOutput("Required", "false");
				p_context.SetOutput("IsReadOnly", "false");
				p_context.SetOutput("Description", "This is a generated column, no description is available.");
				p_context.SetOutput("other:xPath", this.ToXPath(columnNames[i]));
				if (multiValueIndexes.ContainsKey(columnNames[i]))
				{
					p_context.SetOutput("other:valueFormat", "delimited");
				}

				p_context.SetOutput("@isschema", "true");
				p_context.PushItem();
			}
		}

		/// <summary>
		/// ToColumnName and ToXPath both drop one leading pathDelimiter, then pass the rest through
		/// JE with _ or / as the replacement argument.
		/// </summary>
		private string ToColumnName(string p_name)
		{
			if (p_name.StartsWith(pathDelimiter))
			{
				p_name = StringHelper.S(p_name, pathDelimiter.Length);
			}

			p_name = StringUtil2.JE(p_name, pathDelimiter, "_");
			return StringUtil2.Ed(p_name);
		}

		private string ToXPath(string p_value)
		{
			if (p_value.StartsWith(pathDelimiter))
			{
				p_value = StringHelper.S(p_value, pathDelimiter.Length);
			}

			return StringUtil2.JE(p_value, pathDelimiter, "/");
		}
		/// <summary>
		/// Holds the default only until Exec sets it from the first character of the pathdelimiter
		/// input.
		/// </summary>
		internal string pathDelimiter = "|";

		internal bool detectByRowScan = true;

		internal TypeDetectionCache typeTracker = new TypeDetectionCache(TypeDetectionOptions.WithLengthTracking());

		/// <summary>
		/// Keyed by column name, it stores the index where a column was first seen with more than
		/// one value.
		/// </summary>
		internal VariableDictionary<string, int> multiValueIndexes = new VariableDictionary<string, int>();
	}
}
