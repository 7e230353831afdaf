/*
 * Writes EdiSegment objects as a nested tree of named nodes through an IEdiOutput writer, and
 * reads such a tree back into EdiSegment objects. On the writing side, WriteSegment gives tags
 * matched by E, B and F a meta node and puts groups, transaction sets and segments in lists named
 * by the tag fields. It writes each element through WriteSimple or WriteComposite, and uses the
 * start flags and inTrailer to decide when a list name is emitted or writer.Sc is called. On the
 * reading side, TakeNextNode hands text to an X12Lexer built with this serializer, and the
 * IX12Sink methods PushNode, SetNodeValue and PopNode move currentState through pooled ParseState
 * objects whose numeric states mirror the layout WriteSegment produces. A finished segment is left
 * in the result field of the state that becomes current, and TakeNextNode collects it from there.
 * Most X12Element overrides forward to the inner node chosen by CreateChild, and both sides share
 * the tag name fields.
 */
using System;

namespace OAuthClient
{
	internal sealed class X12Serializer : X12Element, IX12Sink
	{
		/// <summary>
		/// The node built by CreateChild that most overrides forward to; it is null until
		/// CreateChild picks a known kind, and Reset clears it again.
		/// </summary>
		private X12Element inner;

		private bool validating;

		private bool described;

		private bool completed;

		private bool trimValues;

		private X12Lexer lexer;

		/// <summary>
		/// Set when WriteSegment writes an inner end-tag node, which already calls writer.Sc; the
		/// next tag matched by P, W or u then skips its own Sc. Only the u and E branches clear it.
		/// </summary>
		private bool inTrailer;

		/// <summary>
		/// Bottom of the ParseState stack; it owns the pool every state shares and receives the
		/// explicit or synthesized interchange end segment.
		/// </summary>
		private ParseState rootState;

		private ParseState currentState;

		/// <summary>
		/// A prefix longer than one character goes through StringUtil.c(prefix, 0, 1); with "x" the
		/// tags become "xmeta", "xtype" and so on. TransactionSetsTag, FunctionalGroupsTag and
		/// SegmentsTag keep their names. ParseState.Next compares incoming names against these same
		/// fields, so the prefix must match between writing and reading. A null prefix throws on
		/// Length.
		/// </summary>
		public void SetTagPrefix(string prefix)
		{
			if (prefix.Length > 1)
			{
				prefix = StringUtil.c(prefix, 0, 1);
			}

			this.MetaTag = prefix + "meta";
			TypeTag = prefix + "type";
			DescTag = prefix + "desc";
			ValueTag = prefix + "value";
			this.NameTag = prefix + "name";
			this.DelimitersTag = prefix + "delimiters";
		}

		public string TransactionSetsTag = "transactionsets";

		public string FunctionalGroupsTag = "functionalgroups";

		public string SegmentsTag = "segments";

		public string MetaTag = "meta";

		public string TypeTag = "type";

		public string DescTag = "desc";

		public string ValueTag = "value";

		public string NameTag = "name";

		public string DelimitersTag = "delimiters";

		/// <summary>
		/// Last text handed to SetText; TakeNextNode nulls it before lexing and copies it to
		/// rest[0] afterwards.
		/// </summary>
		private string pendingText = "";

		/// <summary>
		/// While a flag is true, the next matching item first emits its list name and writer.ST,
		/// then sets the flag false so later siblings share that list.
		/// </summary>
		private bool startFunctionalGroups = true;

		private bool startTransactionSets = true;

		private bool startSegments = true;

		private bool emitDescriptions = true;

		/// <summary>
		/// Reset(false) runs CK and turns validation off, but the lines after it set validating
		/// back to true, so a new serializer validates. The root state must be initialized before
		/// PushNode, because Next draws pooled states from root.pool.
		/// </summary>
		public X12Serializer()
		{
			InitNodeNames();
			Reset(false);
			completed = false;
			validating = true;
			trimValues = false;
			rootState = new ParseState();
			rootState.Init(rootState, this);
			currentState = rootState;
		}

		/// <summary>
		/// CK forces validating to true, so only the assignment after it lets the validate argument
		/// take effect. CK also replaces the lexer; currentState and inTrailer are left as they
		/// were.
		/// </summary>
		public void Reset(bool validate)
		{
			base.CA();
			CK();
			inner = null;
			validating = validate;
			described = true;
			trimValues = false;
		}

