/*
 * Turns a stream of JSON parser events into ODataEntry objects and passes each finished one to the
 * visitor. The listener pushes a state for every element start, computed by NextState from the
 * state on top of the stack. On every element end it hands that state, the element name and the
 * text buffered since the previous end to ApplyValue, then pops. NextState opens entries, nested
 * entries and collection items, and ApplyValue fills and reports them, so the two switches must
 * agree on state numbers. A failure inside a callback is kept in errorMessage, which makes the
 * next ParseXml call throw; GetError turns the captured code and message into an exception.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal partial class ODataParser
	{
		/// <summary>
		/// Stack of state numbers, one per open element; the top is the state of the innermost open
		/// element.
		/// </summary>
		private XmlNodeReader stateStack;
		private JsonParser parser;
		private string currentElement;
		/// <summary>
		/// Collects text and is cleared after every element end, so the value given to ApplyValue
		/// is only the text received since the previous end.
		/// </summary>
		private TextBuilder2 text;
		private IVisitor visitor;
		/// <summary>
		/// Entry for the current result object; created in NextState, then reported and cleared in
		/// ApplyValue.
		/// </summary>
		private ODataEntry entry;
		/// <summary>
		/// Entry for an object-valued property of entry; stored as that property's value and
		/// cleared when the property ends.
		/// </summary>
		private ODataEntry nested;
		/// <summary>
		/// Current element of a results array inside a nested property; added to nested when that
		/// element ends.
		/// </summary>
		private ODataEntry item;
		/// <summary>
		/// When true, the whole root holds one entity, reported when the root ends rather than once
		/// per element of results.
		/// </summary>
		private bool singleEntity;
		private string errorCode;
		private string errorMessage;

		/// <summary>
		/// Builds the parser around a listener bound to this instance, then resets the stack and
		/// buffers and empties errorMessage so the first ParseXml call passes its error check.
		/// </summary>
		public ODataParser(IVisitor visitor, bool singleEntity)
		{
			this.singleEntity = singleEntity;
			this.visitor = visitor;
			InitParser();
			Reset();
		}

		/// <summary>
		/// Once a callback has stored an error message, this rethrows that message instead of
		/// parsing; otherwise it feeds the whole string and finishes the parse.
		/// </summary>
		public void ParseXml(string data)
		{
			if(!StringUtil2.nullOrEmptyString(errorMessage))
			{
				throw new MelmeTro.MIRORELException("", errorMessage);
			}
			parser.Feed(data);
			parser.Finish();
		}

		/// <summary>
		/// Returns null only when neither a code nor a message was captured; a code alone still
		/// yields an exception.
		/// </summary>
		public MelmeTro.MIRORELException GetError()
		{
			if(!StringUtil2.nullOrEmptyString(errorCode) || !StringUtil2.nullOrEmptyString(errorMessage))
			{
				return ResourceStrings.CreateException(errorCode, errorMessage);
			}
			return null;
		}

		/// <summary>
		/// Maps the parent's state and a child element's name to the child's state. 255 is the
		/// fallback for anything unrecognised; no case handles 255, so every descendant also gets
		/// 255 and ApplyValue ignores them. Example: json(1) &gt; d(17) &gt; results(33) &gt; each
		/// result(49) &gt; __metadata(65) &gt; uri(81), while a Title key under a result gets 66.
		/// </summary>
		protected internal int NextState(int state, string name)
		{
			int next = 255;
			switch(state)
			{
				case 0:
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "json"))
						next = 1;
					break;
				case 1:
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "error"))
					{
						next = 18;
					}
					else
					{
						if(StringUtil2.nullSafeEqualsIgnoreCase(name, "d"))
							next = 17;
						// In single-entity mode this overrides the d check: every non-error child
						// of the root becomes the entity and starts a new entry.
						if(singleEntity)
						{
							next = 49;
							entry = new ODataEntry();
						}
					}
					break;
				case 17:
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "results"))
						next = 33;
					break;
				case 18:
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "message"))
						next = 34;
					else if(StringUtil2.nullSafeEqualsIgnoreCase(name, "code"))
						next = 35;
					break;
				// Each element of the top-level results array starts a fresh entry.
				case 33:
					entry = new ODataEntry();
					next = 49;
					break;
				// Any child of message starts an entry and gets state 50, where a child named
				// value supplies errorMessage.
				case 34:
					entry = new ODataEntry();
					next = 50;
					break;
				// Children of an entry: __metadata holds id, uri and type, and every other key is
				// a property.
				case 49:
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "__metadata"))
						next = 65;
					else
						next = 66;
					break;
				case 65:
					next = 81;
					break;
				case 66:
					// Any key inside a property opens the nested entry if none is open yet.
					if(nested == null)
						nested = new ODataEntry();
					// __metadata and __deferred fill the nested entry's id, type and deferred
					// link; results marks it a collection whose elements become items; any other
					// key is a plain nested field.
					if(StringUtil2.nullSafeEqualsIgnoreCase(name, "__metadata"))
					{
						next = 82;
					}
					else if(StringUtil2.nullSafeEqualsIgnoreCase(name, "__deferred"))
					{
						next = 84;
					}
					else if(StringUtil2.nullSafeEqualsIgnoreCase(name, "results"))
					{
						nested.IsCollection = true;
						next = 85;
					}
					else
					{
						next = 83;
					}
					break;
				case 82:
					next = 97;
					break;
				case 84:
					next = 98;
					break;
				case 83:
					next = 99;
					break;
				case 85:
					next = 100;
					break;
				// Each key inside a collection element goes to item, which is created by the first
				// such key.
				case 100:
					if(item == null)
						item = new ODataEntry();
					next = 113;
					break;
			}
			return next;
		}

		/// <summary>
		/// Runs at each element end with that element's own state. The literal null, in any letter
		/// case, becomes a null value; any other text is XML-decoded first.
		/// </summary>
		protected internal void ApplyValue(int state, string name, string value)
		{
			if(StringUtil2.nullSafeEqualsIgnoreCase("null", value))
				value = null;
			else
				value = StringUtil2.decodeXml(value, true);

			switch(state)
			{
				// End of the root: in single-entity mode the one entry is reported here.
				case 1:
					if(singleEntity)
					{
						ReportResult(entry);
						entry = null;
						nested = null;
					}
					break;
				case 35:
					if(StringUtil2.nullSafeEqualsIgnoreCase("code", name))
						errorCode = value;
					break;
				case 50:
					if(StringUtil2.nullSafeEqualsIgnoreCase("value", name))
						errorMessage = value;
					break;
				// End of one result object: report it and clear entry, nested and item so the next
				// result starts empty. In single-entity mode reporting waits for the root instead.
				case 49:
					if(!singleEntity)
					{
						ReportResult(entry);
						entry = null;
						nested = null;
						item = null;
					}
					break;
				case 81:
					if(StringUtil2.nullSafeEqualsIgnoreCase("id", name))
						entry.Id = value;
					else if(StringUtil2.nullSafeEqualsIgnoreCase("uri", name))
						entry.Uri = value;
					else if(StringUtil2.nullSafeEqualsIgnoreCase("type", name))
						entry.Type = value;
					break;
				// End of a property: an object-valued property stores the nested entry in place of
				// its text, and clearing nested keeps the next property from reusing it.
				case 66:
					if(!name.StartsWith("_metadata"))
					{
						entry.PropertyNames.Add(name);
						if(nested != null)
						{
							entry.PropertyValues.Add(nested);
							nested = null;
						}
						else
						{
							entry.PropertyValues.Add(value);
						}
					}
					break;
				case 83:
					if(!name.StartsWith("_metadata"))
					{
						nested.PropertyNames.Add(name);
						nested.PropertyValues.Add(value);
					}
					break;
				case 97:
					if(StringUtil2.nullSafeEqualsIgnoreCase("id", name))
						nested.Id = value;
					else if(StringUtil2.nullSafeEqualsIgnoreCase("uri", name))
						nested.DeferredUri = value;
					else if(StringUtil2.nullSafeEqualsIgnoreCase("type", name))
						nested.Type = value;
					break;
				case 98:
					if(StringUtil2.nullSafeEqualsIgnoreCase("uri", name))
						nested.DeferredUri = value;
					break;
				// End of a collection element: the item is appended to nested under an empty name.
				case 100:
					if(item != null)
					{
						nested.PropertyNames.Add("");
						nested.PropertyValues.Add(item);
						item = null;
					}
					break;
				case 113:
					item.PropertyNames.Add(name);
					item.PropertyValues.Add(value);
					break;
			}
		}

		protected internal void OnStateEntered(int state, string name)
		{
		}

		/// <summary>
		/// With a null visitor the result is dropped.
		/// </summary>
		protected internal void ReportResult(ODataEntry result)
		{
			if(visitor != null)
			{
				visitor.Visit(result);
			}
		}

		private void InitParser()
		{
			parser = new JsonParser(new ParserListener(this));
		}

		/// <summary>
		/// An empty stack makes the next element start from state 0.
		/// </summary>
		private void Reset()
		{
			stateStack = new XmlNodeReader();
			text = new TextBuilder2();
			currentElement = "";
			errorMessage = "";
		}

		private sealed partial class ParserListener: IJsonHandler, IJsonHandler2
		{
			private ODataParser owner;

			public ParserListener(ODataParser owner)
			{
				this.owner = owner;
			}

			public void AppendText(string value)
			{
				owner.text.Append(value);
			}

			/// <summary>
			/// ApplyValue receives the top state, which belongs to the ending element; the stack is
			/// popped only after ApplyValue returns.
			/// </summary>
			public void OnElementEnd(string name)
			{
				try
				{
					owner.ApplyValue((int)owner.stateStack.Peek(), name, owner.text.ToString());
					owner.stateStack.Pop();
				}
				catch(MelmeTro.MIRORELException ex)
				{
					// Only the first failure is kept; later ones leave errorMessage unchanged.
					if(StringUtil2.nullOrEmptyString(owner.errorMessage))
					{
						owner.errorMessage = StringUtil2.format("The XML could not be parsed: {0}", new string[] { StringUtil2.getMessage(ex) });
					}
				}
				// Cleared even after a failure, so this text does not carry into the next
				// element's value.
				owner.text.SetLength(0);
			}

			public void OnAttribute(int index, string value)
			{
			}

			public void OnComment(string value)
			{
			}

			public void OnEvdeFen(string value)
			{
			}

			public void OnStartDocument()
			{
			}

			public void OnEndDocument()
			{
			}

			public void OnElementStart(string name)
			{
				try
				{
					owner.currentElement = name;
					// An empty stack means the root element, which is matched from state 0.
					int state = owner.NextState(owner.stateStack.Count() == 0 ? 0 : (int)owner.stateStack.Peek(), owner.currentElement);
					owner.OnStateEntered(state, owner.currentElement);
					owner.stateStack.Push(state);
				}
				catch(MelmeTro.MIRORELException ex)
				{
					if(StringUtil2.nullOrEmptyString(owner.errorMessage))
					{
						owner.errorMessage = StringUtil2.format("The XML could not be parsed: {0}", new string[] { StringUtil2.getMessage(ex) });
					}
				}
			}
		}
	}
}
