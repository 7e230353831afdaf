using DataAccess;
using System;

namespace DataAccess
{
	/// <summary>
	/// Implements the runtime functionality for the MIROREL enum keyword.
	/// </summary>
	internal sealed class EnumerateNode : IQueryHandler, IVisitor
	{

        internal static ElementDefinition Descriptor = new ElementDefinition("enum", "mirorel:enum", "api:enum", "arc:enum", System.Array.Empty<string>());

        //Maintains the tag name specified in the Xml file.
        private string tagName;

        // Various enumeration tag atributes specified as formatters of parameters
        private FormatString listSeparatorFormat;
		private FormatString attrFormat;
		private FormatString recurseFormat;
		private FormatString listFormat;
		private ExecuteHandler childrenHandler;
		private ExecuteHandler firstHandler;
		private DataItem enumItem;
		private ExecuteHandler lastHandler;
		private FormatString rangeFormat;
		private FormatString itemFormat;
		private FormatString nsFormat;
		private FormatString separatorFormat;
		private bool expand;

		/// <summary>
		/// Tracks whether any item was enumerated.
		/// </summary>
		private bool hasEnumerated;

		/// <summary>
		/// Context to use for error handling.
		/// </summary>
		private ParseNode parseContext;
		private FirstElement first;
		private LastNode last;

		/// <summary>
		/// Initializes a new instance of the <seealso cref="EnumerateNode"/> class based on a <seealso cref="ParseNode"/>.
		/// </summary>
		/// <param name="context"> The context for this keyword, This is used for error reporting purposes.
		/// </param>
		/// <exception cref="FormatterError"> </exception>
		public EnumerateNode(ParseNode context)
		{
			this.parseContext = context;
			this.tagName = EnumerateNode.Descriptor.Y(context);

			// Attribute names are checked while the template is parsed, so an unknown attribute
			// fails before anything runs.
			DictionaryEnumerator iterator = parseContext.X.C();
			while (iterator.XtN())
			{
				AttributeEntry attribute = (AttributeEntry) iterator.XtX();
				String name = attribute.Y();
				string value = attribute.q();
				if (StringSlicer.o(name, "item"))
				{
					this.itemFormat = new FormatString(value, parseContext);
                }

                else if (StringSlicer.o(name, "attr") || StringSlicer.o(name, "prefix"))
                {
                    attrFormat = new FormatString (value, parseContext);
                }

                else if (StringSlicer.o(name, "ns"))
                {
                    nsFormat = new FormatString (value, parseContext);
                }

                else if (name.StartsWith ("sep"))
                {
                    separatorFormat = new FormatString (value, parseContext);
                }

                else if (name.StartsWith ("listseparator"))
                {
                    listSeparatorFormat = new FormatString (value, parseContext);
                }

                else if (StringSlicer.o (name, "range"))
                {
                    rangeFormat = new FormatString (value, parseContext);
                }

                else if (StringSlicer.o (name, "list"))
                {
                    listFormat = new FormatString (value, parseContext);
                }

                else if (StringSlicer.o (name, "recurse"))
                {
                    recurseFormat = new FormatString (value, parseContext);
                }

                else if (StringSlicer.o (name, "expand"))
                {
                    expand = StringSlicer.o (value, "true");
                }

				else
				{
					throw new FormatterError(GetHandlerName(), "Unknown attribute " + name + ".", parseContext);
				}
			}

			// The checks below keep list, range and attribute enumeration separate from each
			// other.
			if (nsFormat != null && attrFormat != null)
			{
				throw new FormatterError(GetHandlerName(), "An item can be enumerated based on a prefix OR a namespace, not both.", parseContext);
			}

            // Range and list are checked before execution, so a conflicting mix never reaches run
            // time.
            if (listFormat != null)
            {
                if (itemFormat != null || attrFormat != null || nsFormat != null || rangeFormat != null)
                {
                    throw new FormatterError(GetHandlerName(), "Only list and separator may be specified when enumerating through a list.", parseContext);
                }
            }

			if (rangeFormat != null)
			{
				if (itemFormat != null || attrFormat != null || nsFormat != null)
				{
					throw new FormatterError(GetHandlerName(), "Item, prefix or separator should not be specified while enumerating through a range", parseContext);
				}
			}
		}