		public void SetValidating(bool value)
		{
			validating = value;
		}

		public void SetDescribed(bool value)
		{
			described = value;
		}

		/// <summary>
		/// Acts only on a change and passes it on to inner; CreateChild copies the same c() value
		/// into new StandardNode and InterchangeHeader children.
		/// </summary>
		public override void Xy(bool value)
		{
			if (value != c())
			{
				base.Xy(value);
				if (inner != null)
				{
					inner.Xy(value);
				}
			}
		}

		public void SetTrimValues(bool value)
		{
			trimValues = value;
		}

		public void SetEmitDescriptions(bool value)
		{
			emitDescriptions = value;
		}

		public bool IsCompleted()
		{
			return completed;
		}

		/// <summary>
		/// inner is cast to InterchangeHeader only when its CT() is 1; otherwise the version is
		/// dropped.
		/// </summary>
		public void SetInterchangeVersion(string version)
		{
			if (inner != null && inner.CT() == 1)
			{
				((InterchangeHeader)inner).H(version);
			}
		}

		public string GetInterchangeVersion()
		{
			if (inner != null && inner.CT() == 1)
			{
				return ((InterchangeHeader)inner).H();
			}

			// Without such an inner node the version reads as "1".
			return "1";
		}

		public override int CT()
		{
			return 6;
		}

		/// <summary>
		/// Passes '\0' to each of the five Delimiters calls, whatever the object held before.
		/// </summary>
		public override void hC(Delimiters delimiters)
		{
			delimiters.q('\0');
			delimiters.N('\0');
			delimiters.D('\0');
			delimiters.E('\0');
			delimiters.c('\0');
		}

		/// <summary>
		/// These lookups forward to inner and return an empty string when none is set.
		/// </summary>
		public override string hp(EdiSegment segment)
		{
			if (inner != null)
			{
				return inner.hp(segment);
			}

			return "";
		}

		public override string hI(EdiSegment segment)
		{
			if (inner != null)
			{
				return inner.hI(segment);
			}

			return "";
		}

		public override string he(EdiSegment segment)
		{
			if (inner != null)
			{
				return inner.he(segment);
			}

			return "";
		}

		public override string hd(EdiSegment segment)
		{
			if (inner != null)
			{
				return inner.hd(segment);
			}

			return "";
		}

		public override string Cs()
		{
			if (inner != null)
			{
				return inner.Cs();
			}

			return base.Cs();
		}

		/// <summary>
		/// Unlike the lookups, the value goes to inner first and then to the base as well.
		/// </summary>
		protected internal override void Xw(string value)
		{
			if (inner != null)
			{
				inner.Xw(value);
			}

			base.Xw(value);
		}

		public override SchemaDefinition hz(string name)
		{
			if (inner != null)
			{
				return inner.hz(name);
			}

			return null;
		}

		public override string XJ(EdiSegment segment)
		{
			if (inner != null)
			{
				return inner.XJ(segment);
			}

			return base.XJ(segment);
		}

		public override bool Cf()
		{
			if (inner == null)
			{
				return base.Cf();
			}

			return inner.Cf();
		}

		public override X12Element CG()
		{
			return inner;
		}

		public override void hO(EdiSegment segment)
		{
			if (inner != null)
			{
				inner.hO(segment);
			}
		}

		/// <summary>
		/// The context is ignored, and no rest array is passed, so text stored through SetText
		/// during this call is not returned.
		/// </summary>
		public override EdiSegment UL(ParseContext context, string input)
		{
			return TakeNextNode(input, null);
		}

		public override string Cv()
		{
			return "";
		}

		/// <summary>
		/// Each of these hooks lets inner handle the segment first and then calls g on it with this
		/// serializer's own value, so that call always comes last.
		/// </summary>
		public override void XQ(EdiSegment segment)
		{
			if (inner != null)
			{
				inner.XQ(segment);
			}

			segment.g(P());
		}

		public override void Xn(EdiSegment segment)
		{
			if (inner != null)
			{
				inner.Xn(segment);
			}

			segment.g(this.H());
		}

		public override void wK(EdiReader reader, string text, EdiSegment segment)
		{
			if (inner != null)
			{
				inner.wK(reader, text, segment);
			}

			segment.g(x());
		}

		public override void Xm(EdiSegment segment)
		{
		}

