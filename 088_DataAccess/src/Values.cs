using System;

namespace DataAccess
{
	/// <summary>
	/// This helper class is used for evaluation of formatters inside MIROREL templates.
	/// Callers of this class implement the getValue interface, which is called by
	/// this class to set various values (such as attribute values, item values, property values etc)
	/// and then call getFormattedValue. This function will then take care of returning the formatted string.
	/// <para> 
	/// Formatters can be in any of the forms:
	///   [@attribute]
	///   [item.attribute]
	///   [item.attribute limit="" sep="" offset="" ]
	///   [attribute | format-spec*]
	///   [item.attribute | format-spec*]
	///   [function-name (format-value-spec[,format-value-spec])?]
	///   [class.function-name(format-value-spec[,format-value-spec])?]
	/// </para> 
	/// <para> 
	/// where 
	/// <ul>
	/// <li>format-spec := (operator (parameter)* )
	/// <li>formatter-value-sepc = ((stringValue|number|"/"|"attr"[number,
	///  number] | parameter) (format-spec)*)
	/// <li>attribute = (name|name.list[index]|query)("#"value)? space namespace|prefix="..."
	/// </ul>
	/// Examples would be 
	///	<ul>
	///	<li>item.title trunc(10) upper() max() first()
	///	<li>item.body outtags() last(5)
	///	<li>title format(pubDate "YYYY.MM.DD")
	///	<li>description rtrim()
	///	<li>category sep("--" " - " )
	///	<li>file.size (1000 100 number 1024 number div() round())
	///	<li>[dateUtil.currentDate(MM/dd/yyyy) split(/ 4)]
	///	</ul>
	///	
	/// 
	/// </para>
	/// </summary>
	internal sealed class FormatString
	{
		public FormatString(string format, ParseNode ss) : this(format, ss, false)
		{
		}
		/// <summary>
		/// Source accumulates across Parse calls, so error messages quote everything fed to this
		/// instance so far.
		/// </summary>
		private string source = "";
		private FormatExpression current;
		private bool hasFormatters;
		private string functionName = "";
		private ObjectList parameters = new ObjectList();
		private ObjectList parts;
		private string literal = "";
		/// <summary>
		/// Counts brackets nested inside a name, so an inner ']' does not close the expression; for
		/// "[a[1]]" the inner pair leaves the depth at 0 again before the outer ']' closes it.
		/// </summary>
		private int bracketDepth;
		private TextBuffer buffer;
		private ParseNode parseContext;
		/// <summary>
		/// Escape states return to the state saved here once the escaped character has been
		/// consumed.
		/// </summary>
		private int previousState = NORMAL;
		private int state = NORMAL;
		private int parenDepth;

