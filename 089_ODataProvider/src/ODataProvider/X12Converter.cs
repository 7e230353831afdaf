/*
 * Converts between EDI segments and a nested tree of named values. WriteSegment walks a segment's
 * elements, composites and components and passes them to an IX12Writer under the tag names held in
 * the public fields. TakeTransactionItem goes the other way: it feeds text to an X12Parser built
 * over this converter, and the IConnectionEvents callbacks move a stack of X12ParseState objects
 * that assembles the segment. Most EdiWriterContext overrides forward to an inner handler chosen
 * by SelectHandler and return empty or base results when none is set. The start flags and
 * inHandlerSegment carry state from one WriteSegment call to the next, so segments must be written
 * in document order.
 */
namespace ODataProvider
{
	using System;
	using System.Text;

	internal sealed class X12Converter : EdiWriterContext, IConnectionEvents
	{
		/// <summary>
		/// Inner handler set by SelectHandler; the forwarding overrides check it for null, and
		/// ResetState clears it.
		/// </summary>
		private EdiWriterContext handler;
		/// <summary>
		/// buffered and open reach a kind-0 handler only when SelectHandler creates it, so later
		/// changes do not affect an existing handler.
		/// </summary>
		private bool buffered;
		private bool open;
		private bool closed;
		/// <summary>
		/// Passed to element.d and component.K before names and values are read in WriteSegment,
		/// WriteComposite and WriteElement.
		/// </summary>
		private bool suppressEmpty;
		private X12Parser parser;
		/// <summary>
		/// Set while the segment being written is one IsHandlerSegment matches; the closing
		/// branches of WriteSegment use it to decide whether writer.TL() is called once more before
		/// closing.
		/// </summary>
		private bool inHandlerSegment;
		/// <summary>
		/// rootState is the bottom of the parse stack and owns the shared pool; currentState is the
		/// top, moved by NotifyReconnecting and NotifyConnected.
		/// </summary>
		private X12ParseState rootState;
		private X12ParseState currentState;

		/// <summary>
		/// Rebuilds the per-node tag names from a prefix, leaving the three collection tags
		/// unchanged. A null prefix throws on Length. X12ParseState matches incoming tags against
		/// these same fields, so reading and writing must use the same prefix.
		/// </summary>
		public void SetTagNames(string prefix)
		{
			// Prefixes of zero or one character are used as given; longer ones go through
			// StringHelper.Mc first.
			if (prefix.Length > 1)
			{
				prefix = StringHelper.Mc(prefix, 0, 1);
			}
			this.metaTag = prefix + "meta";
			this.typeTag = prefix + "type";
			this.descTag = prefix + "desc";
			this.valueTag = prefix + "value";
			this.nameTag = prefix + "name";
			this.delimitersTag = prefix + "delimiters";
		}

		public string transactionSetTag = "transactionsets";
		public string functionalGroupTag = "functionalgroups";
		public string segmentTag = "segments";
		public string metaTag = "meta";
		public string typeTag = "type";
		public string descTag = "desc";
		public string valueTag = "value";
		public string nameTag = "name";
		public string delimitersTag = "delimiters";

		/// <summary>
		/// lastName receives the name reported through NotifyNamed during a parse. The three start
		/// flags mean the next group, set or plain segment opens a new collection under its
		/// collection tag.
		/// </summary>
		private string lastName = "";
		private bool startFunctionalGroups = true;
		private bool startTransactionSets = true;
		private bool startSegments = true;
		private bool includeComposites = true;

		/// <summary>
		/// ResetState(false) runs ResetAll, which sets buffered to true, and then sets it to false;
		/// the next lines set it back to true, so a new converter starts buffered. The parse stack
		/// is built last, and ResetAll never touches it.
		/// </summary>
		public X12Converter() : base()
		{
			InitSegmentNames();
			ResetState(false);
			this.closed = false;
			this.buffered = true;
			this.suppressEmpty = false;
			this.rootState = new X12ParseState();
			this.rootState.Initialize(this.rootState, this);
			this.currentState = this.rootState;
		}

		/// <summary>
		/// Unlike ResetAll alone, this also drops the inner handler, so SelectHandler must be
		/// called again before forwarding does anything. buffered is assigned after ResetAll so the
		/// argument overrides ResetAll's default of true.
		/// </summary>
		public void ResetState(bool value)
		{
			base.wI();
			ResetAll();
			this.handler = null;
			this.buffered = value;
			this.open = true;
			this.suppressEmpty = false;
		}

