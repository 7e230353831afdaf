/*
 * Parses text containing bracketed formatters into parts, either literal strings or
 * FormatSegments, using a character-at-a-time state machine, then concatenates them on evaluation.
 * Inside brackets, the text before '|' or ']' becomes the segment's name, a prefix before '.'
 * becomes its item name, and each formatter after '|', with optional parameters, becomes a
 * FormatterEvaluator in the segment's call chain. Names and parameters are themselves nested
 * FormatTemplates. Finish must run before rendering: it checks that parsing ended in normal text
 * and stores the trailing text.
 */
using System;
using SqlFunctions;
namespace SqlFunctions
{
	/// <summary><para>FormatTemplate parses a text with formatters and evaluates it. This object is immutable.</para></summary>

	
	internal sealed class FormatTemplate
	{
		/// <summary>
		/// Finishes at once, so a malformed string throws during construction.
		/// </summary>
		public FormatTemplate(string s, ElementNode _mirorel) : this(s, _mirorel, false)
		{
		}
		/// <summary>
		/// Accumulates everything passed to Parse; it is used only in error messages and ToString.
		/// </summary>
		private string source = "";

		private string functionName = "";
		private ObjectList parameters = new ObjectList();
		private string plainText = "";
		
		/// <summary>
		/// The state to return to once an escape sequence has been consumed.
		/// </summary>
		private int previousState = EvaluatorState_NormalText;

		private int state = EvaluatorState_NormalText;
		
		/// <summary> Constructs and parses a new FormatTemplate. </summary>
		public FormatTemplate(string _text, ElementNode _mirorel, bool _deferFinish)
		{
			parts = new ObjectList();
			hasFormatters = false;
			
			this.element = _mirorel;
			plainText = "";
			this.buffer = new TextBuilder(_text.Length + 32);
			Parse(_text);

			if(_deferFinish == false)
			{
				Finish();
			}
		}
		