		public override void wT(EdiSegment source, EdiSegment target, int count)
		{
			if (inner != null)
			{
				inner.wT(source, target, count);
			}

			target.g(l());
		}

		public override void wR(EdiSegment source, EdiSegment target, int count)
		{
			if (inner != null)
			{
				inner.wR(source, target, count);
			}

			target.g(j());
		}

		public override void by(EdiReader reader, EdiSegment source, EdiSegment target, int count)
		{
			if (inner != null)
			{
				inner.by(reader, source, target, count);
			}

			target.g(B());
		}

		/// <summary>
		/// Restores every flag to its default and builds a new X12Lexer bound to this serializer,
		/// abandoning the previous lexer instance. The ParseState stack, inTrailer and pendingText
		/// are not reset here.
		/// </summary>
		public override void CK()
		{
			base.CK();
			completed = false;
			validating = true;
			described = true;
			trimValues = false;
			startFunctionalGroups = true;
			startTransactionSets = true;
			startSegments = true;
			emitDescriptions = true;
			lexer = new X12Lexer(this, new object());
			lexer.a(true);
			lexer.q(false);
		}

		/// <summary>
		/// Kinds 0, 7, 1, 3, 4 and 5 each build a different inner node; any other kind, such as 2
		/// or 6, leaves inner null so the forwarding overrides fall back. validating and described
		/// are read here, so set them first.
		/// </summary>
		public void CreateChild(int kind)
		{
			if (kind == 0)
			{
				inner = new StandardNode(validating);
				inner.Xy(c());
				StandardNode standard = (StandardNode)inner;
				standard.g(false);
				standard.i(described);
				return;
			}

			if (kind == 7)
			{
				inner = new RawNode();
				return;
			}

			if (kind == 1)
			{
				inner = new InterchangeHeader();
				inner.Xy(c());
				return;
			}

			if (kind == 3)
			{
				inner = new FunctionalGroupNode();
				return;
			}

			if (kind == 4)
			{
				inner = new TransactionSetNode();
				return;
			}

			if (kind == 5)
			{
				inner = new SegmentNode();
				return;
			}

			inner = null;
		}

		/// <summary>
		/// Returns at most one segment per call: the one held by the state that is current after
		/// lexing, cleared so it is not returned twice. Returns null when that state holds none.
		/// </summary>
		public EdiSegment TakeNextNode(string input, string[] rest)
		{
			EdiSegment node = null;
			pendingText = null;
			lexer.yP(input);
			if (rest != null && rest.Length != 0)
			{
				rest[0] = pendingText;
			}

			if (currentState.result != null)
			{
				node = currentState.result;
				currentState.result = null;
			}

			return node;
		}