		public void SetBuffered(bool value)
		{
			this.buffered = value;
		}

		public void SetOpen(bool value)
		{
			this.open = value;
		}

		public override void SetEnabled(bool enabled)
		{
			// Forwarding happens only when the value differs from l(); an equal value changes
			// nothing.
			if (enabled != this.l())
			{
				base.SetEnabled(enabled);
				if (this.handler != null)
				{
					this.handler.SetEnabled(enabled);
				}
			}
		}

		public void SetSuppressEmpty(bool value)
		{
			this.suppressEmpty = value;
		}

		public void SetIncludeComposites(bool value)
		{
			this.includeComposites = value;
		}

		public bool IsClosed()
		{
			return this.closed;
		}

		public void SetChildValue(string value)
		{
			// Only an EdifactStandard handler (kind 1 in SelectHandler) takes the value; with any
			// other handler, or none, the call is ignored.
			if (this.handler != null && this.handler.GetHandlerKind() == 1)
			{
				((EdifactStandard)this.handler).SetSyntaxVersion(value);
			}
		}

		public string GetChildValue()
		{
			if (this.handler != null && this.handler.GetHandlerKind() == 1)
			{
				return ((EdifactStandard)this.handler).GetSyntaxVersion();
			}
			else
			{
				return "1";
			}
		}

		public override int GetHandlerKind()
		{
			return 6;
		}

		public override void ClearDelimiters(EdiDelimiters delimiters)
		{
			// Every separator is zeroed; WriteDelimiters treats a zero repetition separator or
			// terminator as absent.
			delimiters.SetElementSeparator('\x0000');
			delimiters.SetSegmentTerminator('\x0000');
			delimiters.SetComponentSeparator('\x0000');
			delimiters.SetRepetitionSeparator('\x0000');
			delimiters.SetReleaseChar('\x0000');
		}

		/// <summary>
		/// Without a handler, these Get overrides return an empty string or null. The exceptions
		/// are GetText, GetElementText and IsEmpty, which fall back to the base class.
		/// </summary>
		public override string GetTypeName(EdiSegment segment)
		{
			if (this.handler != null)
			{
				return this.handler.GetTypeName(segment);
			}
			return "";
		}

		public override string GetValueText(EdiSegment segment)
		{
			if (this.handler != null)
			{
				return this.handler.GetValueText(segment);
			}
			return "";
		}

		public override string GetGroupName(EdiSegment segment)
		{
			if (this.handler != null)
			{
				return this.handler.GetGroupName(segment);
			}
			return "";
		}

		public override string GetLabel(EdiSegment segment)
		{
			if (this.handler != null)
			{
				return this.handler.GetLabel(segment);
			}
			return "";
		}

		public override string GetText()
		{
			if (this.handler != null)
			{
				return this.handler.GetText();
			}
			return base.GetText();
		}

		protected internal override void AppendText(string text)
		{
			// Text is appended to both the inner handler and the base, handler first.
			if (this.handler != null)
			{
				this.handler.AppendText(text);
			}
			base.AppendText(text);
		}

		public override SegmentSchema FindNode(string name)
		{
			if (this.handler != null)
			{
				return this.handler.FindNode(name);
			}
			return null;
		}

		public override string GetElementText(EdiSegment segment)
		{
			if (this.handler != null)
			{
				return this.handler.GetElementText(segment);
			}
			return base.GetElementText(segment);
		}

		public override bool IsEmpty()
		{
			if (this.handler == null)
			{
				return base.IsEmpty();
			}
			return this.handler.IsEmpty();
		}

		public override EdiWriterContext GetInnerHandler()
		{
			return this.handler;
		}

		public override void ClearItem(EdiSegment segment)
		{
			if (this.handler != null)
			{
				this.handler.ClearItem(segment);
			}
		}

		public override EdiSegment CreateItem(X12ItemFactory factory, string text)
		{
			// The factory is ignored; the segment comes from parsing text, and the result is null
			// if the parse completed no segment.
			return TakeTransactionItem(text,((string[])null));
		}

		public override string GetPrefix()
		{
			return "";
		}

		/// <summary>
		/// Each Add*To forwards to the handler first, then passes this converter's own value to f
		/// on the segment, whether or not a handler is set.
		/// </summary>
		public override void AddNameTo(EdiSegment segment)
		{
			if (this.handler != null)
			{
				this.handler.AddNameTo(segment);
			}
			segment.f(N());
		}