		/// <summary>
		/// Creates a new formatter by parsing the specified format.
		/// </summary>
		/// <param name="format"> The text that specifies the formatter format.
		/// </param>
		/// <param name="ss"> The MIROREL parse context. This is used for error
		/// reporting.
		/// </param>
		/// <param name="preParse"> The trigger to indiate that we only want to use this instalce as a place holder during pre-parse
		/// stage.
		/// </param>
		public FormatString (string format, ParseNode ss, bool preParse)
		{
			// Pre-parse instances skip Finish, so unbalanced input is not reported for them and
			// the buffer is kept for further Parse calls.
			this.parts = new ObjectList();
			this.hasFormatters = false;
			this.parseContext = ss;
			this.literal = "";
			// The extra 32 characters leave room for escapes without an early resize.
			buffer = new TextBuffer (format.Length + 32);
			Parse (format);
			if (!preParse)
				Finish ();
		}
		/// <summary>
		/// Proccesses each char of the specified format and updates the temporary
		/// buffer accordingly.
		/// </summary>
		/// <param name="format"> The text to process
		/// </param>
		/// <exception cref="FormatterError"> If the format is malformed
		/// </exception>
		public void Parse(string format) {
            source = source + format;

            if (format.Length == 0)
            {
                return;
            }


            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                switch (c)
                {

                    case '[':
                        // Text read before the bracket becomes a literal part, keeping parts in
                        // the same order as the source.
                        if (state == NORMAL)
                        {

                            hasFormatters = true;

                            //If anything has been read so far - add it to list of items that comprise this format.
                            if (buffer.GetLength() > 0)
                            {
                                parts.x(buffer.ToString());
                            }

                            current = new FormatExpression();

                            buffer.Truncate(0);
                            state = FORMATTER_NAME;
                            continue;
                        }
                        else if (state == ESCAPE && previousState == NORMAL)
                        {

                            buffer.Append('[');
                            state = previousState;
                            continue;
                        }
                        else if (state == PARAMETER || state == FORMATTER_NAME)
                        {
                            buffer.Append('[');
                            bracketDepth++;
                            continue;
                        }
                        else if (state == FORMATTER_VALUE)
                        {
                            throw new FormatterError("mirorel:format", "Malformed formatter, formatter name must be specified. Evaluating " + source ,parseContext);
                        }

                        break;

                    case ']':
                        // Closing an expression that has a pipe: any pending formatter name
                        // becomes the last step, and the parameter list is replaced so later calls
                        // never share it.
                        if (state == FORMATTER_VALUE)
                        {

                            String s = buffer.ToString().Trim();
                            if (s.Length > 0)
                            {
                                current.steps.x(new FormatterCall(s, this.parameters, format, parseContext));
                            }

                            //Add the evaluators onto the list of items
                            parts.x(current);

                            current = new FormatExpression();
                            this.parameters = new ObjectList();

                            buffer.Truncate(0);
                            state = NORMAL;
                            continue;
                        }
                        else if (state == PARAMETER || state == FORMATTER_NAME)
                        {
                            // Appending '[' operator has to be evaluated before '|' and '(' handling.
                            if (bracketDepth == 0)
                            {
                                if (buffer.GetLength() == 0)
                                {
                                    throw new FormatterError("mirorel:format", "Invalid formatter, attribute name must be specified.",parseContext);
                                }
                                current.attributeName = new FormatString(buffer.ToString().Trim(), parseContext,false);
                                current.steps.x(new FormatterCall(parseContext, format));


                                //Add the evaluators onto the list of items
                                parts.x(current);

                                current = new FormatExpression();

                                buffer.Truncate(0);
                                state = NORMAL;
                            }
                            else
                            {
                                bracketDepth--;
                                buffer.Append(']');
                            }
                            continue;
                       }
                        else if (state == ESCAPE && previousState == NORMAL)
                        {
                            buffer.Append(']');
                            state = previousState;
                            continue;
                        }
                        break;

                    // A backslash escapes only outside expressions or inside quoted arguments; in
                    // other states it is kept literally.
                    case '\\':
                        if (state == NORMAL)
                        {
                            previousState = state;
                            state = ESCAPE;
                            continue;
                        }
                        else if (state == STRLIT || state == STRLIT2)
                        {
                            previousState = state;
                            state = ESCAPED_IN_STRLIT;
                            continue;
                        }
                        else if (state == ESCAPE)
                        {
                            state = previousState;
                            buffer.Append('\\');
                            continue;
                        }
                        break;



                    case '|':
                        if (state == PARAMETER || state == FORMATTER_NAME)
                        {
                            // A pipe inside a nested bracket belongs to the name text; break falls
                            // through so it is appended to the buffer.
                            if (bracketDepth > 0)
							{
								break;
							}
							if (buffer.GetLength() == 0)
							{
								throw new FormatterError("mirorel:format", "Invalid formatter, attribute name must be specified.", parseContext);
							}

							String str = buffer.ToString().Trim();
							current.attributeName = new FormatString(str, parseContext,false);
							buffer.Truncate(0);
							state = FORMATTER_VALUE;
							continue;

                        }
                        else if (state == FORMATTER_VALUE)
                        {
                            String s = buffer.ToString().Trim();
                            if (s.Length > 0)
                            {
                                current.steps.x(new FormatterCall(s, this.parameters, format, parseContext));
                            }
                            this.parameters = new ObjectList();

                            buffer.Truncate(0);
                            state = FORMATTER_VALUE;
                            continue;
                        }
                        break;
                    case '(':
                        // After a pipe, '(' starts the argument list of the formatter named so
                        // far.
                        if (state == FORMATTER_VALUE)
                        {
                            functionName = buffer.ToString().Trim();
                            buffer.Truncate(0);
                            state = CALLED_FUNCTION;
                            continue;
                        }
                        else if (state == PARAMETER || state == FORMATTER_NAME)
                        {
                            // A '(' before any pipe means a static function call: mode 1, with the
                            // text read as the function name and "FUNC" as the step name.
                            if (bracketDepth == 0)
                            {
                                if (buffer.GetLength() == 0)
                                {
                                    throw new FormatterError("mirorel:format", "Invalid formatter, class and function name must be specified.", parseContext);
                                }
                                String str = buffer.ToString().Trim();
                                current.mode = 1;
                                current.attributeName = new FormatString(str, parseContext,false);
                                buffer.Truncate(0);
                                functionName = "FUNC";
                                state = CALLED_FUNCTION;
                                continue;
                            }
                        }
                        else if (state == CALLED_FUNCTION)
                        {
                            buffer.Append('(');
                            parenDepth++;
                            continue;
                        }
                        break;

                    case '.':
                        // Only the first unbracketed dot splits the item name from the attribute;
                        // a second one in the name is an error.
                        if (state == FORMATTER_NAME && bracketDepth == 0)
                        {
                            if (buffer.GetLength() == 0)
                            {
                                throw new FormatterError("mirorel:format", "Invalid formatter, the item name is empty.", parseContext);
                            }
                            if (current.itemName != null)
                            {
                                throw new FormatterError("mirorel:format", "Invalid formatter", parseContext);
                            }

                            current.itemName = new FormatString(buffer.ToString().Trim(), parseContext,false);
                            buffer.Truncate(0);
                            state = PARAMETER;
                            continue;
                        }
                        break;

                    case ',':
                        if (state == CALLED_FUNCTION)
                        {
                            // At depth 0 a comma ends one argument; inside nested parentheses it
                            // stays part of the argument text.
                            if (this.parenDepth == 0)
                            {
                                this.parameters.x(new FormatString(buffer.ToString().Trim(), parseContext,false));
                                buffer.Truncate(0);
                                state = CALLED_FUNCTION;
                            }
                            else
                            {
                                buffer.Append(',');
                            }
                            continue;
                        }
                        else if (state == STRLIT_ARG_DONE)
                        {
                            if (buffer.ToString().Trim().Length > 0)
                            {
                                throw new FormatterError("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, parseContext);
                            }
                        buffer.Truncate(0);
                            state = CALLED_FUNCTION;
                            continue;
                        }
                        break;

                    case ')':
                        if (state == CALLED_FUNCTION)
                        {
                            // For "f(a, b)", "a" is taken at the comma and "b" here; an empty
                            // trailing argument is dropped, so "f()" gets no parameters.
                            if (this.parenDepth == 0)
                            {
                                String s = buffer.ToString().Trim();
                                if (s.Trim().Length > 0)
                                {
                                    this.parameters.x(new FormatString(s, parseContext,false));
                                }
                                current.steps.x(new FormatterCall(functionName, this.parameters, format, parseContext));
                                functionName = "";
                                this.parameters = new ObjectList();

                                buffer.Truncate(0);
                                state = FORMATTER_VALUE;

                            }
                            else
                            {
                                this.parenDepth--;
                                buffer.Append(')');
                            }
                            continue;
                        }
                        else if (state == STRLIT_ARG_DONE)
                        {
                            // Closing right after a quoted argument: the step is added before the
                            // trailing text is checked, so it exists even when the check throws.
                            current.steps.x(new FormatterCall(functionName, this.parameters, format, parseContext));
                            this.functionName = "";
                            this.parameters = new ObjectList();
                            if (buffer.ToString().Trim().Length > 0)
                            {
                                throw new FormatterError("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, parseContext);
                            }
                            buffer.Truncate(0);
                            state = FORMATTER_VALUE;
                            continue;
                        }

                        break;
                    case '\'':
                        if (state == CALLED_FUNCTION)
                        {
                            // A quote starts a string argument only at the top level of the call
                            // and discards any whitespace read before it.
                            if (this.parenDepth == 0)
                            {
                                buffer.Truncate(0);
                                state = STRLIT;
                            }
                            else
                            {
                                buffer.Append('\'');
                            }
                            continue;
                        }
                        else if (state == ESCAPED_IN_STRLIT)
                        {
                            buffer.Append('\'');
                            state = previousState;
                            continue;
                        }
                        else if (state == STRLIT)
                        {
                            // The quoted text is kept untrimmed, unlike unquoted arguments.
                            this.parameters.x(new FormatString(buffer.ToString(), parseContext,false));
                            buffer.Truncate(0);
                            state = STRLIT_ARG_DONE;
                            continue;
                        }
                        break;

                    case '"':
                        if (state == CALLED_FUNCTION)
                        {
                            if (this.parenDepth == 0)
                            {
                                buffer.Truncate(0);
                                state = STRLIT2;
                            }
                            else
                            {
                                buffer.Append('"');
                            }
                            continue;
                        }
                        else if (state == ESCAPED_IN_STRLIT)
                        {
                            buffer.Append('"');
                            state = previousState;
                            continue;
                        }
                        else if (state == STRLIT2)
                        {
                            this.parameters.x(new FormatString(buffer.ToString(), parseContext,false));
                            buffer.Truncate(0);
                            state = STRLIT_ARG_DONE;
                            continue;
                        }
                        break;

                    // \n, \r and \t are translated only after an escape outside expressions;
                    // inside quotes the backslash is kept with the letter.
                    case 'n':
                       if (state == ESCAPE)
                       {
                                buffer.Append('\n');
                                state = previousState;
                                continue;
                       }
                        break;

                    case 'r':
                        if (state == ESCAPE)
                        {
                                buffer.Append('\r');
                                state = previousState;
                                continue;
                        }
                        break;

                    case 't':
                        if (state == ESCAPE)
                        {
                                buffer.Append('\t');
                                state = previousState;
                                continue;
                        }
                        break;

                }


                // An escape before any other character keeps both the backslash and the character;
                // for "\x" the output is "\x".
                if(state == ESCAPE || state == ESCAPED_IN_STRLIT) {
                    buffer.Append("\\" + c);
                    state = previousState;
                }
                else{
                    buffer.Append(c);
                    }

            }
        }

        /// <summary>
        /// Return a string value for this formatter. What this function does is
        /// use the getValue interface to get all the values that constitute
        /// this formatter and then return an appropriately formatted value.
        /// </summary>
        /// <param name="a"> Implementation of interface that will be called to
        /// retrieve values for parameters and attributes.
        /// </param>
        /// <returns> Fomatted string.
        /// </returns>
        public String Render(ExecutionContext a)
		{
			String r = "";

			//If handler is null - that means we are evaluating outside of the processing context. This should NEVER
			//happen because runtime will make sure that mirorel:format is establised before using it.
			if (a == null && hasFormatters)
			{
				throw new FormatterError("mirorel:format", "Strings with formatters can only be evaluated at runtime.",parseContext);

			}

			if (!hasFormatters)
			{
				return this.literal;
			}


			for (int i = 0; i < this.parts.f(); i++)
			{
				Object part = this.parts.h(i);
				if (part is String)
				{
					r = r + ((string) part);
				}
				else
				{
					string s = ((FormatExpression)part).Render(a, parseContext);
					// A single expression part returns its result as is, which may be null; with
					// several parts null results are skipped.
					if (this.parts.f() == 1)
					{
						r = s;
					}
					else if (s != null)
					{
						r += s;
					}

				}
			}
			return r;
		}

		// ---String evaluation -------------------------------
		/// <summary>
		/// Optimizes the internal list and wraps up this formatter. This function
		/// is called when MIRORELParse reaches the end paren for the format
		/// evaluator
		/// </summary>
		/// <exception cref="FormatterError"> If the formatter is malformed
		/// </exception>
		private void Finish()
		{
			// Input that ends inside an expression, escape or string leaves a state other than
			// NORMAL and fails here.
			if (state != NORMAL)
			{
				throw new FormatterError("mirorel:format", "Malformed formatter. Evaluating " + source, parseContext);
			}
			if (!this.hasFormatters)
			{
				// Plain text is stored separately so Render can return it without walking the
				// parts.
				this.literal = buffer.ToString();
			}
			if (buffer.GetLength() > 0)
			{
				this.parts.x(buffer.ToString());
			}
			// Releasing the buffer means Parse cannot run again after Finish.
			buffer = null;
		}

		/// <summary>
		/// Retreives a flag specifying if this formmatter contains any functions
		/// now or at the time when it was evaluated. When a MIROREL handle makes a request
		/// for a stream, this function is called to determine the range that a stream
		/// should be generated for. If no formatters are specified, then the stream
		/// is not effected by extra line feeds and such which might get added as a result
		/// of evaluating a formatter. Otherwise, the stream that is returned gets the entire
		/// template instead of a section in order to make sure that extra line feeds, spaces and such
		/// are included in the the generated stream.
		/// </summary>
		/// <returns> Whether there are functions in this formatter.
		/// </returns>
		public bool HasFormatters()
		{
			return this.hasFormatters;
		}

		/// <summary>
		/// Retreives the string representation of the formatter associated with
		/// this object.
		/// </summary>
		/// <returns> String representation of this formatter.
		/// </returns>
		public override String ToString()
		{
			return source;
		}

		// States 
		private const int NORMAL = 1;

		private const int ESCAPE = 2;

		private const int PARAMETER = 3;

		private const int STRLIT_ARG_DONE = 4;

		private const int CALLED_FUNCTION = 5;

		private const int STRLIT = 6;

		private const int FORMATTER_VALUE = 7;

		private const int FORMATTER_NAME = 8;

		private const int STRLIT2 = 9;

		private const int ESCAPED_IN_STRLIT = 10;
	}