		/// <summary>
		/// Tags matched by P, W or u only close structures and flush; E, B and F open a meta node
		/// carrying the tag as TypeTag; any other tag becomes a "Segment" node with NameTag set to
		/// the tag, or, when inner recognizes it, an end-tag node named after it. Every path that
		/// does not return early writes the elements and flushes writer.D(true) into output.
		/// </summary>
		public void WriteSegment(EdiSegment segment, bool fullCounts, bool alwaysDescribe, System.Text.StringBuilder output, IEdiOutput writer)
		{
			string tag = segment.S();
			SchemaDefinition definition = segment.c();
			// P resets all three start flags and W only startSegments, so whatever follows opens
			// its lists again. writer.Sc is skipped when inTrailer shows that the end-tag branch
			// already called it.
			if (P(tag) || this.W(tag))
			{
				if (this.W(tag))
				{
					if (!this.inTrailer)
					{
						writer.Sc();
					}

					writer.SM();
					startSegments = true;
				}

				if (P(tag))
				{
					if (!this.inTrailer)
					{
						writer.Sc();
					}

					writer.SM();
					startFunctionalGroups = true;
					startTransactionSets = true;
					startSegments = true;
				}

				output.Append(writer.D(true));
				return;
			}

			if (u(tag))
			{
				startSegments = true;
				if (!this.inTrailer)
				{
					writer.Sc();
				}

				this.inTrailer = false;
				writer.SM();
				output.Append(writer.D(true));
				return;
			}

			// After the delimiters, the element loop writes this segment's elements inside the
			// meta node, where ParseState reads them back as states 2 to 5.
			if (E(tag))
			{
				this.inTrailer = false;
				writer.SS();
				writer.Sg();
				writer.EU(this.MetaTag);
				writer.Sg();
				writer.g(TypeTag, tag, 2);
				WriteDelimiters(writer);
			}
			else if (B(tag))
			{
				// An open segment list (startSegments false) gets writer.Sc before a new group
				// starts, and a new group opens the transaction-set list again.
				if (!startSegments)
				{
					writer.Sc();
				}

				startTransactionSets = true;
				if (startFunctionalGroups)
				{
					writer.EU(this.FunctionalGroupsTag);
					writer.ST();
				}

				startFunctionalGroups = false;
				writer.Sg();
				writer.EU(this.MetaTag);
				writer.Sg();
				writer.g(TypeTag, tag, 2);
			}
			else if (F(tag))
			{
				startSegments = true;
				if (startTransactionSets)
				{
					writer.EU(TransactionSetsTag);
					writer.ST();
				}

				startTransactionSets = false;
				writer.Sg();
				writer.EU(this.MetaTag);
				writer.Sg();
				writer.g(TypeTag, tag, 2);
			}
			else
			{
				// On reading, a name for which inner's P, W or u is true becomes state 28, which
				// yields a "/Interchange", "/FunctionalGroup" or "/TransactionSet" segment.
				if (!IsInnerEndTag(tag))
				{
					if (startSegments)
					{
						writer.EU(SegmentsTag);
						writer.ST();
					}

					startSegments = false;
					writer.Sg();
					writer.g(TypeTag, "Segment", 2);
					writer.g(this.NameTag, tag, 2);
				}
				else
				{
					this.inTrailer = true;
					writer.Sc();
					writer.EU(tag);
					writer.Sg();
					writer.g(TypeTag, "Segment", 2);
				}

				if (definition != null && emitDescriptions)
				{
					WriteDescription(definition.o(), output, writer);
				}
			}

			// Shared by every element of this segment. When an element has the same name as the
			// previous one and is not a later repetition, a "repeat" node with "false" is written:
			// two separate elements named X give the second one repeat=false, while repetitions 1
			// and 2 of one element do not.
			string[] lastName = new string[1];
			// fullCounts selects segment.i() and element.c() over segment.D() and element.k().
			// With more than one repetition the element is wrapped in a list named after it, and
			// each repetition gets its index and inArray true so the name is not written again.
			for (int count = fullCounts ? segment.i() : segment.D(), index = 0; index < count; index++)
			{
				EdiElement element = segment.F(index);
				int repeats = fullCounts ? element.c() : element.k();
				if (element.Z())
				{
					if (repeats > 1)
					{
						element.H(trimValues);
						string name = EdiText.o(element.N());
						writer.EU(name);
						writer.ST();
						for (int repeat = 0; repeat < repeats; repeat++)
						{
							WriteComposite(output, element, repeat, lastName, fullCounts, alwaysDescribe, true, writer);
						}

						writer.Sc();
					}
					else
					{
						WriteComposite(output, element, -1, lastName, fullCounts, alwaysDescribe, false, writer);
					}
				}
				else if (repeats > 1)
				{
					element.H(trimValues);
					string name = EdiText.o(element.N());
					writer.EU(name);
					writer.ST();
					for (int repeat = 0; repeat < repeats; repeat++)
					{
						WriteSimple(output, element, repeat, lastName, alwaysDescribe, true, writer);
					}

					writer.Sc();
				}
				else
				{
					WriteSimple(output, element, -1, lastName, alwaysDescribe, false, writer);
				}
			}

			writer.SM();
			output.Append(writer.D(true));
		}

		/// <summary>
		/// Stored in the base field N; the constructor sets them before Reset runs.
		/// </summary>
		private void InitNodeNames()
		{
			N = new string[]{"Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange"};
		}

		private bool IsInnerEndTag(string tag)
		{
			return inner != null && (inner.P(tag) || inner.W(tag) || inner.u(tag));
		}

		private void WriteDescription(string description, System.Text.StringBuilder output, IEdiOutput writer)
		{
			if (description == null || description.Length <= 0)
			{
				return;
			}

			writer.g(DescTag, description, 2);
		}

