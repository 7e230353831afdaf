/*
 * Implements the enum keyword. The constructor turns its configuration attributes into
 * FormatTemplates and rejects mixing list mode, range mode, and item, prefix or namespace mode. At
 * run time RunEnumeration picks one mode. It pushes a per-keyword scratch item as both input and
 * output, fills _value, _index, _attr and _count on it for each step, and hands off to
 * RunIteration, which sets _separator, runs the first section once, then runs the children.
 * Afterwards the scratch item is cleared and popped, and the last section runs only if an
 * iteration began. EmitCode writes the same structure out through a DefaultCodeBuilder instead.
 */
using System;
using SqlFunctions;
namespace SqlFunctions
{
	/// <summary> EnumerateKeyword iterates through the values of an attribute, the attributes of an item, a list or a range.</summary>
	internal sealed partial class EnumerateKeyword : BaseTag, ICondition2
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
		/// <summary>
		/// GetKeyFor picks from this descriptor the label used in every error message this keyword
		/// raises.
		/// </summary>
		internal static KeywordDescriptor keywordInfo = new KeywordDescriptor("enum", "mirorel:enum", "api:enum", "arc:enum", new string[] {});

		private string label;

		/// <summary>
		/// When set, this overrides separator for the _separator value seen by the children.
		/// </summary>
		private FormatTemplate listSeparator = null;

		private FormatTemplate attrPrefix = null; //name of attribute from which to start enumeration
		private FormatTemplate recurse = null;
		private FormatTemplate list = null;

		///used with range. It indicates beginning and ending of enumeration
		private FormatTemplate range = null;
		private FormatTemplate separator = null;
		/// <summary>
		/// Set from the expand attribute. When true, a multi-valued attribute gives one iteration
		/// per value instead of one joined value.
		/// </summary>
		private bool expand = false;
		private FormatTemplate itemName = null;
		private FormatTemplate ns = null;
		private ElementNode element = null;
		private FirstElement firstElement = null;
		private LastKeyword lastKeyword = null;

		/// <summary>
		/// Created on the first run under a unique name from the context, then reused by every
		/// later run of this keyword instance.
		/// </summary>
		private AttributeItem enumItem = null;
		/// <summary>
		/// Reset at the start of each run and set by the first iteration. It decides whether the
		/// first section runs, whether the separator is blanked, and whether the last section runs.
		/// </summary>
		private bool started = false;
		
		/// <summary>
		/// When set, these delegates are used instead of the first and last elements and the child
		/// walk.
		/// </summary>
		private SectionDelegate childrenCallback;
		private SectionDelegate firstCallback;
		private SectionDelegate lastCallback;