	/// <summary>
	/// This class maintains an individual item. Each element is comprised out of the item
	/// name, attribute, namespace specifier, parameters and functions etc.
	/// </summary>
	internal sealed class FormatExpression
	{
		internal ObjectList steps = new ObjectList();
		internal int mode;
		internal FormatString attributeName = null;
		internal FormatString itemName = null;

		/// <summary>
		/// Retreive the value of this item.
		/// </summary>
		/// <param name="getValue">
		/// </param>
		/// <returns>
		/// </returns>
		public string Render(ExecutionContext getValue,ParseNode ssContext)
		{
			//Process the initial function
			String result = "";

            // The first step reads the source value; each later step receives the previous step's
            // result as its input.
            for (int i = 0; i < steps.f(); i++)
            {
                FormatterCall function = (FormatterCall)steps.h(i);
                if (i == 0)
                {
                    //Evaluate the attribute being used.
                    String strAttr = (attributeName == null) ? null: attributeName.Render(getValue);

                    if (mode == 0)
                    {
                        //It is a item.attribute syntax.

                        DataItem item = null;
                        // Type 2 reads an attribute of an item; type 4 is chosen for '@' names and
                        // reads the "_feeds" item instead.
                        int returnType = 2;
                        bool forceEmpty = false;
                        if (itemName == null)
                        {
                            //No item was specified - use the item being enumerated.
                            forceEmpty = true;
                            item = getValue.l();
                            if (strAttr != null && strAttr.Length > 0 && strAttr[0] == '@')
                            {
                                returnType = 4;
                                item = getValue.xG("_feeds");
                            }

                        }
                        else
                        {

                            // Item names that start with '_' are read with forceEmpty set, the
                            // same as the current item.
                            if (itemName.Render(getValue).StartsWith("_"))
                            {
                                forceEmpty = true;
                            }

                            item = getValue.xT(itemName.Render(getValue));
                            if (item == null)
                            {
                                throw new FormatterError("mirorel:format", "Item " + itemName.Render(getValue) + " specified in the formatter, does not exist.", ssContext);
                            }

                        }

						if (returnType == 4)
						{
							// The leading '@' is removed before the feed lookup.
							result = function.FormatValue(getValue, item, forceEmpty, StringSlicer.T(strAttr, 1), returnType);
						}
						else
						{
							result = function.FormatValue(getValue, item, forceEmpty, strAttr, returnType);
						}

                    }
                    else if (mode == 1)
                    {
                        //It is a MIRORELClass(attr) syntax'
                        String classParam = null;
                        if (itemName != null)
                        {
                            classParam = itemName.Render(getValue);
                        }
                        result = function.EvaluateStatic(getValue, classParam, strAttr);

                    }


                }
                else
                {
                    result = function.FormatWithValue(getValue, result);
                }
            }
            return result;
		}

	}