		/// <summary>
		/// TypeTag "Composite" is written first; on reading, that type node moves the element to
		/// state 25, after which each sibling name is read as a component. An unnamed component
		/// gets the element name plus its 1-based index, so the third unnamed component of X is
		/// "X.3" and its second unnamed sub-component "X.3.2".
		/// </summary>
		private void WriteComposite(System.Text.StringBuilder output, EdiElement element, int repeat, string[] lastName, bool fullCounts, bool alwaysDescribe, bool inArray, IEdiOutput writer)
		{
			CompositeDefinition definition = element.a();
			System.Text.StringBuilder value = null;
			System.Text.StringBuilder subValue = null;
			element.H(trimValues);
			string name = EdiText.o(element.N());
			if (!inArray)
			{
				writer.EU(name);
			}

			writer.Sg();
			writer.g(TypeTag, "Composite", 2);
			if (!EdiText.P(lastName[0], name))
			{
				lastName[0] = name;
			}
			else if (repeat == -1 || repeat == 0)
			{
				writer.g("repeat", "false", 2);
			}

			if (definition != null && emitDescriptions)
			{
				WriteDescription(definition.N(), output, writer);
			}

			// The repeat index goes to element.i before any component count or component is read.
			if (repeat != -1)
			{
				element.i(repeat);
			}

			for (int count = fullCounts ? element.rN() : element.rr(), index = 0; index < count; index++)
			{
				Component component = element.x(index);
				component.P(trimValues);
				string componentName = EdiText.o(component.S());
				if (componentName.Length <= 0)
				{
					componentName = string.Concat(name, ".", index + 1);
				}

				CompositeDefinition componentDefinition = component.W();
				bool isComposite = componentDefinition != null && componentDefinition.F();
				writer.EU(componentName);
				writer.Sg();
				if (componentDefinition != null && emitDescriptions)
				{
					WriteDescription(componentDefinition.N(), output, writer);
				}

				if (isComposite)
				{
					writer.g(TypeTag, "Composite", 2);
				}

				if (!isComposite)
				{
					value = new System.Text.StringBuilder();
					value.Append(component.Y());
					// Because | binds tighter than &&, this reads definition != null &&
					// (emitDescriptions | alwaysDescribe) && the EdiText.F test; when it holds the
					// value is written here and nulled, otherwise the check at the end of this
					// component writes it.
					if (componentDefinition != null && emitDescriptions | alwaysDescribe && !EdiText.F(((SimpleDefinition)(object)componentDefinition).r(component.Y())))
					{
						writer.g(ValueTag, value.ToString(), 2);
						value = null;
					}
				}
				else
				{
					for (int subCount = fullCounts ? component.P() : component.j(), subIndex = 0; subIndex < subCount; subIndex++)
					{
						Component subComponent = component.k(subIndex);
						subComponent.P(trimValues);
						string subName = EdiText.o(subComponent.S());
						if (subName.Length <= 0)
						{
							subName = string.Concat(componentName, ".", subIndex + 1);
						}

						SimpleDefinition subDefinition = (SimpleDefinition)(object)subComponent.W();
						writer.EU(subName);
						writer.Sg();
						if (subDefinition != null && emitDescriptions)
						{
							WriteDescription(subDefinition.N(), output, writer);
						}

						subValue = new System.Text.StringBuilder();
						subValue.Append(subComponent.Y());
						if (subDefinition != null && emitDescriptions | alwaysDescribe && !EdiText.F(subDefinition.r(subComponent.Y())))
						{
							writer.g(ValueTag, subValue.ToString(), 2);
							subValue = null;
						}

						if (subValue != null)
						{
							writer.g(ValueTag, subValue.ToString(), 2);
						}

						writer.SM();
					}
				}

				if (value != null)
				{
					writer.g(ValueTag, value.ToString(), 2);
				}

				writer.SM();
			}

			writer.SM();
		}

