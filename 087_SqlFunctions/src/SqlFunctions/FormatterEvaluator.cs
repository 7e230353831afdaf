/*
 * Runs one formatter call from a FormatSegment. A nameless instance uses the shared default
 * formatters, while a named one resolves its implementation from the RequestContext by name.
 * Parameter templates are re-evaluated on every call. Evaluate serves the first call of a chain,
 * chosen by type code; EvaluateValue serves each later call, fed the previous string; CallStatic
 * serves static-function segments. Any failure is rethrown as a ScriptException that describes the
 * formatter, its evaluated parameters and the whole expression.
 */
using System;
using SqlFunctions;
namespace	SqlFunctions
{

	/// <summary><para>Evaluates one formatter call of a format expression, or the default formatter when no formatter name is given.</para><para>Once created, the formatter can be evaluated at runtime to produce a string.</para></summary>
	internal sealed class FormatterEvaluator
	{
		/// <summary>
		/// Shared by all instances and used whenever functionName is null.
		/// </summary>
		private static TableLoader DefaultValueFormatter = new AttributeFunction();
		private static Formatter DefaultFeedFormatter = new ItemTableFormatter();
		private static FunctionLoader DefaultItemFormatter = new ItemAttributesFunction();

		private ObjectList parameters;
		private string[] parameterValues;
		private string functionName;
		private ElementNode element;
		private string expression = "";

		public FormatterEvaluator(ElementNode _mirorel, string _expression)
		{
			element = _mirorel;
			this.expression = _expression;
		}

		/// <summary>Constructs and initializes a named formatter </summary>
		public FormatterEvaluator(string _funcname, ObjectList _params, string _expression, ElementNode _mirorel)
		{
			if(_funcname == null || _funcname.Length <= 0)
			{
				throw new ScriptException("mirorel:format", "Malformed formatter, null formatter.", _mirorel);
			}

			element = _mirorel;
			functionName = _funcname;
			parameters = _params;
			this.expression = _expression;
		}

		/// <summary>
		/// Overwrites the instance's parameterValues on each call; with no parameter list it leaves
		/// the field as it was, which is null for a nameless instance.
		/// </summary>
		private void EvaluateParameters(RequestContext _cd)
		{
			if(parameters == null)
			{
				return;
			}
			parameterValues = new string[parameters.GetCount()];
			for(int i = 0;i < parameters.GetCount();i++)
			{
				parameterValues[i] = ((FormatTemplate)parameters.GetAt(i)).Evaluate(_cd);
			}
		}