	/// <summary>
	/// Private helper class to represent a function being called specified in the formatter
	/// </summary>
	internal sealed class FormatterCall
	{

		//Hook up to the std lib string functions.
		private static IFormatter valueFunctions = new ValueFormatter();

		//Hook up to the std feed functions.
		private static IFeedFormatter feedFunctions = new FeedFormatter();

		//Hook up the the std list functions
		private static IItemFormatter itemFunctions = new ItemFormatter();
		private string[] arguments;
		private string formatterName;
		private String evaluationContext = "";
		private ObjectList parameterList;
		private ParseNode parseContext;
		public FormatterCall(ParseNode s, String s1)
		{
			this.parseContext = s;
			this.evaluationContext = s1;
		}

		/// <summary>
		/// Creates a function item by parsing the specified function string.
		/// </summary>
		/// <param name="f"> The string that specifies the function string. Format is
		/// class.methodname. Class names are evaluated using the share api's
		/// from the MelmeTro.MIRORELShareApi
		/// </param>
		/// <param name="paramList"> The list of parameters for this function call.
		/// </param>
		/// <param name="evalCtx"> The context for this function call.
		/// </param>
		/// <exception cref="FormatterError"> If the function could not be resolved.
		/// </exception>
		public FormatterCall(String f, ObjectList paramList, string evalCtx, ParseNode s)
		{
			// Named calls must have a name; only the unnamed constructor leaves formatterName
			// null, which selects the built-in libraries.
			if (f == null || f.Length <= 0)
			{
				throw new FormatterError("mirorel:format", "Malformed formatter, null formatter.", s);
			}

			this.parseContext = s;
			this.formatterName = f;
			this.parameterList = paramList;
			this.evaluationContext = evalCtx;
		}