		/// <summary>
		/// An empty value is written as ValueTag with null and kind 5 when definition.k() is true
		/// and definition.t() is above zero, otherwise as "" with kind 2; the node is then closed
		/// and nothing more is written.
		/// </summary>
		private void WriteSimple(System.Text.StringBuilder output, EdiElement element, int repeat, string[] lastName, bool alwaysDescribe, bool inArray, IEdiOutput writer)
		{
			if (repeat != -1)
			{
				element.i(repeat);
			}

			SimpleDefinition definition = (SimpleDefinition)(object)element.a();
			element.H(trimValues);
			string name = EdiText.o(element.N());
			if (!inArray)
			{
				writer.EU(name);
			}

			writer.Sg();
			if (!name.Equals(lastName[0]))
			{
				lastName[0] = name;
			}
			else if (repeat == -1 || repeat == 0)
			{
				writer.g("repeat", "false", 2);
			}

			if (definition != null && emitDescriptions)
			{
				WriteDescription(definition.N(), output, writer);
			}

			System.Text.StringBuilder value = new System.Text.StringBuilder();
			value.Append(element.x());
			if (value.Length <= 0)
			{
				if (definition != null && definition.k() && definition.t() > 0)
				{
					writer.g(ValueTag, (string)null, 5);
				}
				else
				{
					writer.g(ValueTag, "", 2);
				}

				writer.SM();
				return;
			}

			// Same precedence as in WriteComposite, plus !definition.F(); the value is written
			// once, here or just below, and a null definition sends it below.
			if (definition != null && emitDescriptions | alwaysDescribe && !definition.F() && !EdiText.F(definition.r(element.x())))
			{
				writer.g(ValueTag, value.ToString(), 2);
				value = null;
			}

			if (value != null)
			{
				writer.g(ValueTag, value.ToString(), 2);
			}

			writer.SM();
		}

		/// <summary>
		/// The text is V, l, a fixed ".", the separator and the release character, plus the
		/// repetition character when it is not '\0': 5 or 6 characters, which Finish prefixes with
		/// "UNA" to reach the 8 or more it needs. A '\0' release becomes a space, as does the
		/// separator when inner's CT() is 0 or 7. Nothing is written when base.g() is null or its
		/// u() is true.
		/// </summary>
		private void WriteDelimiters(IEdiOutput writer)
		{
			Delimiters delimiters = base.g();
			if (delimiters != null && !delimiters.u())
			{
				char separator = inner != null && (inner.CT() == 0 || inner.CT() == 7) ? ' ' : delimiters.S();
				char release = delimiters.H();
				if (release == 0)
				{
					release = ' ';
				}

				string text = string.Concat(new string[]
				{
					delimiters.V().ToString(),
					delimiters.l().ToString(),
					".",
					separator.ToString(),
					release.ToString()
				});
				char repetition = delimiters.t();
				if (repetition != 0)
				{
					text += repetition.ToString();
				}

				writer.g(this.DelimitersTag, text, 2);
				return;
			}
		}

		public void PushNode(string name)
		{
			currentState = currentState.Next(name);
		}

		/// <summary>
		/// Node text of exactly "null" is stored as an empty string; a null value throws.
		/// </summary>
		public void SetNodeValue(string value)
		{
			if (value.Equals("null"))
			{
				currentState.content = "";
				return;
			}

			currentState.content = value;
		}

		/// <summary>
		/// Finish applies the closed node to its parent and returns the parent. If the closed node
		/// was DelimitersTag with enough text, the parent now holds delimiterSet, which goes to Xb
		/// at once, sets completed and is cleared so it is applied only once.
		/// </summary>
		public void PopNode(string name)
		{
			currentState = currentState.Finish();
			if (currentState.delimiterSet != null)
			{
				this.Xb(currentState.delimiterSet);
				completed = true;
				currentState.delimiterSet = null;
			}
		}

		/// <summary>
		/// The type is ignored; only the latest text is kept for TakeNextNode.
		/// </summary>
		public void SetText(int type, string text)
		{
			pendingText = text;
		}

		public void OnNodeStarted(string name)
		{
		}

		public void OnNodeEnded()
		{
		}

		public void ResetState()
		{
			CK();
		}
	}

	/// <summary>
	/// Next picks a child's state from the parent's state and the node name, and Finish copies the
	/// collected content into the parent or grandparent according to the child's state. A name that
	/// matches nothing leaves the child in state 0, which Finish ignores.
	/// </summary>
	internal sealed class ParseState
	{
		/// <summary>
		/// 1 is the interchange; 2, 8 and 13 are meta nodes; 6, 11 and 16 are lists whose
		/// empty-named items become 7, 12 and 17; 17 is a segment; 5, 10, 15 and 20 are elements;
		/// 25 is a composite element with 26 components; 29 is a repetition; 28 is an explicit end
		/// node.
		/// </summary>
		private int state;

		private ParseState parent;

		private ParseState root;

		private EdiSegment segment;

		private EdiElement element;

		private Component component;

		/// <summary>
		/// Filled only on the root; every other state reaches it through root.
		/// </summary>
		private DirEntryList pool;

