using System;

using SqlFunctions;
namespace SqlFunctions {
	/// <summary> This class encapsulates a single formatter _mirorel. E.g [%pk| ]</summary>
	internal sealed class FormatSegment
	{
		private const int mirorel_registerMirorelItemFormatter = 2;
		private const int mirorel_registerMirorelItemsListFormatter = 4;

		/// <summary>
		/// The kind is set to 1 by the parser when a name is followed directly by '('.
		/// </summary>
		internal int kind = 0; //0: attribute or item accessor [prp] [prp.prp | XXXFormatter]; 1: static function call. -- The reason for making int though it should be a bool is that if it is a bool, a static function and non existence of a member cannot be differentiated. 
		internal FormatTemplate nameTemplate;		//e.g. [prp.prp]
		internal FormatTemplate itemName;		//e.g. [rs.status]
		
		public string Render(RequestContext _cd, ElementNode _mirorel)
		{
			string val = "";
			int endvaluecount = calls.GetCount();

			for(int i = 0; i < endvaluecount ; i ++)
			{
				FormatterEvaluator temp = (FormatterEvaluator)calls.GetAt(i);
				if(i == 0)
				{
					string _class = (nameTemplate == null) ? null : nameTemplate.Evaluate(_cd);

					if(kind == 0)
					{
						AttributeItem _feed = null;

						int _type = mirorel_registerMirorelItemFormatter;
						
						bool _useprivate = false;

						if(itemName == null)
						{
							_useprivate = true;
							_feed = _cd.GetCurrentInput();
							if (_class != null && _class.Length > 0)
							{
								// A leading '@' means a feed list, read from the "_feeds" item
								// with the '@' removed from the name.
								if (_class[0] == '@')
								{
									_type = mirorel_registerMirorelItemsListFormatter;	//feed formatter which has to be implemented by MyItem which is to be formatted.
									_feed = _cd.GetOrCreateInput("_feeds");							
								}
							}
						}
						else
						{
							// Item names starting with "_" also read private attributes.
							if(itemName.Evaluate(_cd).StartsWith("_") == true)
							{
								_useprivate = true;
							}
							_feed = _cd.TryGetItem(itemName.Evaluate(_cd));
							if(_feed == null)
							{
								throw new ScriptException("mirorel:format", "Item " + itemName.Evaluate(_cd) + " specified in the formatter, does not exist.", _mirorel);
							}
						}

						if (_type == mirorel_registerMirorelItemsListFormatter)
						{
							val = temp.Evaluate(_cd, _feed, _useprivate, StringHelper.Y(_class, 1) ,_type);
						}
						else
						{
							val = temp.Evaluate(_cd, _feed, _useprivate, _class, _type);
						}
					}
					else if(kind == 1)
					{
						string _fname = null;

						if(itemName != null)
						{
							_fname = itemName.Evaluate(_cd);
						}

						// For a static call the item part is the class and the name part the
						// function.
						val = temp.CallStatic(_cd, _fname, _class);
					}
				}
				else
				{
					val = temp.EvaluateValue(_cd, val);
				}
			}

			return val;
		}

		//The formatters to be executed in order; each one after the first gets the previous result
		internal ObjectList calls = new ObjectList();
	}
}