		public EnumerateKeyword(ElementNode _mirorel)
		{
			label = keywordInfo.GetKeyFor(_mirorel);
			element = _mirorel;
			
			ItemEnumerator i = this.element.ecv.CreateReader();
			while(i.lA())
			{
				ConfigAttribute _item = ((ConfigAttribute)i.lV());
				string _attr = _item.f();
				string _value = _item.k();

				// Attributes are checked in this order. Any name beginning with "sep" or
				// "listseparator" is accepted, and any unrecognised name rejects the element at
				// construction.
				if(StringHelper.n(_attr, "item"))
				{
					itemName = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "attr") || StringHelper.n(_attr, "prefix"))
				{
					attrPrefix = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "ns"))
				{
					ns = new FormatTemplate(_value, element);
				}
				else if(_attr.StartsWith("sep"))
				{
					separator = new FormatTemplate(_value, element);
				}
				else if(_attr.StartsWith("listseparator"))
				{
					listSeparator = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "range"))
				{
					range = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "list"))
				{
					list = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "recurse"))
				{
					recurse = new FormatTemplate(_value, element);
				}
				else if(StringHelper.n(_attr, "expand"))
				{
					expand = StringHelper.n(_value, "true");
				}
				else
				{
					throw new ScriptException(GetLabel(), "Unknown attribute " + _attr + ".", element);
				}
			}

			// Rejects configurations that mix modes, before any run happens: prefix with
			// namespace, list with item, prefix, namespace or range, and range with item, prefix
			// or namespace.
			if(ns != null && attrPrefix != null)
			{
				throw new ScriptException(GetLabel(), "An item can be enumerated based on a prefix OR a namespace, not both.", element);
			}

			if(list != null)
			{
				if(itemName != null || attrPrefix != null || ns != null || range != null)
				{
					throw new ScriptException(GetLabel(), "Only list and separator may be specified when enumerating through a list.", element);
				}
			}

			if(range != null)
			{
				if(itemName != null || attrPrefix != null || ns != null)
				{
					throw new ScriptException(GetLabel(), "Item, prefix or separator should not be specified while enumerating through a range", element);
				}
			}
		}

		/// <summary> Runs the section that precedes the first iteration. </summary>
		protected internal void RunFirst(RequestContext _cd)
		{
			if(firstCallback != null)
			{
				firstCallback(_cd);
			}
			else if(firstElement != null)
			{
				firstElement.Execute(_cd);
			}
		}

		/// <summary>
		/// Without a callback, walks the child elements in order and runs each one's tag; children
		/// without a tag are skipped.
		/// </summary>
		protected internal void RunChildren(RequestContext _cd)
		{
			if(childrenCallback != null)
			{
				childrenCallback(_cd);
			}
			else
			{
				if(this.element == null)
				{
					return;
				}
			
				ItemEnumerator i = this.element.w().CreateReader();
				while(i.lA())
				{
					BaseTag _child = (BaseTag)((ElementNode)i.lV()).eda;
					if(_child != null)
					{
						_child.WN(_cd);
					}
				}
			}
		}

		protected internal void RunLast(RequestContext _cd)
		{
			if(lastCallback != null)
			{
				lastCallback(_cd);
			}
			else if(lastKeyword != null)
			{
				lastKeyword.Run(_cd);
			}
		}

		/// <summary>
		/// Only FirstElement and LastKeyword nodes are recorded, and a later one of the same kind
		/// replaces the earlier one.
		/// </summary>
		public void LinkHandler(ElementNode _mirorel)
		{
			if(_mirorel.eda is FirstElement)
			{
				this.element.i(_mirorel);//make sure _mirorel:first is child and not sibling of _mirorel:enum
				firstElement = (FirstElement)_mirorel.eda;
			}
			else if(_mirorel.eda is LastKeyword)
			{
				this.element.i(_mirorel);//make sure _mirorel:last is child and not sibling of _mirorel:enum
				lastKeyword = (LastKeyword)_mirorel.eda;
			}
		}

		/// <summary>
		/// The separator defaults to ",", the separator attribute replaces it, and listseparator
		/// wins over both. The first iteration runs the first section and gets an empty separator,
		/// so values a, b, c see "", ",", ",". A StopException ends only the current iteration,
		/// while BreakException is left for RunEnumeration to catch.
		/// </summary>
		private static void RunIteration(EnumerateKeyword _kw, RequestContext _cd)
		{
			try
			{
				string _separator = ",";

				if(_kw.separator != null)
				{
					_separator = _kw.separator.Evaluate(_cd);
				}

				if(_kw.listSeparator != null)
				{
					_separator= _kw.listSeparator.Evaluate(_cd);
				}

				if(_kw.started == false)
				{
					_kw.RunFirst(_cd);

					//No need to seperate first item 
					_separator = "";
				}

				_kw.started = true;
				
				_kw.enumItem.ReplaceAttribute("_separator", _separator);
				
				_kw.RunChildren(_cd);
			}
			catch(StopException)
			{
				//Continue if a loop control has been encountered.
			}
		}

		/// <summary>
		/// Split treats each character of the separator as its own delimiter, not the whole string.
		/// For example, "a\n\nb" gives three chunks, so _count is 3, and the empty middle chunk is
		/// skipped, leaving iterations with _index 1 and 3. Note that the separator attribute
		/// serves both as the split delimiter here and as the _separator value in RunIteration.
		/// </summary>
		private static void EnumerateList(EnumerateKeyword _kw, RequestContext _cd)
		{
			//split list by newline and traverse each chunk
						
			string _list = _kw.list.Evaluate(_cd);
			string _separator = "\n";

			if(_kw.separator != null)
			{
				_separator = _kw.separator.Evaluate(_cd);				
			}
						
			string[] _split = _list.Split(_separator.ToCharArray());
			
			_kw.enumItem.ReplaceAttribute("_count", "" + _split.Length);

			for(int i = 0;i < _split.Length;i++)
			{
				string _val = _split[i].Trim();

				if(_val.Equals("") == false)
				{
					_kw.enumItem.ReplaceAttribute("_index", "" + (i + 1));
					_kw.enumItem.ReplaceAttribute("_value", _val);
					EnumerateKeyword.RunIteration(_kw, _cd);
				}
			}						
		}

		/// <summary>
		/// Accepts "first..last", or just "last", which starts at 1 for an integer and at "a"
		/// otherwise. Bounds are inclusive in either direction, because the loop stops at last plus
		/// step: "5..2" gives 5, 4, 3, 2 and "c" gives a, b, c. An integer end with a non-integer
		/// start throws. Otherwise both ends must be single characters, so "1..c" walks the
		/// characters from '1' up to 'c'.
		/// </summary>
		private static void EnumerateRange(EnumerateKeyword _kw, RequestContext _cd)
		{
			string _range = _kw.range.Evaluate(_cd);

			int _rangeind = -1;
			string _rangfirst = null;
			string _rangelast = null;

			if((_rangeind = _range.IndexOf("..")) != -1)
			{
				_rangfirst = StringHelper.e(_range, 0, _rangeind);
				_rangelast = StringHelper.Y(_range, _rangeind + 2);
			}
			else
			{
				_rangelast = _range;
				if(MirorelUtils.IsInteger(_rangelast) == true)
				{
					_rangfirst = "1";
				}
				else
				{
					_rangfirst = "a";
				}
			}

			if(MirorelUtils.IsInteger(_rangelast) == true)
			{
				int _step = 1;
				int _from = 0;
				int _to = MirorelUtils.ParseIntOrZero(_rangelast);

				if(MirorelUtils.IsInteger(_rangfirst) == true)
				{
					_from = MirorelUtils.ParseIntOrZero(_rangfirst);
				}
				else
				{
					throw new ScriptException(_kw.GetLabel(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", _kw.element);
				}

				if(_to < _from)
				{
					_step = -1;
				}

				for(int i = _from;i != _to + _step;i += _step)
				{
					_kw.enumItem.ReplaceAttribute("_value", "" + i);
					EnumerateKeyword.RunIteration(_kw, _cd);
				}
			}
			else if(_rangelast.Length == 1 && _rangfirst.Length == 1)
			{
				Char _first = _rangfirst[0];
				Char _last = _rangelast[0];
				
				int _step = 1;

				if(_last < _first)
				{
					_step = -1;
				}

				for(int i = (int)_first;i != _last + _step;i += _step)
				{
					_kw.enumItem.ReplaceAttribute("_value", ((Char)i).ToString());
					EnumerateKeyword.RunIteration(_kw, _cd);
				}
			}
			else
			{
				throw new ScriptException(_kw.GetLabel(), "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", _kw.element);
			}
		}

		/// <summary>
		/// Wraps the run with the stage setting and enter and exit notifications. Only a
		/// ProviderException is reported through NotifyError before being rethrown; exit is
		/// signalled on every path.
		/// </summary>
		public void Execute(RequestContext _cd)
		{
			_cd.SetStage(this.element.p);

			_cd.NotifyEnter(this);
			try
			{
				EnumerateKeyword.RunEnumeration(this, _cd);
			}
			catch(ProviderException e)
			{
				_cd.NotifyError(this, e);
				throw;
			}
			finally
			{
				_cd.NotifyExit(this);
			}
		}
		public static void RunEnumeration(EnumerateKeyword _kw, RequestContext _cd)
		{
			_kw.started = false;

			string _attrname = "*";

			string _funcprefix = null;

			string _funcname = null;
			
			AttributeItem _rsithis = null;

			if(_kw.enumItem == null)
			{
				_funcname = _cd.CreateUniqueName("_enum");
				_kw.enumItem = _cd.GetOrCreateInput(_funcname);
			}

			// A dotted attr such as "Customer.status" splits at the first '.', naming the item
			// Customer and the lowercased attribute "status". Naming the item both here and
			// through item, or ending the attr with '.', is rejected.
			if(_kw.attrPrefix != null)
			{
				_attrname = _kw.attrPrefix.Evaluate(_cd);
				
				//for reading the tag attribute if "item" is not specified.
				//e.g. <_mirorel:enum attr = "Customer.status">
				int _ttind = _attrname.IndexOf('.');

				if(_kw.itemName != null && _ttind != -1 )
				{
					throw new ScriptException(_kw.GetLabel(), "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + _kw.itemName.Evaluate(_cd) + " and attr parameter specified is " + _attrname + ".", _kw.element);
				} 
				if(_ttind != -1)
				{
					if(_ttind == _attrname.Length - 1)
					{
					//This means that the input is xxx.
						throw new ScriptException(_kw.GetLabel(), "The attr parameter should not end in '.'", _kw.element);
					}

					//obtaining the item instance.
					string _itempart = StringHelper.e(_attrname, 0, _ttind);
					_rsithis = _cd.TryGetItem(_itempart);
					if(_rsithis == null)
					{
						throw new ScriptException(_kw.GetLabel(), "The item " + _itempart + " does not exist.", _kw.element);
					}
					_attrname = StringHelper.Y(_attrname, _ttind + 1).ToLower();
				}
			}

			// An item name of "_" selects the current input. With neither item nor a dotted attr,
			// the current input is enumerated as well.
			if(_kw.itemName != null)
			{
				string _temp = _kw.itemName.Evaluate(_cd);
				if(_temp.Equals("_")) {
					_rsithis = _cd.GetCurrentInput();
				} else {
					_rsithis = _cd.TryGetItem(_temp);
				}

				if(_rsithis == null)
				{
					throw new ScriptException(_kw.GetLabel(), "The item " + _kw.itemName.Evaluate(_cd) + " does not exist.", _kw.element);
				}
			} else if (_rsithis == null)
			{
				_rsithis = _cd.GetCurrentInput();
			}

			if(_kw.ns != null)
			{
				_funcprefix = _kw.ns.Evaluate(_cd);
			}
				
			// Links the scratch item to the enumerated item for the duration of the run; the
			// finally block unlinks it again.
			_kw.enumItem.ClearParents();
			_kw.enumItem.AddParent(_rsithis);
            
			ObjectList _attrnames = null;

			try
			{
				bool _recurse = true;

				// Pushed here and popped in reverse order in the finally block, so the context
				// stacks stay balanced even when an iteration throws.
				_cd.PushInput(_kw.enumItem);
				_cd.PushOutput(_kw.enumItem);
				
				if(_kw.range != null)
				{
					EnumerateKeyword.EnumerateRange(_kw, _cd);
				}
				else if(_kw.list != null)
				{
					EnumerateKeyword.EnumerateList(_kw, _cd);
				}
				else
				{
					// Only the value "false", in any case, turns off recursion; the flag matters
					// only for the wildcard name search below.
					if(_kw.recurse != null)
					{
						if(_kw.recurse.Evaluate(_cd).ToLower().Equals("false"))
						{
							_recurse = false;
						}
					}
					
					// A name ending in "#", or one not ending in "*", enumerates the values of
					// that single attribute, with the "#" removed. For example, "status#" with two
					// values sets _attr to "status#1" and then "status#2". Names ending in "*",
					// including the default "*", enumerate the matching attribute names instead.
					if(_attrname.EndsWith("#") == true || (_attrname.EndsWith("*") == false))
					{
						if(_attrname.EndsWith("#") == true)
						{
							_attrname = StringHelper.e(_attrname, 0, _attrname.Length - 1);
						}

						ParsedItemName _rsp_attr = MirorelUtils.GetCachedItemName(_attrname, _rsithis.HasAttributes());
						
						if(_rsp_attr != null)
						{
							ObjectList _values = _rsithis.FindValues(_rsp_attr.FullName, true);
							if(_values != null)
							{
								for(int i = 0;i < _values.GetCount();i++)
								{
									_kw.enumItem.ReplaceAttribute("_attr", _attrname + "#" + (i + 1));
									_kw.enumItem.ReplaceAttribute("_value", (string)_values.GetAt(i));
									_kw.enumItem.ReplaceAttribute("_index", "" + (i + 1));
									
									EnumerateKeyword.RunIteration(_kw, _cd);								
								}
							}
						}
					}
					else
					{
						// In namespace mode the search pattern is "@" followed by the evaluated
						// namespace.
						if(_funcprefix != null)
						{
							_attrnames = _rsithis.MatchKeys("@" + _funcprefix, _recurse);
						}
						else
						{
							_attrnames = _rsithis.MatchKeys(_attrname, _recurse);
						}
						
						// Names are sorted, and names starting with "_" are skipped without
						// advancing _ind, so _index counts only the visible attributes.
						_attrnames.Sort();							
						
						string _separator = "\n";
						if(_kw.separator != null)
						{
							_separator = _kw.separator.Evaluate(_cd);
						}
						
						int _ind = 0;

						for(int i = 0; i < _attrnames.GetCount() ; i++)
						{
							string _temp = (string)_attrnames.GetAt(i);
							string _templine = "";

							if(_temp.StartsWith("_") == false)
							{
								_ind++;
								ParsedItemName _rsp_attr = MirorelUtils.GetCachedItemName(_temp, _rsithis.HasAttributes());

								if(_rsp_attr != null)
								{
									ObjectList _attrvalues = _rsithis.FindValues(_rsp_attr.FullName, true);
									if(_attrvalues != null)
									{
										// With expand set and more than one value, each value is
										// its own iteration, all sharing one _index. Otherwise the
										// values are joined with the separator, a newline by
										// default, so values x and y give "x\ny" as a single
										// _value.
										if(_kw.expand == true && _attrvalues.GetCount() > 1)
										{
											//For expanding multiple values as different records
											for(int j = 0;j < _attrvalues.GetCount();j++)
											{
												_kw.enumItem.ReplaceAttribute("_count", "" + _attrvalues.GetCount());
												_kw.enumItem.ReplaceAttribute("_attr", _temp + "#" + (j + 1));
												_kw.enumItem.ReplaceAttribute("_value", (string)_attrvalues.GetAt(j));
												_kw.enumItem.ReplaceAttribute("_index", "" + _ind);
	
												EnumerateKeyword.RunIteration(_kw, _cd);								
											}					
										}
										else
										{
											for(int j = 0;j < _attrvalues.GetCount();j++)
											{
												if(j != 0)
												{
													_templine += _separator;
												}

												_templine += (string)_attrvalues.GetAt(j);
											}
						
											_kw.enumItem.ReplaceAttribute("_count", "" + _attrvalues.GetCount());
											_kw.enumItem.ReplaceAttribute("_attr", _temp);
											_kw.enumItem.ReplaceAttribute("_value", _templine);
											_kw.enumItem.ReplaceAttribute("_index", "" + _ind);
											EnumerateKeyword.RunIteration(_kw, _cd);								
										}
									}
								}
							}
						}
					}
				}
			}
			catch(BreakException)
			{
				//break was encountered
			}
			finally
			{
				// Drops the scratch values and parent link before popping, so the next run of this
				// keyword starts with an empty scratch item.
				_kw.enumItem.RemoveAttributes(null);
				_kw.enumItem.ClearParents();
				_cd.PopOutput();
				_cd.PopInput();
			}

			// The last section runs only if at least one iteration began; an empty list, range or
			// attribute set skips it.
			if(_kw.started == true)
			{
				_kw.RunLast(_cd);
			}
		}

		public string GetLabel()
		{
			return label;
		}

		/// <summary>
		/// Only a DefaultCodeBuilder can emit this keyword; any other builder is told it is
		/// unsupported, using the label.
		/// </summary>
		public void EmitCode(CodeBuilder _builder)
		{
			if(_builder is DefaultCodeBuilder)
			{
				EmitDefaultCode((DefaultCodeBuilder)_builder);
				return;
			}

			_builder.Unsupported(GetLabel());
		}

		/// <summary>
		/// Emits an Exec call built from the constructor arguments. When a first section, children
		/// or a last section exist, it writes a block with three slots, each filled with a method
		/// body or a null placeholder; otherwise it writes three nulls. Each method body takes a
		/// context variable and releases it once the body is closed.
		/// </summary>
		private void EmitDefaultCode(DefaultCodeBuilder _builder)
		{
			if(this.element != null)
			{
				_builder.WriteCommentRef(this.element).NewLine();
			}

			_builder.Write("MIRORELEnumKeyWord.Exec(");
			_builder.WriteConstructor("MIRORELEnumKeyWord", new object[] { GetLabel(), itemName, attrPrefix, ns, separator, listSeparator, range, list, recurse, expand });

			ObjectList _children = this.element.w();

			if(firstElement != null || _children.GetCount() > 0 || lastKeyword != null)
			{
				_builder.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();

				if(firstElement != null)
				{
					_builder.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(_builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					firstElement.Visit(_builder);
					_builder.Outdent().Write("}").NewLine();
					_builder.ReleaseContextVariable();
				}
				else
				{
					_builder.Write("/*#, null#*/");
				}

				if(_children.GetCount() > 0)
				{
					_builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(_builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();

					ItemEnumerator i = _children.CreateReader();
					while(i.lA())
					{
						BaseTag _child = (BaseTag)((ElementNode)i.lV()).eda;
						if(_child != null)
						{
							_child.WU(_builder);
						}
					}

					_builder.Outdent().Write("}").NewLine();
					_builder.ReleaseContextVariable();
				}
				else
				{
					_builder.Write("/*#, null#*/");
				}

				if(lastKeyword != null)
				{
					_builder.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(_builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					lastKeyword.EmitCode(_builder);
					_builder.Outdent().Write("}").NewLine();
					_builder.ReleaseContextVariable();
				}
				else
				{
					_builder.Write("/*#, null#*/");
				}

				_builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				_builder.TrimTail(1).Write("/*#, null, null, null#*/)");
			}

			_builder.Write(", ");
			_builder.WriteContext().Write(")").EndStatement();
		}
	}
}