		private X12Serializer serializer;

		/// <summary>
		/// A finished segment waiting for TakeNextNode; meta and segment nodes set it on their
		/// parent, state 28 on its grandparent.
		/// </summary>
		public EdiSegment result;

		public Delimiters delimiterSet;

		public void Init(ParseState rootState, X12Serializer owner)
		{
			this.root = rootState;
			pool = new DirEntryList();
			this.serializer = owner;
		}

		/// <summary>
		/// Everything except parent, root, serializer and pool is reset; Next overwrites the first
		/// three when the state is reused.
		/// </summary>
		private ParseState Clear()
		{
			state = 0;
			segment = null;
			element = null;
			component = null;
			tagName = "";
			content = "";
			this.result = null;
			delimiterSet = null;
			return this;
		}

		/// <summary>
		/// Takes from the end of the list, so the most recently finished state is reused first.
		/// </summary>
		private ParseState TakeFromPool()
		{
			if (this.root.pool.Count > 0)
			{
				int last = this.root.pool.Count - 1;
				ParseState pooled = (ParseState)this.root.pool[last];
				this.root.pool.RemoveAt(last);
				return pooled;
			}

			return null;
		}

		private void ReturnToPool(ParseState finished)
		{
			this.root.pool.Add(finished.Clear());
		}

		/// <summary>
		/// Example: under an interchange (1), a MetaTag child becomes 2 with a new segment, and
		/// that node's TypeTag child becomes 3, whose text Finish passes to the segment.
		/// </summary>
		public ParseState Next(string name)
		{
			ParseState child = TakeFromPool();
			if (child == null)
			{
				child = new ParseState();
			}

			child.tagName = name;
			child.root = this.root;
			child.parent = this;
			child.serializer = this.serializer;
			switch (state)
			{
				case 0:
					child.state = 1;
					break;
				case 1:
					if (name.Equals(this.serializer.MetaTag))
					{
						child.state = 2;
						child.segment = new EdiSegment();
					}
					else if (name.Equals(this.serializer.FunctionalGroupsTag))
					{
						child.state = 6;
					}
					else if (name.Equals(this.serializer.TransactionSetsTag))
					{
						child.state = 11;
					}
					else if (name.Equals(this.serializer.SegmentsTag))
					{
						child.state = 16;
					}
					else if (this.serializer.CG().P(name))
					{
						child.state = 28;
						child.segment = new EdiSegment();
						child.segment.g("/Interchange");
					}

					break;
				case 2:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 3;
					}
					else if (name.Equals(this.serializer.DelimitersTag))
					{
						child.state = 4;
					}
					else
					{
						child.state = 5;
						child.element = new EdiElement();
						child.element.r(name);
					}

					break;
				case 5:
				case 10:
				case 15:
				case 20:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 24;
					}
					else if (name.Equals(this.serializer.ValueTag))
					{
						child.state = 23;
					}
					else if (!name.Equals(this.serializer.DescTag) && name.Equals(""))
					{
						child.state = 29;
					}

					break;
				case 29:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 31;
					}
					else if (name.Equals(this.serializer.ValueTag))
					{
						child.state = 30;
					}

					break;
				case 6:
					if (name.Length == 0)
					{
						child.state = 7;
					}

					break;
				case 7:
					if (name.Equals(this.serializer.MetaTag))
					{
						child.state = 8;
						child.segment = new EdiSegment();
					}
					else if (name.Equals(this.serializer.TransactionSetsTag))
					{
						child.state = 11;
					}
					else if (this.serializer.CG().W(name))
					{
						child.state = 28;
						child.segment = new EdiSegment();
						child.segment.g("/FunctionalGroup");
					}