		public override void AddFlagTo(EdiSegment segment)
		{
			if (this.handler != null)
			{
				this.handler.AddFlagTo(segment);
			}
			segment.f(m());
		}

		public override void AddTypeTo(InterchangeSchema schema, string name, EdiSegment segment)
		{
			if (this.handler != null)
			{
				this.handler.AddTypeTo(schema, name, segment);
			}
			segment.f(base.i());
		}

		public override void FlushItem(EdiSegment segment)
		{
		}

		public override void AddDelimiterTo(EdiSegment source, EdiSegment target, int index)
		{
			if (this.handler != null)
			{
				this.handler.AddDelimiterTo(source, target, index);
			}
			target.f(Q());
		}

		public override void AddValueTo(EdiSegment source, EdiSegment target, int index)
		{
			if (this.handler != null)
			{
				this.handler.AddValueTo(source, target, index);
			}
			target.f(A());
		}

		public override void AddDescTo(InterchangeSchema schema, EdiSegment source, EdiSegment target, int index)
		{
			if (this.handler != null)
			{
				this.handler.AddDescTo(schema, source, target, index);
			}
			target.f(o());
		}

		public override void ResetAll()
		{
			// Restores every output flag and builds a new X12Parser bound to this converter, so
			// the next TakeTransactionItem runs on a fresh parser. The inner handler and the
			// X12ParseState stack are kept.
			base.ResetAll();
			this.closed = false;
			this.buffered = true;
			this.open = true;
			this.suppressEmpty = false;
			this.startFunctionalGroups = true;
			this.startTransactionSets = true;
			this.startSegments = true;
			this.includeComposites = true;
			this.parser = new X12Parser(this, new object());
			this.parser.A(true);
			this.parser.y(false);
		}

		/// <summary>
		/// Kinds 0, 1, 3, 4, 5 and 7 each create a new handler; any other kind, including 6, which
		/// this converter reports for itself, leaves none. Only kinds 0 and 1 copy the current
		/// enabled state, and kind 0 also takes buffered and open as they are now, so SetBuffered
		/// and SetOpen must be called first.
		/// </summary>
		public void SelectHandler(int kind)
		{
			if (kind == 0)
			{
				X12InterchangeHandler interchangeHandler;
				this.handler = interchangeHandler = new X12InterchangeHandler(this.buffered);
				this.handler.SetEnabled(this.l());
				interchangeHandler.W(false);
				interchangeHandler.l(this.open);
			}
			else if (kind == 7)
			{
				this.handler = new DxsStandard();
			}
			else if (kind == 1)
			{
				this.handler = new EdifactStandard();
				this.handler.SetEnabled(this.l());
			}
			else if (kind == 3)
			{
				this.handler = new X12GroupHandler();
			}
			else if (kind == 4)
			{
				this.handler = new X12SetHandler();
			}
			else if (kind == 5)
			{
				this.handler = new X12LoopHandler();
			}
			else
			{
				this.handler = null;
			}
		}

		public EdiSegment TakeTransactionItem(string text, string[] names)
		{
			EdiSegment item = null;
			// Cleared first so names[0] is null unless NotifyNamed fires during this parse.
			this.lastName = null;
			parser.IX(text);
			if (names != null && names.Length != 0)
			{
				names[0] = this.lastName;
			}
			// X12ParseState.Complete stores finished segments on the parent of the completing
			// state; here the result is read from whichever state is on top when the parse
			// returns, and cleared so each segment is handed out once.
			if (this.currentState.resultItem != null)
			{
				item = this.currentState.resultItem;
				this.currentState.resultItem = null;
			}
			return item;
		}