		/// <summary> Adds the formatting of the passed string to this template. </summary>
		public void Parse(string _exec)
		{
			source += _exec;

			if(_exec.Length == 0)
			{
				return;
			}

			// A case that handles its character continues to the next one; anything else breaks
			// out to the code after the switch, which also resolves a pending escape.
			for (int _index = 0; _index < _exec.Length; _index++)
			{
				char _currentchar = _exec[_index];
				switch (_currentchar)
				{

					// '[' opens a formatter only in normal text, and after a backslash it is
					// literal. Inside a name it counts as nested via bracketDepth, so in "[a[b]c]"
					// the inner ']' does not close the segment. Right after a '|' it is an error.
					case '[': 
						// Literal text collected so far is stored as its own part before the new
						// segment starts.
						if (state == EvaluatorState_NormalText)
						{
							hasFormatters = true;
							if (this.buffer.P() > 0)
							{
								parts.Append(this.buffer.ToString());
							}
							currentSegment = new FormatSegment();
							this.buffer.n(0);
							state = EvaluatorState_FirstFormatter;
							continue;

						}
						else if (state == EvaluatorState_BeginEscape && previousState == EvaluatorState_NormalText)
						{
							//Copy Escape character
							this.buffer.oS('[');
							state = previousState;
							continue;
						}
						else if (state == EvaluatorState_FxnParametersNormalText || state == EvaluatorState_FirstFormatter)
						{
							//Nested _formatters encountered. just accept the characters.
							this.buffer.oS('[');
							this.bracketDepth ++;
							continue;
						}
						else if (state == EvaluatorState_Formatter)
						{
							throw new ScriptException("mirorel:format", "Malformed formatter, formatter name must be specified. Evaluating " + source, this.element);
						}
						
						break;
					
					
					// In formatter state, ']' closes the segment after adding any pending
					// formatter name. In name state at depth 0, the name becomes nameTemplate and
					// a nameless default FormatterEvaluator is added, so "[pk]" gives one segment
					// with one default call. An empty name throws.
					case ']': 
						if (state == EvaluatorState_Formatter)
						{
							// Here a formatter without parentheses, such as "upper" in
							// "[a|upper]", is added. After "upper()" the name was already added on
							// ')', so the buffer is empty at this point.
							string _tmp = this.buffer.ToString().Trim();

							if(_tmp.Length > 0)
							{
								currentSegment.calls.Append(new FormatterEvaluator(_tmp, parameters, _exec, element));
							}
							
							parts.Append(currentSegment);
							currentSegment = new FormatSegment();
							parameters = new ObjectList();
							
							this.buffer.n(0);
							state = EvaluatorState_NormalText;
							continue;
						}
						else if (state == EvaluatorState_FxnParametersNormalText || state == EvaluatorState_FirstFormatter)
						{
							if(this.bracketDepth == 0)
							{
								if(this.buffer.P() == 0)
								{
									throw new ScriptException("mirorel:format", "Invalid formatter, attribute name must be specified.", element);
								}
								
								currentSegment.nameTemplate = new FormatTemplate(this.buffer.ToString().Trim(), element, false);
								//add default formatter
								currentSegment.calls.Append(new FormatterEvaluator(element, _exec));
								
								parts.Append(currentSegment);
								currentSegment = new FormatSegment();
								this.buffer.n(0);
								state = EvaluatorState_NormalText;
								continue;
							}
							else
							{
								this.bracketDepth --;
								this.buffer.oS(']');
								continue;
							}
						}
						else if (state == EvaluatorState_BeginEscape && previousState == EvaluatorState_NormalText)
						{
							//Copy Escape character
							this.buffer.oS(']');
							state = previousState;
							continue;						
						}
						break;
					
					// A backslash starts an escape in normal text or inside a quoted parameter; a
					// second backslash right after one in normal text yields a single backslash.
					case '\\': 
						if (state == EvaluatorState_NormalText)
						{
							previousState = state;
							state = EvaluatorState_BeginEscape;
							continue;
						}
						else if (state == EvaluatorState_FxnParamQuoteStart || state == EvaluatorState_FxnParamDQuoteStart)
						{
							previousState = state;
							state = EvaluatorState_FxnParametersBackSlash;
							continue;
						}
						else if (state == EvaluatorState_BeginEscape)
						{
							state = previousState;
							this.buffer.oS('\\');
							continue;
						}
						
						break;
					
					// After a name, at depth 0, '|' stores the name and switches to formatter
					// state. After a formatter name it completes that formatter, which allows
					// chains such as "[a|f|g]".
					case '|':
						if (state == EvaluatorState_FxnParametersNormalText || state == EvaluatorState_FirstFormatter)
						{
							if(this.bracketDepth != 0)
							{
								break;
							}

							if(this.buffer.P() == 0)
							{
								throw new ScriptException("mirorel:format", "Invalid formatter, attribute name must be specified.", element);
							}

							string _attr = this.buffer.ToString().Trim();
						
							currentSegment.nameTemplate = new FormatTemplate(_attr, element, false);

							this.buffer.n(0);
							state = EvaluatorState_Formatter;
							continue;
						}
						else if (state == EvaluatorState_Formatter)
						{
							string _tmp = this.buffer.ToString().Trim();
							if(_tmp.Length > 0)
							{
								currentSegment.calls.Append(new FormatterEvaluator(_tmp, parameters, _exec, element));
							}

							parameters = new ObjectList();
							this.buffer.n(0);
							state = EvaluatorState_Formatter;
							continue;
						}
						
						break;
                  
					// After a formatter name, '(' stores that name and starts parameter parsing.
					// Directly after a name at depth 0, it turns the segment into a static call
					// (kind 1) whose name is the nameTemplate and whose function name is "FUNC".
					// Within parameters, nested '(' is counted by parenDepth.
					case '(': 
						if (state == EvaluatorState_Formatter)
						{
							functionName = this.buffer.ToString().Trim();
							this.buffer.n(0);
							state = EvaluatorState_ParameterParse;
							continue;
						}
						if(state == EvaluatorState_FxnParametersNormalText || state == EvaluatorState_FirstFormatter)
						{
							if(this.bracketDepth == 0)
							{
								if(this.buffer.P() == 0)
								{
									throw new ScriptException("mirorel:format", "Invalid formatter, class and function name must be specified.", element);
								}

								string _cls = this.buffer.ToString().Trim();
						
								currentSegment.kind = 1;
								currentSegment.nameTemplate = new FormatTemplate(_cls, element, false);
								this.buffer.n(0);
								functionName = "FUNC";
								state = EvaluatorState_ParameterParse;
								continue;
							}
						}
						if (state == EvaluatorState_ParameterParse)
						{
							this.buffer.oS('(');
							parenDepth++;
							continue;
						}
						
						break;
                  
					// Only the first '.' at depth 0 in a name splits off the item, because the
					// state changes afterwards. So "[a.b.c]" has item "a" and name "b.c".
					case '.': 
						if(state == EvaluatorState_FirstFormatter && this.bracketDepth == 0)
						{
							//The attribute is an item value
					
							if(this.buffer.P() == 0)
							{
								throw new ScriptException("mirorel:format", "Invalid formatter, the item name is empty.", element);
							}
								
							if(currentSegment.itemName != null)
							{
								throw new ScriptException("mirorel:format", "Invalid formatter", element);
							}

							currentSegment.itemName = new FormatTemplate(this.buffer.ToString().Trim(), element, false);
							this.buffer.n(0);
							state = EvaluatorState_FxnParametersNormalText;
							continue;
						}
                        
						break;
                  
					// At paren depth 0 a comma ends an unquoted, trimmed parameter. After a
					// closing quote, only whitespace may appear before the comma.
					case ',': 
						if (state == EvaluatorState_ParameterParse)
						{
							if (parenDepth == 0)
							{
								parameters.Append(new FormatTemplate(this.buffer.ToString().Trim(), element, false));
								this.buffer.n(0);
								state = EvaluatorState_ParameterParse;
								continue;
							}
							else
							{
								this.buffer.oS(',');
								continue;
							}
						}
						else if(state == EvaluatorState_FxnParamEnd)
						{
							if(this.buffer.ToString().Trim().Length > 0)
							{
								throw new ScriptException("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, element);
							}

							this.buffer.n(0);
							state = EvaluatorState_ParameterParse;
							continue;
						}
						
						break;
                  
					// At depth 0, ')' ends the list and a final unquoted parameter is added only
					// if non-empty: "f()" has no parameters and "f(a,)" has one. The formatter is
					// added to the segment's calls at this point.
					case ')': 
						if (state == EvaluatorState_ParameterParse)
						{
							if (parenDepth == 0)
							{
								string _tval = this.buffer.ToString().Trim();
								if (_tval.Trim().Length > 0)
								{
									parameters.Append(new FormatTemplate(_tval, element, false));
								}
								currentSegment.calls.Append(new FormatterEvaluator(functionName, parameters, _exec, element));	
								functionName = "";
								parameters = new ObjectList();

								this.buffer.n(0);
								state = EvaluatorState_Formatter;
								continue;
							}
							else
							{
								parenDepth--;
								this.buffer.oS(')');
								continue;
							}
						}
						else if(state == EvaluatorState_FxnParamEnd)
						{
							currentSegment.calls.Append(new FormatterEvaluator(functionName, parameters, _exec, element));	
							functionName = "";
							parameters = new ObjectList();

							if(this.buffer.ToString().Trim().Length > 0)
							{
								throw new ScriptException("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, element);
							}

							this.buffer.n(0);
							state = EvaluatorState_Formatter;
							continue;
						}
						
						break;
                  
					// At depth 0 a quote opens a quoted parameter. Its closing quote stores the
					// buffer untrimmed, so spaces inside the quotes survive; inside nested
					// parentheses the quote is ordinary text.
					case '\'': 
						if (state == EvaluatorState_ParameterParse)
						{
							if (parenDepth == 0)
							{
								this.buffer.n(0);
								state = EvaluatorState_FxnParamQuoteStart;
								continue;
							}
							else
							{
								this.buffer.oS('\'');
								continue;
							}
						}
						else if (state == EvaluatorState_FxnParametersBackSlash)
						{
							this.buffer.oS('\'');
							state = previousState;
							continue;
						}
						else if(state == EvaluatorState_FxnParamQuoteStart)
						{
							parameters.Append(new FormatTemplate(this.buffer.ToString(), element, false));
							this.buffer.n(0);
							state = EvaluatorState_FxnParamEnd;
							continue;
						}
						
						break;
                  
					case '"': 
						if (state == EvaluatorState_ParameterParse)
						{
							if (parenDepth == 0)
							{
								this.buffer.n(0);
								state = EvaluatorState_FxnParamDQuoteStart;
								continue;
							}
							else
							{
								this.buffer.oS('"');
								continue;
							}
						}
						else if (state == EvaluatorState_FxnParametersBackSlash)
						{
							this.buffer.oS('"');
							state = previousState;
							continue;
						}
						else if (state == EvaluatorState_FxnParamDQuoteStart)
						{
							parameters.Append(new FormatTemplate(this.buffer.ToString(), element, false));
							this.buffer.n(0);
							state = EvaluatorState_FxnParamEnd;
							continue;
						}
						
						break;
                  
					// n, r and t become newline, carriage return and tab only after a backslash in
					// normal text. Inside a quoted parameter, "\n" reaches the fallback and keeps
					// its backslash.
					case 'n': 
						if (state == EvaluatorState_BeginEscape)
						{
							this.buffer.oS('\n');
							state = previousState;
							continue;
						}
						
						break;
                  
					case 'r': 
						if (state == EvaluatorState_BeginEscape)
						{
							this.buffer.oS('\r');
							state = previousState;
							continue;
						}
						
						break;
                  
					case 't': 
						if (state == EvaluatorState_BeginEscape)
						{
							this.buffer.oS('\t');
							state = previousState;
							continue;
						}
						
						break;
				}
				// An escape followed by a character no case consumed puts the backslash back in
				// front of it, so "\x" stays "\x".
				if (state == EvaluatorState_BeginEscape || state == EvaluatorState_FxnParametersBackSlash)
				{
					this.buffer.oS("\\" + _currentchar);
					state = previousState;
				}
				else
				{
					this.buffer.oS(_currentchar);
				}
			}
		}

		/// <summary> Returns the resultant string by parsing through the series of Formatters, applying functions, etc.</summary>
		public string Evaluate(RequestContext _cd)
		{
			string val = "";

			if(this.buffer != null)
			{
				Finish();
			}

			if(_cd == null && hasFormatters == true)
			{
				throw new ScriptException("mirorel:format", "Strings with formatters can only be evaluated at runtime.", element);
			}

			if(hasFormatters == false)
			{
				return plainText;
			}

			for(int i = 0;i < parts.GetCount();i++)
			{
				object temp = parts.GetAt(i);
				if(temp is string)
				{
					val = val + (string)temp;
				}
				else
				{
					string g = ((FormatSegment)temp).Render(_cd, element);
					if(parts.GetCount() == 1)
					{
						//do not add formatter internal error message with regular text
						val = g;
					}
					else if(g != null)
					{
						val += g;
					}
				}
			}

			return val;
		}

		/// <summary> Cleanup for Formatters</summary>
		private void Finish()
		{
			// Input that ends inside a formatter, a parameter list or an escape (for example
			// "abc\") is rejected here.
			if (state != EvaluatorState_NormalText)
			{
				throw new ScriptException("mirorel:format", "Malformed formatter. Evaluating " + source, element);
			}

			if (state == EvaluatorState_BeginEscape)
			{
				this.buffer.oS('\\');
			}
			// plainText is what Evaluate returns when there are no formatters; the parts list is
			// used only when formatters exist.
			if (hasFormatters == false)
			{
				plainText = this.buffer.ToString();
			}

			if (this.buffer.P() > 0)
			{
				parts.Append(this.buffer.ToString());
			}
			// A null buffer marks the template as finished, which is how Evaluate knows not to run
			// Finish again.
			this.buffer = null;
		}

		public bool HasFormatters()
		{
			return hasFormatters;
		}

		public override string ToString()
		{
			return source;
		}

		const int EvaluatorState_NormalText = 1;  //Keep accepting characters into a buffer till a formatter start is found '['
		const int EvaluatorState_Formatter = 7;  //Flag if inside a mirorel formatter (not an attribute selector): '|' in '[%Id|ValueOf()]'
		const int EvaluatorState_ParameterParse = 5;  //Sitting and processing and accepting (src buffer) the Params for the _mirorel.
		const int EvaluatorState_FxnParamEnd = 4; //End of a Parameter parsing state. '[%Id|ValueOf(%a, "20") ]'.
		const int EvaluatorState_FxnParamQuoteStart = 6; //Start of a Parameter that is quoted by '
		const int EvaluatorState_FxnParamDQuoteStart = 9; //Start of a Parameter that is quoted by "
		const int EvaluatorState_BeginEscape = 2; //From NormalText state, '\' was found, if next char is n, r, t, [, ] or \ then special case is dealt with else backslash character is accepted with current char

		const int EvaluatorState_FirstFormatter = 8; //Accepting the attribute selector after '[', e.g. '%a' in '[%a]'
		const int EvaluatorState_FxnParametersNormalText = 3; //Accepting the attribute name after an item name, e.g. 'status' in '[rs.status]'
		
		const int EvaluatorState_FxnParametersBackSlash = 10; //When there is a \ inside the parameters. Can be \\ or \' or \"

		/// <summary>
		/// bracketDepth counts '[' nested inside a name, and parenDepth counts '(' nested inside a
		/// parameter list; each must be 0 for the closing character to take effect.
		/// </summary>
		int bracketDepth = 0;

		int parenDepth = 0; //Nested Params

		ElementNode element = null;

		TextBuilder buffer = null;

		FormatSegment currentSegment = null;

		bool hasFormatters = false;

		ObjectList parts = null;
	}
}