		/// <summary>
		/// Initialize the array of parameters passed as a list. Each
		/// param item was individually evaluated, but when passed to the function
		/// call, need to be converted to an array of strings.
		/// .
		/// </summary>
		/// <param name="getValue"> The getValue interface for the current context.
		/// </param>
		private void EvaluateParameters(ExecutionContext getValue)
		{
			if (this.parameterList == null)
			{
				return;
			}

			// Arguments are rendered again on every call, because they may contain expressions
			// that change between items.
			this.arguments = new String[this.parameterList.f()];

			for (int i = 0; i < this.parameterList.f(); i++)
			{
				this.arguments[i] = ((FormatString) this.parameterList.h(i)).Render(getValue);
			}


		}

		/// <summary>
		/// Calls the function for the specified item with the specified value.
		/// </summary>
		/// <param name="item"> Item to route the function call on.
		/// </param>
		/// <param name="val"> Value to use for the function call.
		/// </param>
		/// <returns> Result of the function call.
		/// </returns>
		public String FormatValue(ExecutionContext getValue, DataItem item, bool forceEmpty, string val, int type)
		{
			try
			{
				String s = "";
				//Form a paramter stream and evaluate the params.
				EvaluateParameters(getValue);

				if (type == 2)
				{
					//See if the attribute is a "subscription" type attribute and just apply  string functions to it and not the underlying data.
					AttributeFilter spec = AttributeKeys.oY(val);
					if (spec == null)
					{
						throw new FormatterError("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + val, parseContext);
					}
					if (spec.H)
					{
						IItemFormatter oLibrary = this.formatterName == null ? itemFunctions : getValue.xx(this.formatterName);
						DataItem itemToUse = null;
						// A wildcard attribute with no namespace on the current item passes the
						// whole item; otherwise the matching sub-item is looked up.
						if (forceEmpty && (spec.x == null || spec.x.Equals("*")))
						{
							if (spec.K.Equals("*"))
							{
								itemToUse = item;
							}
							else
							{
								itemToUse = item.jr(val, forceEmpty);
							}
						}
						else
						{
							itemToUse = item.jr(val, forceEmpty);
						}


						s = oLibrary.ce(new MirorelItemView(itemToUse), arguments);


					}
					else
					{
						IFormatter oLibrary = this.formatterName == null ? valueFunctions : getValue.h(this.formatterName);
						// The namespace and name are joined as "ns:name" for the value lookup.
						String attr = (spec.x == null) ? spec.K : spec.x + ":" + spec.K;
						ObjectList list = item.jX(attr, forceEmpty);
						string[] strPassList = null;
						// Without an index every value is passed; a missing list becomes a single
						// null value.
						if (!spec.X)
						{
							if (list == null)
							{
								strPassList = new String[1];
								strPassList[0] = null;
							}
							else
							{
								strPassList = new String[list.f()];
								for (int j = 0; j < list.f(); j++)
								{
									strPassList[j] = (String) list.h(j);
								}
							}
						}
						else
						{
							//If value list is empty or the array index crosses
							//value list length - send in null for the value.
							if (list == null || list.f() < spec.o)
							{
								strPassList = new String[1];
								strPassList[0] = null;
							}
							else
							{
								strPassList = new String[1];
								// An index of -1 asks for the value count, and no suffix is
								// allowed with it.
								if (spec.o == -1)
								{
									if (spec.u != null)
									{
										throw new FormatterError("mirorel:format", "Invalid array suffix " + spec.u, parseContext);
									}
									//Special case to get count
									strPassList[0] = "" + list.f();
								}
								else
								{
									strPassList[0] = (String) list.h(spec.o - 1);
								}
							}
						}
						s = oLibrary.cB(strPassList, arguments);
					}
			}
				else if (type == 3)
				{
					// item.enumattr()
					IItemFormatter oLibrary = this.formatterName == null ? itemFunctions : getValue.xx(this.formatterName);
					s = oLibrary.ce(new MirorelItemView(item), arguments);
				}
				else if (type == 4)
				{
					//Feed enum - just take value.
					IFeedFormatter oLibrary = this.formatterName == null ? feedFunctions : getValue.a(this.formatterName);
					ObjectList urlSubs = (ObjectList) getValue.jxv.T(item.U(val));
					if (urlSubs == null || urlSubs.f() == 0)
					{
						throw new FormatterError("mirorel:format", "No feed url found in :" + val, parseContext);
					}

					// The first feed item is formatted with the arguments, each following one with
					// dr, and PW closes the output.
					s = oLibrary.cy(new MirorelItemView((DataItem) urlSubs.h(0)), arguments);

					for (int j = 1; j < urlSubs.f(); j++)
					{
						s += oLibrary.dr(new MirorelItemView((DataItem) urlSubs.h(j)));
					}

					s += oLibrary.PW();
				}


				return s;

			}
			catch (Exception th)
			{
				// Any failure, including a FormatterError from above, is wrapped in one error that
				// rebuilds the expression text, for example "[ title | upper("x") ]".
				bool simple = false;
				String eformatter = "[ " + val;
				if (this.formatterName == null)
				{
					eformatter += " ]";
					simple = true;
				}
				else
				{
					eformatter = eformatter + " | " + this.formatterName;
				}
				String parameters = "";
				if (this.parameterList != null)
				{
					parameters += "(";
					for (int i = 0; i < this.parameterList.f(); i++)
					{
						if (i == 0)
						{
							parameters += "\"";
						}
						else
						{
							parameters += ", \"";
						}
						try
						{
							parameters += ((FormatString) this.parameterList.h(i)).Render(getValue);
						}
						catch (Exception th1)
						{
							parameters = parameters + " FAILED -> " + ((FormatString) this.parameterList.h(i)).ToString() + " <- FAILED ";
						}
						parameters += "\"";
					}
					parameters += ")";
				}

				eformatter += parameters;
				if (!simple)
				{
					eformatter += " ]";
				}

				throw new FormatterError("mirorel:format", "Formatter " + eformatter + " failed in the evaluation of " + this.evaluationContext.Trim() + ". The error was:\n" + ErrorFormatter.a(th), parseContext);
			}
		}


		public String FormatWithValue(ExecutionContext getValue, String val)
		{
			try
			{
				EvaluateParameters(getValue);
				IFormatter ss = getValue.h(this.formatterName);
				String[] param = new String[1];
				param[0] = val;

				String s = ss.cB(param, this.arguments);
				return s;
			}
			catch (Exception th)
			{
				throw CreateValueError(getValue, val, th);
			}
		}

		private FormatterError CreateValueError(ExecutionContext a, String d, Exception e)
		{
			// This assignment changes formatterName for the lifetime of the instance, not only for
			// this message.
			if (this.formatterName == null)
			{
				this.formatterName = "[] - ValueOf";
			}
			string body1 = "";
			if (this.parameterList != null)
			{
				for (int i = 0; i < this.parameterList.f(); i++)
				{
					try
					{
						body1 = body1 + "\n";
						body1 = body1 + ((FormatString) this.parameterList.h(i)).Render(a);
					}
					catch (Exception th)
					{
						body1 = body1 + "Unable to evaluate: "+((FormatString) this.parameterList.h(i)).ToString();
					}
				}
			}
			return new FormatterError("mirorel:format", "Formatter " + this.formatterName + " failed in the evaluation of " + this.evaluationContext.Trim() + ". The error was:\n" + ErrorFormatter.a(e) + "\nValue: " + d + "\nParameters: " + body1, parseContext);
		}


		public String EvaluateStatic(ExecutionContext getValue, String className, String name)
		{

			try
			{
				EvaluateParameters(getValue);

				if (className != null)
				{
					// The class name given is doubled into "name.name" before the call.
					className = className + "." + className;
				}
				else
				{
					// With no class name the default function class is used.
					className = "MelmeTro.MirorelOps.MIRORELFunctions";
				}
				object result = getValue.T(className, name, this.arguments);

				// A null result is passed on as null, not as an empty string.
				return (result == null) ? null : result.ToString();
			}
			catch (Exception th)
			{

				throw this.CreateStaticError(getValue, className, name, th);
			}
		}

		private FormatterError CreateStaticError(ExecutionContext a, String s, String s1, Exception e)
		{
			string frp = "[ " + s + "." + s1;
			string str = "";
			if (this.parameterList != null)
			{
				str += "(";
				for (int i = 0; i < this.parameterList.f(); i++)
				{
					if (i == 0)
					{
						str += "\"";
					}
					else
					{
						str += ", \"";
					}
					try
					{
						str += ((FormatString) this.parameterList.h(i)).Render(a);
					}
					catch (Exception th)
					{
						str = str + " FAILED -> " + ((FormatString) this.parameterList.h(i)).ToString() + " <- FAILED ";
					}
					str += "\"";
				}
				str += ")";
			}
			frp += str;
			frp += " ]";
			return new FormatterError("mirorel:format", "Static function " + frp + " failed in the evaluation of " + this.evaluationContext.Trim() + ". The error was:\n" + ErrorFormatter.a(e), parseContext);
		}

	}
}