		public void WriteSegment(EdiSegment segment, bool fullCount, bool keepValues, StringBuilder output, IX12Writer writer)
		{
			// Closing tags matched by TL, Th or Te end open collections and return without writing
			// elements. TJ, Tq and Tc tags open a meta object carrying typeTag and the tag. Any
			// other tag becomes a segment object. fullCount chooses which of the two segment
			// counts and element counts bound the loops.
			string tag = segment.X();
			SegmentSchema schema = segment.S();
			if (TL(tag) || this.Th(tag))
			{
				// Th resets only the segment flag; TL, which may also match, resets the group and
				// set flags too, so the next group, set and segment each open a new collection.
				if (this.Th(tag))
				{
					if (!this.inHandlerSegment)
					{
						writer.TL();
					}
					writer.Ta();
					this.startSegments = true;
				}
				if (TL(tag))
				{
					if (!this.inHandlerSegment)
					{
						writer.TL();
					}
					writer.Ta();
					this.startFunctionalGroups = true;
					this.startTransactionSets = true;
					this.startSegments = true;
				}
				output.Append(writer.m(true));
				return;
			}
			else if (Te(tag))
			{
				// Clears inHandlerSegment so the segment after this close is treated as ordinary
				// again.
				this.startSegments = true;
				if (!this.inHandlerSegment)
				{
					writer.TL();
				}
				this.inHandlerSegment = false;
				writer.Ta();
				output.Append(writer.m(true));
				return;
			}
			else if (TJ(tag))
			{
				// This is the only branch that writes delimiters; X12ParseState reads them back
				// from delimitersTag under metaTag.
				this.inHandlerSegment = false;
				writer.TU();
				writer.TM();
				writer.wm(this.metaTag);
				writer.TM();
				writer.v(this.typeTag, tag, 2);
				WriteDelimiters(writer);
			}
			else if (Tq(tag))
			{
				// If plain segments were written since the last reset (startSegments false),
				// writer.TL() is called before anything else.
				if (!this.startSegments)
				{
					writer.TL();
				}
				// A new functional group means its transaction sets start a fresh collection.
				this.startTransactionSets = true;
				if (this.startFunctionalGroups)
				{
					writer.wm(this.functionalGroupTag);
					writer.TC();
				}
				this.startFunctionalGroups = false;
				writer.TM();
				writer.wm(this.metaTag);
				writer.TM();
				writer.v(this.typeTag, tag, 2);
			}
			else if (Tc(tag))
			{
				this.startSegments = true;
				if (this.startTransactionSets)
				{
					writer.wm(this.transactionSetTag);
					writer.TC();
				}
				this.startTransactionSets = false;
				writer.TM();
				writer.wm(this.metaTag);
				writer.TM();
				writer.v(this.typeTag, tag, 2);
			}
			else
			{
				// Segments the inner handler recognizes are written under their own tag instead of
				// in the segments collection, and they set inHandlerSegment for the closing
				// branches.
				if (!IsHandlerSegment(tag))
				{
					if (this.startSegments)
					{
						writer.wm(this.segmentTag);
						writer.TC();
					}
					this.startSegments = false;
					writer.TM();
					writer.v(this.typeTag, "Segment", 2);
					writer.v(this.nameTag, tag, 2);
				}
				else
				{
					this.inHandlerSegment = true;
					writer.TL();
					writer.wm(tag);
					writer.TM();
					writer.v(this.typeTag, "Segment", 2);
				}
				if (schema != null && this.includeComposites)
				{
					WriteDescription(schema.t(), output, writer);
				}
			}
			// One-slot array shared by every element of this segment, so WriteComposite and
			// WriteElement can see the previous element's name. When two consecutive elements
			// share a name and the second has index -1 or 0, the second gets "repeat" set to
			// "false".
			string[] lastNames = new string[1];
			for (int count = fullCount ? segment.Z() : segment.wI(), i = 0; i < count; i++)
			{
				EdiCompositeElement element = segment.E(i);
				int repeats = fullCount ? element.y() : element.Z();
				if (element.TC())
				{
					// A repeating element becomes an array named after the element. Each
					// repetition is written with its index k and inArray true, so its name is not
					// written again; a single occurrence uses index -1.
					if (repeats > 1)
					{
						element.d(this.suppressEmpty);
						string compositeName = EdiUtilities.wI(element.N());
						writer.wm(compositeName);
						writer.TC();
						for (int k = 0; k < repeats; k++)
						{
							WriteComposite(output, element, k,  lastNames,  fullCount,  keepValues, true, writer);
						}
						writer.TL();
					}
					else
					{
						WriteComposite(output, element, - 1,  lastNames,  fullCount,  keepValues, false, writer);
					}
				}
				else if (repeats > 1)
				{
					element.d(this.suppressEmpty);
					string elementName = EdiUtilities.wI(element.N());
					writer.wm(elementName);
					writer.TC();
					for (int k = 0; k < repeats; k++)
					{
						WriteElement(output, element, k,  lastNames,  keepValues, true, writer);
					}
					writer.TL();
				}
				else
				{
					WriteElement(output, element, - 1,  lastNames,  keepValues, false, writer);
				}
			}
			writer.Ta();
			output.Append(writer.m(true));
		}