		///  <summary>
		/// Evaluates the enumeration item and calls any children specified for each enumeration item.
		/// It applies the item, list and enumeration parameters provided during initialization and retrieves those items
		/// and evaluates any children.
		/// </summary>
		/// <param name="a"> The protocol instance handler implementing the current state of the service and endpoint
		///            calling the service. </param>
		public void HandleQuery(ExecutionContext a)
		{
			a.xj(parseContext.L);
			a.p(this);

			try
			{
				RenderEnumeration(this, a);
			}
			catch (ProviderException th)
			{
				a.D(this, th);
		        throw;
			}
			finally
			{
				a.C(this);
			}
		}

		/// <summary>
		/// Performs the action on a item specified with the enum keywor. Exposed for friend classes (to talk to other classes in the same project).
		/// </summary>
		/// <param name="a"></param>
		/// <param name="d"></param>
		/// <exception cref="FormatterError"></exception>
        public static void RenderEnumeration(EnumerateNode a, ExecutionContext d)
        {
            // The flag is reset for every run, because one node instance is evaluated again on
            // each pass through the template.
            a.hasEnumerated = false;
            string attr = "*";
            string prefix = null;
            string temp = null;
            DataItem item = null;

            // The enumeration item is looked up once and then reused, so every later run writes
            // into the same item.
            if (a.enumItem == null)
            {
                temp = d.xb("_enum");
                a.enumItem = d.xG(temp);
            }

            if (a.attrFormat != null)
            {
                attr = a.attrFormat.Render(d);

                // A value such as "book.title" names the item and the attribute together; the part
                // after the dot is lowercased.
                int idx = attr.IndexOf('.');
                if (a.itemFormat != null && idx != -1)
                {
                    throw new FormatterError(a.GetHandlerName(), "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + a.itemFormat.Render(d) + " and attr parameter specified is " + attr + ".",a.parseContext);
                }

                if (idx != -1)
                {
                    //if attr specified ends '.' then throw an error.
                    if (idx == attr.Length - 1)
                    {
                        throw new FormatterError(a.GetHandlerName(), "The attr parameter should not end in '.'",a.parseContext);
                    }

                    item = d.xT(StringSlicer.T(attr, 0, idx));

                    //Force a lower case on any attribute specifications.
                    attr = StringSlicer.T(attr, idx + 1).ToLower();

                }
            }

            if (a.itemFormat != null)
            {
                //If the value of item is global, then we mean it to be the 
                //global item - use the _ to specify that instead of using the 
                //actual "node name"
                string temp2 = a.itemFormat.Render(d);
                // The value "_" selects the current item instead of an item with that name.
                if (temp2.Equals("_"))
                {
                    item = d.l();
                }
                else
                {
                    item = d.xT(temp2);
                }

                if (item == null)
                {
                    throw new FormatterError(a.GetHandlerName(), "The item " + a.itemFormat.Render(d) + " does not exist.",a.parseContext);
                }
            }
            else if (item == null)
            {
                item = d.l();
            }

            if (a.nsFormat != null)
            {
                prefix = a.nsFormat.Render(d);
            }

            // The enumeration item is cleared and linked to its source before it is pushed, so the
            // children never see values from the previous run.
            a.enumItem.f();
            a.enumItem.a(item);

            try
            {
                ObjectList list = null;
                bool recurse = true;

                // These pushes are undone in the finally block below, even when a break or an
                // error ends the loop.
                d.xO(a.enumItem);
                d.xd(a.enumItem);

                if (a.rangeFormat != null)
                {
                    EnumerateRange(a, d);
                }
                else if (a.listFormat != null)
                {
                    EnumerateList(a, d);
                }
                else
                {
                    if (a.recurseFormat != null && a.recurseFormat.Render(d).ToLower().Equals("false"))
                    {
                        recurse = false;
                    }

                    //Try a direct get on the attribute using the full attribute specification.
                    if (attr.EndsWith("#") || !attr.EndsWith("*"))
                    {
                        if (attr.EndsWith("#"))
                        {
                            attr = StringSlicer.T(attr, 0, attr.Length - 1);
                        }

                        AttributeFilter spec = AttributeKeys.D(attr, item.C());
                        if (spec != null)
                        {
                            ObjectList value = item.jX(spec.D, true);
                            if (value != null)
                            {
                                for (int i = 0; i < value.f(); i++)
                                {
                                    a.enumItem.jN("_attr", attr + "#" + (i + 1));
                                    a.enumItem.jN("_value", (string) value.h(i));
                                    a.enumItem.jN("_index", "" + (i + 1));
                                    EvaluateItem(a, d);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Do a fetch on the multiple instances of the attribute.
                        if (prefix != null)
                        {
                            list = item.jy("@" + prefix, recurse);
                        }
                        else
                        {
                            list = item.jy(attr, recurse);
                        }

                        // Names are sorted so the output order does not depend on how the item
                        // stores its attributes.
                        list.Sort();
                        string Separator = "\n";
                        if (a.separatorFormat != null)
                        {
                            Separator = a.separatorFormat.Render(d);
                        }

                        int j = 0;
                        for (int i = 0; i < list.f(); i++)
                        {
                            string actualAttrName = (string) list.h(i);
                            string Value = "";
                            // Names starting with '_' are skipped, and j counts only the visible
                            // attributes, so _index stays consecutive.
                            if (!actualAttrName.StartsWith("_"))
                            {
                                j++;
                                AttributeFilter spec = AttributeKeys.D(actualAttrName, item.C());
                                if (spec != null)
                                {
                                    ObjectList attrValues = item.jX(spec.D, true);
                                    if (attrValues != null)
                                    {

                                        //Can have multiple instances of same attribute name - in that case, the function call def kind of
                                        //loses it meaning since it is only called once overall with "*", querying attributes with "*" and counting
                                        //the elems does not quite reflect the enumeration item when there are multiple instances of the same attribute.

                                        if (a.expand && attrValues.f() > 1)
                                        {
                                            //In expand mode - drill into attribute values and call function on each subscript for the attr.
                                            for (int k = 0; k < attrValues.f(); k++)
                                            {
                                                a.enumItem.jQ("_count", "" + attrValues.f());
                                                a.enumItem.jN("_attr", actualAttrName + "#" + (k + 1));
                                                a.enumItem.jN("_value", (string)attrValues.h(k));
                                                a.enumItem.jN("_index", "" + j);
                                                EvaluateItem(a, d);
                                            }

                                        }
                                        else
                                        {
                                            // Otherwise all values are joined with the separator
                                            // (newline by default) and handed to the children
                                            // once.
                                            for (int k = 0; k < attrValues.f(); k++)
                                            {
                                                if (k != 0)
                                                {
                                                    Value += Separator;
                                                }

                                                Value += (string)attrValues.h(k);
                                            }

                                            a.enumItem.jQ("_count", "" + attrValues.f());
                                            a.enumItem.jQ("_attr", actualAttrName);
                                            a.enumItem.jQ("_value", Value);
                                            a.enumItem.jQ("_index", "" + j);
                                            EvaluateItem(a, d);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

            }
            catch (BreakException)
            {
                //do nothing: that was just a 'leave' exception;
            }

            finally
            {
                a.enumItem.XtL(null);
                a.enumItem.f();

                //Done with current enum item, don't need to provide any more functionality in the "accessor" expression.
                d.a();

                //reset enumeration reference to previous item
                d.o();
            }

            // The last tag runs only when at least one item was evaluated, so an empty enumeration
            // renders neither first nor last.
            if (a.hasEnumerated)          
			{
							a.RenderLast(d);
			}

		}

        /// <summary>
        /// Evaluates the current enumeration item: sets its separator, evaluates the first
        /// tag for the first item and then the children.
        /// </summary>
        private static void EvaluateItem(EnumerateNode obj, ExecutionContext handler)
        {
            try
            {
                string Separator = ",";
                if (obj.separatorFormat != null)
                {
                    Separator = obj.separatorFormat.Render(handler);
                }

                // A list separator, when given, replaces sep for the _separator value.
                if (obj.listSeparatorFormat != null)
                {
                    Separator = obj.listSeparatorFormat.Render(handler);
                }

                // The first item gets an empty _separator, so children can write it before each
                // value without leading punctuation.
                if (!obj.hasEnumerated)
                {
                    obj.RenderFirst(handler);
                    Separator = "";
                }

                obj.hasEnumerated = true;
                obj.enumItem.jN("_separator", Separator);
                obj.RenderChildren(handler);
            }
            catch (ScriptSkipException)
            {
                //skip to the next item
            }
        }

        // Evaluates the list in the format parameter
        private static void EnumerateList(EnumerateNode obj, ExecutionContext handler)
        {
            string strlist = obj.listFormat.Render(handler);
            string Separator = "\n";

            if (obj.separatorFormat != null)
            {
                Separator = obj.separatorFormat.Render(handler);
            }

            // Every character of the separator splits the list; "a, b" with ", " gives "a", "" and
            // "b", and the empty entry is skipped.
            string[] args = strlist.Split(Separator.ToCharArray());

            obj.enumItem.jN("_count", "" + args.Length);

            for (int i = 0; i < args.Length; i++)
            {
                string eval = args[i].Trim();
                if (!eval.Equals(""))
                {
                    // _index is the position in the split array, so entries after a skipped empty
                    // one keep their original number.
                    obj.enumItem.jN("_index", "" + (i + 1));
                    obj.enumItem.jN("_value", eval);
                    EvaluateItem(obj, handler);
                }
            }
        }

        //Evaluates the range in the format argument.
        private static void EnumerateRange(EnumerateNode obj, ExecutionContext handler)
        {
            string range = obj.rangeFormat.Render(handler);

            //first, see if this is a "min..max" range or just a value.
            int dot = -1;
            string srtValue = null;
            string endValue = null;
            // "3..7" splits at the dots; a single number n means 1..n, and a single letter means
            // a..letter.
            if ((dot = range.IndexOf("..")) != -1)
            {
                srtValue = StringSlicer.T(range, 0, dot);
                endValue = StringSlicer.T(range, dot + 2);
            }
            else
            {
                endValue = range;
                if (AttributeKeys.oU(endValue))
                {
                    //start with 1
                    srtValue = "1";
                }
                else
                {
                    srtValue = "a";
                }
            }


            /*First see if the specified one is an integer*/
            if (AttributeKeys.oU(endValue))
            {
                int increment = 1;
                int start = 0;
                int end = AttributeKeys.x(endValue);

                if (AttributeKeys.oU(srtValue))
                {
                    start = AttributeKeys.x(srtValue);
                }
                else
                {
                    throw new FormatterError(obj.GetHandlerName(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", obj.parseContext);
                }

                // A range that runs downward counts backward; "5..3" yields 5, 4, 3, and both ends
                // are included.
                if (end < start)
                {
                    increment = -1;
                }

                for (int i = start; i != (end + increment); i += increment)
                {
                    obj.enumItem.jN("_value", i + "");
                    EvaluateItem(obj, handler);
                }
            }
            else if (endValue.Length == 1 && srtValue.Length == 1)
            {
                char start = srtValue[0];
                char end = endValue[0];
                int increment = 1;

                if (end < start)
                {
                    increment = -1;
                }

                for (char c = start; c != (end + increment); c += (char)increment)
                {
                    obj.enumItem.jN("_value", c + "");
                    EvaluateItem(obj, handler);
                }
            }
            else
            {
                throw new FormatterError(obj.GetHandlerName(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :",obj.parseContext);
            }
        }

        /// <summary>
        /// Evaluates all children.
        /// </summary>
        /// <param name="a"> </param>
        /// <exception cref="ProviderException"> </exception>
        protected internal void RenderChildren(ExecutionContext a)
        {
            // A delegate handler from generated code takes precedence over walking the parse tree.
            if (childrenHandler != null)
            {
                childrenHandler(a);
            }
            else if (parseContext != null)
            {
                DictionaryEnumerator iterator = parseContext.l().C();
                while (iterator.XtN())
                {
                    IQueryHandler child = (IQueryHandler)((ParseNode)iterator.XtX()).jve;
                    if (child != null)
                    {
                        child.HandleQuery(a);
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the first tag.
        /// </summary>
        /// <param name="a"> </param>
        /// <exception cref="ProviderException"> </exception>
        protected internal void RenderFirst(ExecutionContext a)
		{
			if (firstHandler != null)
			{
				firstHandler(a);
			}
			else if (first != null)
			{
			   first.HandleQuery(a);
			}
		}

		/// <summary>
		/// Called after children are evaluated 
		/// </summary>
		/// <param name="a"></param>
		/// <exception cref="ProviderException"></exception>
		protected internal void RenderLast(ExecutionContext a)
		{
			if (lastHandler != null)
			{
				lastHandler(a);
			}
			else if (last != null)
			{
				last.HandleQuery(a);
			}
		}

		/// <summary>
		/// Processes each valid nested tag - for last and first tags.
		/// </summary>
		public void Visit(ParseNode ss)
		{
			if (ss.jve is FirstElement)
			{
				// First and last tags are taken into this node so they run once, not once per
				// item.
				parseContext.a(ss);
				first = (FirstElement) ss.jve;
			}
			else if (ss.jve is LastNode)
			{
				parseContext.a(ss);
				last = (LastNode) ss.jve;
			}
		}

		/// <summary>
		/// Provides the tag name associated with the keyword.
		/// </summary>
		/// <returns> the tag name associated with the keyword. </returns>
		public string GetHandlerName()
		{
			return tagName;
		}

		/// <summary>
		/// Generates code to evaluate the code for "EACH" MIROREL Enumeration tags.
		/// There are two ways to generate the necessary code - 1) is a manual way
		/// to pass the attribute queries to getItems(). Other way is use the one param method
		/// and pass all  the params to it. For simplicity, use #1.
		/// </summary>
		/// <param name="a"> Code generator for the ASP.Net file generation.
		///  </param>
		public void HandleCommand(CodeEmitter a)
		{
			if (a is CodeEmitter2)
			{
				GenerateCode((CodeEmitter2) a);
			}
			else
			{
				a.p(GetHandlerName());
			}
		}

		/// <summary>
		/// Exposed for consistency sake.
		/// </summary>
		/// <param name="codeGenerator"></param>
		private void GenerateCode(CodeEmitter2 codeGenerator)
        {
            if (parseContext != null)
            {
                codeGenerator.g(parseContext).b();
            }

            codeGenerator.E("MIRORELEnumKeyWord.Exec(");

            codeGenerator.a("MIRORELEnumKeyWord", new object[] { GetHandlerName(), this.itemFormat, attrFormat, nsFormat, separatorFormat, listSeparatorFormat, rangeFormat, listFormat, recurseFormat, expand });
            ObjectList parent = parseContext.l();
            // The call gets a block with first, children and last handlers only when one of them
            // exists; each missing handler is written as null to keep the argument positions.
            if (first != null || parent.f() > 0 || last != null)
            {
                codeGenerator.b(1).E("/*@*/) {/*@*/").b().p();


                if (first != null)
                {
                    codeGenerator.E("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").E(codeGenerator.Y()).E(") throws MIRORELException {").b().p();
                    first.HandleCommand(codeGenerator);
                    codeGenerator.x().E("}").b();
                    codeGenerator.C();
                }
                else
                {
                    codeGenerator.E("/*#, null#*/");
                }

                if (parent.f() > 0)
                {
                    codeGenerator.E("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").E(codeGenerator.Y()).E(") throws MIRORELException {").b().p();
                    DictionaryEnumerator iterator = parent.C();
                    while (iterator.XtN())
                    {
                        IQueryHandler child = (IQueryHandler)((ParseNode)iterator.XtX()).jve;
                        if (child != null)
                        {
                            child.HandleCommand(codeGenerator);
                        }
                    }
                    codeGenerator.x().E("}").b();
                    codeGenerator.C();
                }
                else
                {
                    codeGenerator.E("/*#, null#*/");
                }

                if (last != null)
                {
                    codeGenerator.E("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").E(codeGenerator.Y()).E(") throws MIRORELException {").b().p();
                    last.HandleCommand(codeGenerator);

                    codeGenerator.x().E("}").b();
                    codeGenerator.C();
                }
                else
                {
                    codeGenerator.E("/*#, null#*/");
                }


                codeGenerator.x().E("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                // With no nested content all three handlers are passed as null.
                codeGenerator.b(1).E("/*#, null, null, null#*/)");
            }

            codeGenerator.E(", ");

            codeGenerator.h().E(")").E();
        }
    }
}