					break;
				case 8:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 9;
					}
					else
					{
						child.state = 10;
						child.element = new EdiElement();
						child.element.r(name);
					}

					break;
				case 11:
					if (name.Length == 0)
					{
						child.state = 12;
					}

					break;
				case 12:
					if (name.Equals(this.serializer.MetaTag))
					{
						child.state = 13;
						child.segment = new EdiSegment();
					}
					else if (name.Equals(this.serializer.SegmentsTag))
					{
						child.state = 16;
					}
					else if (this.serializer.CG().u(name))
					{
						child.state = 28;
						child.segment = new EdiSegment();
						child.segment.g("/TransactionSet");
					}

					break;
				case 13:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 14;
					}
					else
					{
						child.state = 15;
						child.element = new EdiElement();
						child.element.r(name);
					}

					break;
				case 16:
				case 22:
					if (name.Length == 0)
					{
						child.state = 17;
						child.segment = new EdiSegment();
					}

					break;
				// Inside a segment or end node, DescTag children are ignored, NameTag gives 19,
				// and any other name starts an element (20).
				case 17:
				case 28:
					if (name.Equals(this.serializer.TypeTag))
					{
						child.state = 18;
					}
					else if (!name.Equals(this.serializer.DescTag))
					{
						if (name.Equals(this.serializer.NameTag))
						{
							child.state = 19;
						}
						else
						{
							child.state = 20;
							child.element = new EdiElement();
						}
					}

					break;
				case 21:
					child.state = 22;
					break;
				case 25:
					if (!name.Equals(this.serializer.DescTag))
					{
						child.component = new Component();
						child.component.x(name);
						child.state = 26;
					}

					break;
				case 26:
					if (name.Equals(this.serializer.ValueTag))
					{
						child.state = 27;
					}

					break;
			}

			return child;
		}

		/// <summary>
		/// Example: a group closing without an end node finishes item state 7 while its list state
		/// 6 has no result, so a "/FunctionalGroup" segment is created there. An end node (28)
		/// stores its segment on that same grandparent first, so no second end segment is made.
		/// </summary>
		public ParseState Finish()
		{
			switch (state)
			{
				case 3:
					parent.segment.g(content);
					break;
				case 4:
					{
						// "UNA" plus 5 or 6 characters from WriteDelimiters gives 8 or 9; shorter
						// text is ignored and no delimiters are set.
						string una = "UNA" + content;
						if (una.Length >= 8)
						{
							Delimiters delimiters = new Delimiters();
							InterchangeHeader.x(una, delimiters);
							parent.delimiterSet = delimiters;
						}

						break;
					}
				case 9:
					parent.segment.g(content);
					break;
				case 14:
					parent.segment.g(content);
					break;
				case 18:
					// A segment node typed "Loop" drops its segment and becomes state 21, whose
					// children (22) hold nested segment items.
					if (content.Equals("Loop"))
					{
						parent.segment = null;
						parent.state = 21;
					}

					break;
				case 19:
					parent.segment.g(content);
					break;
				case 5:
				case 10:
				case 15:
				case 20:
				case 25:
					if (element.c() > 1)
					{
						element.rs();
					}

					parent.segment.Qj(element);
					break;
				case 23:
					parent.element.o(content);
					break;
				case 27:
					parent.component.t(content);
					break;
				case 26:
					parent.element.a(component);
					break;
				// States 24 and 31 change the parent's state to 25 or the grandparent's to 32, so
				// the element is then finished as a composite or as a repeated composite.
				case 24:
					parent.state = 25;
					break;
				case 31:
					parent.parent.state = 32;
					break;
				case 30:
					parent.parent.element.o(content);
					break;
				case 32:
					parent.segment.Qj(element);
					break;
				case 29:
					parent.element.rb();
					break;
				case 2:
				case 8:
				case 13:
				case 17:
					parent.result = segment;
					break;
				case 28:
					parent.parent.result = segment;
					break;
				case 12:
					if (parent.result == null)
					{
						parent.result = CreateTransactionSetEnd();
					}

					break;
				case 7:
					if (parent.result == null)
					{
						parent.result = this.CreateFunctionalGroupEnd();
					}

					break;
				case 1:
					if (parent.result == null)
					{
						parent.result = CreateInterchangeEnd();
					}

					break;
			}

			// The state is cleared and pooled only after its data has been handed to the parent,
			// so references already copied, such as the segment, stay with the parent.
			ReturnToPool(this);
			return parent;
		}

		private EdiSegment CreateTransactionSetEnd()
		{
			EdiSegment end = new EdiSegment();
			end.g("/TransactionSet");
			return end;
		}

		private EdiSegment CreateFunctionalGroupEnd()
		{
			EdiSegment end = new EdiSegment();
			end.g("/FunctionalGroup");
			return end;
		}

		private EdiSegment CreateInterchangeEnd()
		{
			EdiSegment end = new EdiSegment();
			end.g("/Interchange");
			return end;
		}

		public string tagName = "";

		public string content = "";
	}
}