		private void InitSegmentNames()
		{
			base.p = new string[]{"Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange"};
		}

		private bool IsHandlerSegment(string tag)
		{
			return this.handler != null && (this.handler.TL(tag) || this.handler.Th(tag) || this.handler.Te(tag));
		}

		private void WriteDescription(string description, StringBuilder output, IX12Writer writer)
		{
			if (description == null || description.Length <= 0)
			{
				return;
			}
			writer.v(this.descTag, description, 2);
		}

		/// <summary>
		/// Each component is named from R(), or from the composite's name and its 1-based position
		/// when R() is empty. For example, the third unnamed component of "C040" becomes "C040.3",
		/// and its first unnamed sub-component becomes "C040.3.1". A component whose info reports
		/// IsComposite is written as a nested composite with its sub-components. Any other
		/// component has its text written once as valueTag: inside the schema check when that check
		/// holds, otherwise after it.
		/// </summary>
		private void WriteComposite(StringBuilder output, EdiCompositeElement element, int repeat, string[] lastNames, bool fullCount, bool keepValues, bool inArray, IX12Writer writer)
		{
			SegmentNodeBase info = element.E();
			StringBuilder value = null;
			StringBuilder subValue = null;
			element.d(this.suppressEmpty);
			string name = EdiUtilities.wI(element.N());
			if (!inArray)
			{
				writer.wm(name);
			}
			writer.TM();
			writer.v(this.typeTag, "Composite", 2);
			if (!EdiUtilities.S(lastNames[0], name))
			{
				lastNames[0] = name;
			}
			else if (repeat == - 1 || repeat == 0)
			{
				writer.v("repeat", "false", 2);
			}
			if (info != null && this.includeComposites)
			{
				WriteDescription(info.GetLabel(), output, writer);
			}
			// For a repetition, the index goes to element.m before the components are read; -1
			// means the element does not repeat.
			if (repeat != - 1)
			{
				element.m(repeat);
			}
			for (int count = fullCount ? element.Tk() : element.Td(), i = 0; i < count; i++)
			{
				EdiDataComponent component = element.H(i);
				component.K(this.suppressEmpty);
				string componentName = EdiUtilities.wI(component.R());
				if (componentName.Length <= 0)
				{
					componentName = name + "." + (i + 1);
				}
				SegmentNodeBase componentInfo = component.g();
				bool isComposite = componentInfo != null && componentInfo.IsComposite();
				writer.wm(componentName);
				writer.TM();
				if (componentInfo != null && this.includeComposites)
				{
					WriteDescription(componentInfo.GetLabel(), output, writer);
				}
				if (isComposite)
				{
					writer.v(this.typeTag, "Composite", 2);
				}
				if (!isComposite)
				{
					value = new StringBuilder();
					value.Append(component.m());
					// value is nulled after writing so the write at the end of the loop body is
					// skipped. The cast requires componentInfo to be an X12SegmentInfo.
					if (componentInfo != null && (this.includeComposites || keepValues) && !EdiUtilities.R(((X12SegmentInfo)componentInfo).j(component.m())))
					{
						writer.v(this.valueTag, value.ToString(), 2);
						value = null;
					}
				}
				else
				{
					for (int subCount = fullCount ? component.N() : component.d(), j = 0; j < subCount; j++)
					{
						EdiDataComponent subComponent = component.y(j);
						subComponent.K(this.suppressEmpty);
						string subName = EdiUtilities.wI(subComponent.R());
						if (subName.Length <= 0)
						{
							subName = componentName + "." + (j + 1);
						}
						X12SegmentInfo subInfo = (X12SegmentInfo)subComponent.g();
						writer.wm(subName);
						writer.TM();
						if (subInfo != null && this.includeComposites)
						{
							WriteDescription(subInfo.GetLabel(), output, writer);
						}
						subValue = new StringBuilder();
						subValue.Append(subComponent.m());
						if (subInfo != null && (this.includeComposites || keepValues) && !EdiUtilities.R(subInfo.j(subComponent.m())))
						{
							writer.v(this.valueTag, subValue.ToString(), 2);
							subValue = null;
						}
						if (subValue != null)
						{
							writer.v(this.valueTag, subValue.ToString(), 2);
						}
						writer.Ta();
					}
				}
				// value is non-null here only for a non-composite component whose text was not
				// written above.
				if (value != null)
				{
					writer.v(this.valueTag, value.ToString(), 2);
					value = null;
				}
				writer.Ta();
			}
			writer.Ta();
		}