		/// <summary>Evaluates a formatter and returns the result as a string.</summary>
		public string Evaluate(RequestContext _cd, AttributeItem _rsi, bool _useprivate, string _attrname, int _type)
		{
			try
			{
				string val = "";

				EvaluateParameters(_cd);

				// Type 2 parses the attribute name. A wildcard name goes to an item-level
				// formatter; any other name goes to a value-level formatter applied to that
				// attribute's values.
				if(_type == 2)
				{
					ParsedItemName _rsp_attr = MirorelUtils.ParseItemName(_attrname);

					if(_rsp_attr != null)
					{
						if(_rsp_attr.HasWildcard == true)
						{
							
							FunctionLoader _formatter = null;

							if (functionName == null)
							{
								_formatter = DefaultItemFormatter;
							}
							else
							{
								_formatter = _cd.ResolveLoader(functionName);
							}

							AttributeItem _usethis_rsi = null;
							// The whole item is passed on only for private access with no
							// namespace or a "*" namespace and a "*" name; every other wildcard
							// goes through SelectAttributes.
							if(_useprivate == true && (_rsp_attr.Namespace == null || _rsp_attr.Namespace.Equals("*")) && _rsp_attr.ItemName.Equals("*"))
							{
								_usethis_rsi = _rsi;
							}	
							else
							{
								_usethis_rsi = _rsi.SelectAttributes(_attrname, _useprivate);
							}
							
							val = _formatter.FormatAttributes(new MirorelItemAdapter(_usethis_rsi), parameterValues);
						}
						else
						{
							TableLoader _formatter = null;

							if (functionName == null)
							{
								_formatter = DefaultValueFormatter;
							}
							else
							{
								_formatter = _cd.ResolveTable(functionName);
							}

							string _complete_attr_string;
							_complete_attr_string = _rsp_attr.Namespace == null ? _rsp_attr.ItemName : _rsp_attr.Namespace + ":" + _rsp_attr.ItemName;

							ObjectList _attrvalues = _rsi.FindValues(_complete_attr_string, _useprivate);

							string[] _values = null;
							// Without a version, all values are passed, or a single null when the
							// attribute is missing. With one, VersionNumber selects a single value
							// one-based, so 2 over [x, y] gives y. VersionNumber -1 with no
							// Version text gives the value count, and an out-of-range number gives
							// a single null.
							if(_rsp_attr.HasVersion == false)
							{
								if(_attrvalues == null)
								{
									_values = new string[1];
									_values[0] = null;
								}
								else
								{
									_values = new string[_attrvalues.GetCount()];
									for(int i = 0;i < _attrvalues.GetCount();i++)
									{
										_values[i] = (string)_attrvalues.GetAt(i);
									}
								}
							}
							else
							{
								if(_attrvalues == null || _attrvalues.GetCount() < _rsp_attr.VersionNumber)
								{
									_values = new string[1];
									_values[0] = null;
								}
								else
								{
									_values = new string[1];

									if(_rsp_attr.VersionNumber == -1)
									{
										if(_rsp_attr.Version != null)
										{
											throw new ScriptException("mirorel:format", "Invalid array suffix " + _rsp_attr.Version, element);
										}

										_values[0] = "" + _attrvalues.GetCount();
									}
									else
									{
										_values[0] = (string)_attrvalues.GetAt((_rsp_attr.VersionNumber - 1));
									}
								}
							}

							val = _formatter.Evaluate(_values, parameterValues);
						}
					}
					else
					{
						throw new ScriptException("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + _attrname, element);
					}
				}
				else if(_type == 3)
				{
					FunctionLoader _formatter = null;

					if (functionName == null)
					{
						_formatter = DefaultItemFormatter;
					}
					else
					{
						_formatter = _cd.ResolveLoader(functionName);
					}
			
					val = _formatter.FormatAttributes(new MirorelItemAdapter(_rsi), parameterValues);
				}
				else if(_type == 4)
				{
					Formatter _feedformatter = null;

					if (functionName == null)
					{
						_feedformatter = DefaultFeedFormatter;
					}
					else
					{
						_feedformatter = _cd.ResolveService(functionName);
					}

					ObjectList _feedurls = (ObjectList)(_cd.variables.GetValue(_rsi.GetValue(_attrname)));

					if(_feedurls == null || _feedurls.GetCount() == 0)
					{
						throw new ScriptException("mirorel:format", "No feed url found in :" + _attrname, element);
					}

					val = _feedformatter.GetHeader(new MirorelItemAdapter((AttributeItem)_feedurls.GetAt(0)), parameterValues);

					for(int i = 1;i < _feedurls.GetCount();i++)
					{					
						val += _feedformatter.FormatTable(new MirorelItemAdapter((AttributeItem)_feedurls.GetAt(i)));
					}

					val += _feedformatter.GetFooter();
				}
				return val;
			}
			catch(System.Exception e)
			{				
				// Rebuilds a readable form of the call, such as [ status | upper("x") ], for the
				// error message. Parameters are evaluated again here, and one that fails is marked
				// inline instead of throwing.
				bool _noname = false;

				string val = "[ " + _attrname;

				if(functionName == null)
				{
					val += " ]";
					_noname = true;
				}
				else
				{
					val += " | " + functionName;
				}

				string _param_line = "";

				if(parameters != null)
				{
					_param_line += "(";
					for(int i = 0;i < parameters.GetCount();i++)
					{
						if(i == 0)
						{
							_param_line += "\"";
						}
						else
						{
							_param_line += ", \"";
						}

						try
						{
							_param_line += ((FormatTemplate)parameters.GetAt(i)).Evaluate(_cd);
						}
						catch(System.Exception)
						{
							_param_line += " FAILED -> " + ((FormatTemplate)parameters.GetAt(i)).ToString() + " <- FAILED ";
						}

						_param_line += "\"";
					}
					_param_line += ")";
				}

				val += _param_line;

				if(_noname == false)
				{
					val += " ]";
				}
				
				throw new ScriptException("mirorel:format", "Formatter " + val + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + ExceptionFormatter.H(e), element);
			}
		}

		/// <summary>
		/// The previous formatter's result is passed as a one-element value array; this relies on
		/// functionName being set.
		/// </summary>
		public string EvaluateValue(RequestContext _cd, string _val)
		{
			try
			{
				EvaluateParameters(_cd);
							
				TableLoader _formatter = _cd.ResolveTable(functionName);
								
				string[] _comp = new string[1];
				_comp[0] = _val;
					
				return _formatter.Evaluate(_comp, parameterValues);
			}
			catch(System.Exception e)
			{
				throw BuildException(_cd, _val, e);
			}			
		}
		/// <summary>
		/// For a nameless formatter this stores "[] - ValueOf" in functionName, and later messages
		/// from this instance reuse it.
		/// </summary>
		private ScriptException BuildException(RequestContext _cd, string _val, System.Exception e)
		{
			if(functionName == null)
			{
				functionName = "[] - ValueOf";
			}

			string _params = "";

			if(parameters != null)
			{
				for(int i = 0; i < parameters.GetCount(); i++)
				{
					try
					{
						_params += "\n";
						_params += ((FormatTemplate)parameters.GetAt(i)).Evaluate(_cd);
					}
					catch(System.Exception)
					{
						_params += "Unable to evaluate: " + ((FormatTemplate)parameters.GetAt(i)).ToString();
					}
				}
			}

			return new ScriptException("mirorel:format", "Formatter " + functionName + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + ExceptionFormatter.H(e) + "\nValue: " + _val + "\nParameters: " + _params, element);
		}

		/// <summary>
		/// With no class, the implicit function class is used. A null result is returned as null;
		/// otherwise its ToString is returned.
		/// </summary>
		public string CallStatic(RequestContext _cd, string _class, string _functionname)
		{
			try
			{
				EvaluateParameters(_cd);

				if(_class != null)
				{
					_class = _class + "." + _class;
				}
				else
				{
					_class = "MelmeTro.MirorelOps.MIRORELFunctions" ; //Implicit class
				}

				object result = _cd.HandleRequest(_class, _functionname, parameterValues);

				if(result == null)
				{
					return null;
				}
				
				return result.ToString();
			}
			catch(System.Exception e)
			{				
				throw BuildException(_cd, _class, _functionname, e);
			}
		}
		/// <summary>
		/// Builds a message of the form [ class.function("p1", "p2") ] along with the expression
		/// and the original error; any parameter that fails to evaluate is marked inline.
		/// </summary>
		private ScriptException BuildException(RequestContext _cd, string _class, string _functionname, System.Exception e)
		{	
			string val = "[ " + _class + "." + _functionname;
			string _param_line = "";

			if(parameters != null)
			{
				_param_line += "(";
				for(int i = 0;i < parameters.GetCount();i++)
				{
					if(i == 0)
					{
						_param_line += "\"";
					}
					else
					{
						_param_line += ", \"";
					}

					try
					{
						_param_line += ((FormatTemplate)parameters.GetAt(i)).Evaluate(_cd);
					}
					catch(System.Exception)
					{
						_param_line += " FAILED -> " + ((FormatTemplate)parameters.GetAt(i)).ToString() + " <- FAILED ";
					}

					_param_line += "\"";
				}
				_param_line += ")";
			}

			val += _param_line;
			val += " ]";
				
			return new ScriptException("mirorel:format", "Static function " + val + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + ExceptionFormatter.H(e), element);
		}

	}//End of class
}//End of namespace