		/// <summary>
		/// Naming, repeat marking and description follow WriteComposite, except that the repeat
		/// index is applied before the info and name are read. An empty value ends the element
		/// early: it passes null and 5 when info reports IsRepeatDepleted and H() above zero, and
		/// an empty string and 2 otherwise.
		/// </summary>
		private void WriteElement(StringBuilder output, EdiCompositeElement element, int repeat, string[] lastNames, bool keepValues, bool inArray, IX12Writer writer)
		{
			if (repeat != - 1)
			{
				element.m(repeat);
			}
			X12SegmentInfo info = (X12SegmentInfo)element.E();
			element.d(this.suppressEmpty);
			string name = EdiUtilities.wI(element.N());
			if (!inArray)
			{
				writer.wm(name);
			}
			writer.TM();
			if (!name.Equals(lastNames[0]))
			{
				lastNames[0] = name;
			}
			else if (repeat == - 1 || repeat == 0)
			{
				writer.v("repeat", "false", 2);
			}
			if (info != null && this.includeComposites)
			{
				WriteDescription(info.GetLabel(), output, writer);
			}
			StringBuilder value = new StringBuilder();
			value.Append(element.H());
			if (value.Length <= 0)
			{
				if (info != null && info.IsRepeatDepleted() && info.H() > 0)
				{
					writer.v(this.valueTag, null, 5);
				}
				else
				{
					writer.v(this.valueTag, "", 2);
				}
				writer.Ta();
				return;
			}
			if (info != null && (this.includeComposites || keepValues) && !info.IsComposite() && !EdiUtilities.R(info.j(element.H())))
			{
				writer.v(this.valueTag, value.ToString(), 2);
				value = null;
			}
			if (value != null)
			{
				writer.v(this.valueTag, value.ToString(), 2);
			}
			writer.Ta();
		}

		private void WriteDelimiters(IX12Writer writer)
		{
			// Builds the characters in UNA order: component separator, element separator, "." as
			// decimal mark, release character, repetition separator, then the segment terminator
			// if it is non-zero. With ':' '*' '?' '^' '~' this gives ":*.?^~". For a handler of
			// kind 0 or 7 the release becomes a space, giving ":*. ^~". Null or empty delimiters
			// write nothing.
			EdiDelimiters delimiters = W();
			if (delimiters != null && !delimiters.IsEmpty())
			{
				char release = this.handler != null && (this.handler.GetHandlerKind() == 0 || this.handler.GetHandlerKind() == 7)?' ' : delimiters.GetReleaseChar();
				char repetition = delimiters.GetRepetitionSeparator();
				if (repetition == 0)
				{
					repetition = ' ';
				}
				string text = delimiters.GetComponentSeparator() + "" + delimiters.GetElementSeparator() + "." + release + repetition;
				char terminator = delimiters.GetSegmentTerminator();
				if (terminator != 0)
				{
					text += terminator;
				}
				writer.v(this.delimitersTag, text, 2);
				return;
			}
		}

		public void NotifyReconnecting(string tag)
		{
			// Pushes a child state for the opening tag; the parent's state and the tag decide what
			// the child collects.
			this.currentState = this.currentState.Advance(tag);
		}

		public void NotifyConnecting(string text)
		{
			// The literal text "null" is stored as an empty string.
			if (text.Equals("null"))
			{
				this.currentState.currentText = "";
				return;
			}
			this.currentState.currentText = text;
		}

		public void NotifyConnected(string tag)
		{
			// Pops the top state after it stores its result. When a delimiters state has just set
			// pendingDelimiters on its parent meta state, they are applied through TV and closed
			// becomes true. The field is then cleared so the delimiters are applied only once.
			this.currentState = this.currentState.Complete();
			if (this.currentState.pendingDelimiters != null)
			{
				this.TV(this.currentState.pendingDelimiters);
				this.closed = true;
				this.currentState.pendingDelimiters = null;
			}
		}

		public void NotifyNamed(int index, string name)
		{
			// Only the name is kept and index is ignored; the last call during a parse wins.
			this.lastName = name;
		}

		public void NotifyDisconnecting(string tag)
		{
		}

		public void NotifyIdle()
		{
		}

		public void NotifyClosed()
		{
			// Replaces the parser and restores the flags, closed included, while keeping the inner
			// handler.
			ResetAll();
		}
	}

}
