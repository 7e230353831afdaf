/*
 * Converts EDI segments to and from a nested object-and-array form with meta, type, desc and value
 * properties. WriteNodeTree writes one segment per call through an EdiWriter, opening and closing
 * the groups, transactions and segments arrays as envelope start, trailer and end segments arrive.
 * In the other direction, TakeParsedNode feeds text to a Scanner, which calls back EnterChild,
 * SetParsedValue and ExitState. Those callbacks drive a stack of ParseState objects that rebuild
 * the segments. Standard-specific work goes to an inner handler chosen by CreateHandler, and most
 * overrides fall back to an empty string, null or the base behaviour when no handler is set.
 */
#pragma warning disable 00109
namespace DataAccess
{
	using System;

internal sealed class X12Reader : EdiWriterBase, IEdiSink
	{
		/// <summary>
		/// Handler for the EDI standard carried inside; it stays null until CreateHandler picks a
		/// known kind.
		/// </summary>
		private EdiWriterBase innerHandler;

		private bool strictMode;

		/// <summary>
		/// Passed on only to a kind 0 handler when CreateHandler builds it.
		/// </summary>
		private bool trimValues;

		/// <summary>
		/// Becomes true once delimiters from a meta object have been applied in ExitState.
		/// </summary>
		private bool envelopeParsed;

		/// <summary>
		/// Passed to fields and elements through SetSchemaFlag and SetUseSchemaDefault before their
		/// names are read.
		/// </summary>
		private bool preserveEscapes;

		/// <summary>
		/// Created only in Reset; TakeParsedNode depends on it.
		/// </summary>
		private Scanner scanner;

		/// <summary>
		/// Set when a trailer segment has already closed the open array, so the next end marker
		/// must not close one again.
		/// </summary>
		private bool trailerWritten;

		private ParseState rootState;

		/// <summary>
		/// Top of the ParseState stack: EnterChild pushes onto it and ExitState pops it.
		/// </summary>
		private ParseState currentState;
		/// <summary>
		/// Property names used for output and matched by the parse states. SetTagNames changes
		/// every one except the three array names.
		/// </summary>
		public string TransactionSetsName = "transactionsets";
		public string FunctionalGroupsName = "functionalgroups";
		public string SegmentsName = "segments";
		public string MetaName = "meta";
		public string TypeName = "type";
		public string DescName = "desc";
		public string ValueName = "value";
		public string NameKey = "name";
		public string DelimitersName = "delimiters";
		/// <summary>
		/// Filled by the scanner through SetLastValue during TakeParsedNode.
		/// </summary>
		private string lastValue = "";
		/// <summary>
		/// A true flag means the matching array property has not been opened yet at the current
		/// level, so the next item must open it.
		/// </summary>
		private bool firstGroup = true;
		private bool firstTransaction = true;
		private bool firstSegment = true;
		private bool emitDescriptions = true;

		/// <summary>
		/// A prefix longer than one character is cut to its first character, and that character is
		/// put in front of each of the six names; an empty prefix restores the defaults.
		/// </summary>
		public void SetTagNames(string prefix)
		{
			if (prefix.Length > 1)
			{
				prefix = StringUtil2.Substring(prefix, 0, 1);
			}
			this.MetaName = prefix + "meta";
			this.TypeName = prefix + "type";
			this.DescName = prefix + "desc";
			this.ValueName = prefix + "value";
			this.NameKey = prefix + "name";
			this.DelimitersName = prefix + "delimiters";
		}

		/// <summary>
		/// ResetState(false) runs first, so strict mode ends up true only because of the assignment
		/// that follows it.
		/// </summary>
		public X12Reader() : base()
		{
			this.InitializeTags();
			this.ResetState(false);
			this.envelopeParsed = false;
			this.strictMode = true;
			this.preserveEscapes = false;
			this.rootState = new ParseState();
			this.rootState.Initialize(this.rootState, this);
			this.currentState = this.rootState;
		}

		public void ResetState(bool strict)
		{
			base.Reset2();
			this.ResetAll();
			this.innerHandler = null;
			this.strictMode = strict;
			this.trimValues = true;
			this.preserveEscapes = false;
		}

		public void SetStrictMode(bool strict)
		{
			this.strictMode = strict;
		}

		public void SetTrimValues(bool trim)
		{
			this.trimValues = trim;
		}

		/// <summary>
		/// Passes the setting on only when it really changes, which keeps the inner handler in step
		/// with this reader.
		/// </summary>
		public override void SetTrimmed(bool trimmed)
		{
			if (trimmed != base.IsTrimmed())
			{
				base.SetTrimmed(trimmed);
				if (this.innerHandler != null)
				{
					this.innerHandler.SetTrimmed(trimmed);
				}
			}
		}

		public void SetPreserveEscapes(bool preserve)
		{
			this.preserveEscapes = preserve;
		}

		public void SetEmitDescriptions(bool emit)
		{
			this.emitDescriptions = emit;
		}

		public bool IsEnvelopeParsed()
		{
			return this.envelopeParsed;
		}

		/// <summary>
		/// Only a kind 1 handler, which CreateHandler builds as EdifactStandard, takes a version.
		/// Otherwise the call is ignored, and the getter below returns "1".
		/// </summary>
		public void SetSegmentValue(string value)
		{
			if (this.innerHandler != null && this.innerHandler.GetHandlerKind() == 1)
			{
				((EdifactStandard)this.innerHandler).SetVersion(value);
			}
		}

		public string GetSegmentValue()
		{
			if (this.innerHandler != null && this.innerHandler.GetHandlerKind() == 1)
			{
				return ((EdifactStandard)this.innerHandler).GetVersionText();
			}
			return "1";
		}

		public override int GetStandardId()
		{
			return 6;
		}

		/// <summary>
		/// This format has no delimiters of its own, so all five are set to the null character; the
		/// carried standard's delimiters come from the meta object instead.
		/// </summary>
		public override void ConfigureDelimiters(Delimiters delimiters)
		{
			delimiters.SetElementSeparator('\x0000');
			delimiters.SetSegmentTerminator('\x0000');
			delimiters.SetComponentSeparator('\x0000');
			delimiters.SetRepetitionSeparator('\x0000');
			delimiters.SetReleaseCharacter('\x0000');
		}

		/// <summary>
		/// This getter and the next three forward to differently named readers on the inner handler
		/// and return an empty string when there is no handler.
		/// </summary>
		public override string GetSenderId(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadElementText(segment);
			}
			return "";
		}

		public override string GetSenderQualifier(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadTagText(segment);
			}
			return "";
		}

		public override string GetReceiverId(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadAttributeText(segment);
			}
			return "";
		}

		public override string GetSegmentTag(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadValueText(segment);
			}
			return "";
		}

		public override string ReadRawText()
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadRawText();
			}
			return base.ReadRawText();
		}

		protected internal override void ApplyRawText(string text)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.ApplyRawText(text);
			}
			base.ApplyRawText(text);
		}

		public override EdiSegmentDefinition GetSchema(string name)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.LookupNode(name);
			}
			return null;
		}

		public override string ReadContentText(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				return this.innerHandler.ReadContentText(segment);
			}
			return base.ReadContentText(segment);
		}

		/// <summary>
		/// With a handler, the answer comes from its IsAtEnd.
		/// </summary>
		public override bool IsVersionSupported()
		{
			if (this.innerHandler == null)
			{
				return base.IsVersionSupported();
			}
			return this.innerHandler.IsAtEnd();
		}

		public override EdiWriterBase GetInnerHandler()
		{
			return this.innerHandler;
		}

		public override void ValidateSegment(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteNode(segment);
			}
		}

		/// <summary>
		/// The lookup context is not used.
		/// </summary>
		public override EdiSegment ParseEnvelope(EdiLookupContext context, string text)
		{
			return this.TakeParsedNode(text, null);
		}

		public override string GetControlHeader()
		{
			return "";
		}

		/// <summary>
		/// The inner handler fills the segment first, then the tag is overwritten with this
		/// format's interchange tag; the next two methods do the same with the group and
		/// transaction tags.
		/// </summary>
		public override void SetOpeningSchema(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteTypeInfo(segment);
			}
			segment.SetTag(this.GetInterchangeTag());
		}

		public override void ResetClosing(EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteTypeValue(segment);
			}
			segment.SetTag(this.GetGroupTag());
		}

		public override void BuildHeader(EdiSourceSegment loop, string name, EdiSegment segment)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteNameValue(loop, name, segment);
			}
			segment.SetTag(this.GetTransactionTag());
		}

		public override void ValidateControlNumber(EdiSegment segment)
		{
		}

		/// <summary>
		/// Same pattern for trailers: the handler writes its counts, then the trailer gets this
		/// format's end tag.
		/// </summary>
		public override void SwapLeadingElements(EdiSegment header, EdiSegment trailer, int count)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteSizeValue(header, trailer, count);
			}
			trailer.SetTag(this.GetInterchangeEndTag());
		}

		public override void WriteLengthValue(EdiSegment header, EdiSegment trailer, int count)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteLengthValue(header, trailer, count);
			}
			trailer.SetTag(this.GetGroupEndTag());
		}

		public override void WriteAnnotation(EdiSourceSegment loop, EdiSegment header, EdiSegment trailer, int count)
		{
			if (this.innerHandler != null)
			{
				this.innerHandler.WriteAnnotation(loop, header, trailer, count);
			}
			trailer.SetTag(base.GetTransactionEndTag());
		}

		/// <summary>
		/// Restores the default options and first flags, and builds a new scanner that reports
		/// values and does not throw on errors.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.envelopeParsed = false;
			this.strictMode = true;
			this.trimValues = true;
			this.preserveEscapes = false;
			this.firstGroup = true;
			this.firstTransaction = true;
			this.firstSegment = true;
			this.emitDescriptions = true;
			this.scanner = new Scanner(this, new object());
			this.scanner.SetNotifyValues(true);
			this.scanner.SetThrowOnError(false);
		}

		/// <summary>
		/// Kinds 0 and 1 copy the trimmed setting, and kind 0 also gets trailer validation off and
		/// the trim-values option. Any kind other than 0, 1, 3, 4, 5 and 7 leaves no handler.
		/// </summary>
		public void CreateHandler(int kind)
		{
			if (kind == 0)
			{
				this.innerHandler = new InterchangeHandler(this.strictMode);
				this.innerHandler.SetTrimmed(base.IsTrimmed());
				InterchangeHandler handler = (InterchangeHandler)this.innerHandler;
				handler.SetValidateTrailers(false);
				handler.SetTrimValues(this.trimValues);
			}
			else if (kind == 7)
			{
				this.innerHandler = new DxsStandard();
			}
			else if (kind == 1)
			{
				this.innerHandler = new EdifactStandard();
				this.innerHandler.SetTrimmed(base.IsTrimmed());
			}
			else if (kind == 3)
			{
				this.innerHandler = new LoopHandler();
			}
			else if (kind == 4)
			{
				this.innerHandler = new ElementGroupHandler();
			}
			else if (kind == 5)
			{
				this.innerHandler = new FhsSyntaxWriter();
			}
			else
			{
				this.innerHandler = null;
			}
		}

		/// <summary>
		/// Parses one chunk of text, during which the scanner's callbacks move currentState and may
		/// leave a finished segment in its Result. That result is taken and cleared, so each
		/// segment is returned once, and null comes back when the chunk finished none.
		/// lastValues[0], if present, receives the last value the scanner reported, or null.
		/// </summary>
		public EdiSegment TakeParsedNode(string text, string[] lastValues)
		{
			EdiSegment result = null;
			this.lastValue = null;
			this.scanner.Parse(text);
			if (lastValues != null && lastValues.Length != 0)
			{
				lastValues[0] = this.lastValue;
			}
			if (this.currentState.Result != null)
			{
				result = this.currentState.Result;
				this.currentState.Result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes one segment into the writer and appends the writer's text to output. Envelope
		/// start segments open an object holding a meta object; their fields go into meta, which
		/// the final EndObject closes, leaving the envelope object open for its children. End
		/// markers close arrays and objects and return before any field is written.
		/// </summary>
		public void WriteNodeTree(EdiSegment segment, bool allFields, bool forceValues, System.Text.StringBuilder output, EdiWriter writer)
		{
			string tag = segment.GetTag();
			EdiSegmentDefinition definition = segment.GetDefinition();
			if (this.IsInterchangeEnd(tag) || this.IsGroupEnd(tag))
			{
				// A group end closes the transactions array unless a trailer already closed it,
				// then closes the group object.
				if (this.IsGroupEnd(tag))
				{
					if (!this.trailerWritten)
					{
						writer.EndArray();
					}
					writer.EndObject();
					this.firstSegment = true;
				}
				// An interchange end also resets all three first flags for the next interchange.
				if (this.IsInterchangeEnd(tag))
				{
					if (!this.trailerWritten)
					{
						writer.EndArray();
					}
					writer.EndObject();
					this.firstGroup = true;
					this.firstTransaction = true;
					this.firstSegment = true;
				}
				output.Append(writer.GetText(true));
				return;
			}
			// Closes the segments array unless a trailer did so, then the transaction object;
			// trailerWritten is cleared for the next transaction.
			if (this.IsTransactionEnd(tag))
			{
				this.firstSegment = true;
				if (!this.trailerWritten)
				{
					writer.EndArray();
				}
				this.trailerWritten = false;
				writer.EndObject();
				output.Append(writer.GetText(true));
				return;
			}
			if (base.IsInterchangeStart(tag))
			{
				// Clear starts a fresh document for each interchange.
				this.trailerWritten = false;
				writer.Clear();
				writer.BeginObject();
				writer.WritePropertyName(this.MetaName);
				writer.BeginObject();
				writer.WriteValue(this.TypeName, tag, 2);
				this.WriteDelimiters(writer);
			}
			else if (this.IsGroupStart(tag))
			{
				// Segments written directly before a group are still in an open array, which is
				// closed first.
				if (!this.firstSegment)
				{
					writer.EndArray();
				}
				this.firstTransaction = true;
				if (this.firstGroup)
				{
					writer.WritePropertyName(this.FunctionalGroupsName);
					writer.BeginArray();
				}
				this.firstGroup = false;
				writer.BeginObject();
				writer.WritePropertyName(this.MetaName);
				writer.BeginObject();
				writer.WriteValue(this.TypeName, tag, 2);
			}
			else if (this.IsTransactionStart(tag))
			{
				this.firstSegment = true;
				if (this.firstTransaction)
				{
					writer.WritePropertyName(this.TransactionSetsName);
					writer.BeginArray();
				}
				this.firstTransaction = false;
				writer.BeginObject();
				writer.WritePropertyName(this.MetaName);
				writer.BeginObject();
				writer.WriteValue(this.TypeName, tag, 2);
			}
			else
			{
				// A trailer of the carried standard closes the open array and is written as its
				// own property, named by its tag.
				if (!this.IsTrailerSegment(tag))
				{
					if (this.firstSegment)
					{
						writer.WritePropertyName(this.SegmentsName);
						writer.BeginArray();
					}
					this.firstSegment = false;
					writer.BeginObject();
					writer.WriteValue(this.TypeName, "Segment", 2);
					writer.WriteValue(this.NameKey, tag, 2);
				}
				else
				{
					this.trailerWritten = true;
					writer.EndArray();
					writer.WritePropertyName(tag);
					writer.BeginObject();
					writer.WriteValue(this.TypeName, "Segment", 2);
				}
				if (definition != null && this.emitDescriptions)
				{
					this.WriteDescription(definition.GetDescription(), output, writer);
				}
			}
			// Shared across this segment's fields, so a field whose property name equals the
			// previous field's can be marked with repeat false.
			string[] lastName = new string[1];
			int fieldCount;
			// allFields writes every field; otherwise the trimmed counts are used.
			if (allFields)
			{
				fieldCount = segment.GetFieldCount();
			}
			else
			{
				fieldCount = segment.GetTrimmedFieldCount();
			}
			for (int index = 0; index < fieldCount; index++)
			{
				EdiField field = segment.GetField(index);
				int repeats;
				if (allFields)
				{
					repeats = field.GetRepeatCount();
				}
				else
				{
					repeats = field.CountValidRepeats();
				}
				// Repeated fields become an array under one property name, and each repeat is
				// written inside that array without a name of its own.
				if (field.HasChildren())
				{
					if (repeats > 1)
					{
						field.SetSchemaFlag(this.preserveEscapes);
						string compositeName = EdiHelper.ToPropertyName(field.GetValue());
						writer.WritePropertyName(compositeName);
						writer.BeginArray();
						for (int repeat = 0; repeat < repeats; repeat++)
						{
							this.WriteComposite(output, field, repeat, lastName, allFields, forceValues, true, writer);
						}
						writer.EndArray();
					}
					else
					{
						this.WriteComposite(output, field, -1, lastName, allFields, forceValues, false, writer);
					}
				}
				else if (repeats > 1)
				{
					field.SetSchemaFlag(this.preserveEscapes);
					string fieldName = EdiHelper.ToPropertyName(field.GetValue());
					writer.WritePropertyName(fieldName);
					writer.BeginArray();
					for (int repeat = 0; repeat < repeats; repeat++)
					{
						this.WriteSimpleField(output, field, repeat, lastName, forceValues, true, writer);
					}
					writer.EndArray();
				}
				else
				{
					this.WriteSimpleField(output, field, -1, lastName, forceValues, false, writer);
				}
			}
			writer.EndObject();
			output.Append(writer.GetText(true));
		}

		/// <summary>
		/// These six tags match the end tags that ParseState gives to built and trailer segments.
		/// </summary>
		private void InitializeTags()
		{
			this.SegmentTags = new string[]{"Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange"};
		}

		/// <summary>
		/// Trailers are the inner handler's end segments; without a handler, no tag counts as a
		/// trailer.
		/// </summary>
		private bool IsTrailerSegment(string tag)
		{
			return this.innerHandler != null && (this.innerHandler.IsInterchangeEnd(tag) || this.innerHandler.IsGroupEnd(tag) || this.innerHandler.IsTransactionEnd(tag));
		}

		private void WriteDescription(string description, System.Text.StringBuilder output, EdiWriter writer)
		{
			if (description == null || description.Length <= 0)
			{
				return;
			}
			writer.WriteValue(this.DescName, description, 2);
		}

		/// <summary>
		/// Writes a composite as an object typed Composite, with one child object per element. A
		/// repeat of -1 means a single occurrence; any other value is the repeat to select before
		/// the elements are read.
		/// </summary>
		private void WriteComposite(System.Text.StringBuilder output, EdiField field, int repeat, string[] lastName, bool allFields, bool forceValues, bool inArray, EdiWriter writer)
		{
			ElementRuleBase rule = field.GetSchema();
			System.Text.StringBuilder value = null;
			System.Text.StringBuilder subValue = null;
			field.SetSchemaFlag(this.preserveEscapes);
			string name = EdiHelper.ToPropertyName(field.GetValue());
			if (!inArray)
			{
				writer.WritePropertyName(name);
			}
			writer.BeginObject();
			writer.WriteValue(this.TypeName, "Composite", 2);
			// Only the first or single occurrence of a name equal to the last one written gets
			// repeat false.
			if (!EdiHelper.AreEqual(lastName[0], name))
			{
				lastName[0] = name;
			}
			else if (repeat == -1 || repeat == 0)
			{
				writer.WriteValue("repeat", "false", 2);
			}
			if (rule != null && this.emitDescriptions)
			{
				this.WriteDescription(rule.GetPattern(), output, writer);
			}
			if (repeat != -1)
			{
				field.SetCurrentRepeat(repeat);
			}
			int elementCount;
			if (allFields)
			{
				elementCount = field.GetNodeCount();
			}
			else
			{
				elementCount = field.GetEffectiveNodeCount();
			}
			for (int index = 0; index < elementCount; index++)
			{
				EdiElement element = field.GetNode(index);
				element.SetUseSchemaDefault(this.preserveEscapes);
				string elementName = EdiHelper.ToPropertyName(element.GetEffectiveValue());
				// An element without a name is named by position; for example, the third element
				// of composite X becomes X.3.
				if (elementName.Length <= 0)
				{
					elementName = name + "." + (index + 1);
				}
				ElementRuleBase elementRule = element.GetSchema();
				// An element whose rule reports IsLengthTwo is written as a nested composite with
				// its own children.
				bool isComposite = elementRule != null && elementRule.IsLengthTwo();
				writer.WritePropertyName(elementName);
				writer.BeginObject();
				if (elementRule != null && this.emitDescriptions)
				{
					this.WriteDescription(elementRule.GetPattern(), output, writer);
				}
				if (isComposite)
				{
					writer.WriteValue(this.TypeName, "Composite", 2);
				}
				if (!isComposite)
				{
					value = new System.Text.StringBuilder();
					value.Append(element.GetValue());
					// Because | binds tighter than &&, this reads: rule present, and descriptions
					// or forceValues, and a non-empty attribute. Either way the value is written
					// exactly once, here or below.
					if (elementRule != null && this.emitDescriptions | forceValues && !EdiHelper.IsEmpty(((SimpleDataElement)elementRule).GetAttribute(element.GetValue())))
					{
						writer.WriteValue(this.ValueName, value.ToString(), 2);
						value = null;
					}
				}
				else
				{
					value = null;
					int childCount;
					if (allFields)
					{
						childCount = element.GetChildCount();
					}
					else
					{
						childCount = element.GetTrimmedCount();
					}
					for (int childIndex = 0; childIndex < childCount; childIndex++)
					{
						EdiElement child = element.GetChildOrNull(childIndex);
						child.SetUseSchemaDefault(this.preserveEscapes);
						string childName = EdiHelper.ToPropertyName(child.GetEffectiveValue());
						if (childName.Length <= 0)
						{
							// Unnamed children follow the same pattern one level down, for example
							// X.3.1.
							childName = elementName + "." + (childIndex + 1);
						}
						SimpleDataElement childRule = (SimpleDataElement)child.GetSchema();
						writer.WritePropertyName(childName);
						writer.BeginObject();
						if (childRule != null && this.emitDescriptions)
						{
							this.WriteDescription(childRule.GetPattern(), output, writer);
						}
						subValue = new System.Text.StringBuilder();
						subValue.Append(child.GetValue());
						if (childRule != null && this.emitDescriptions | forceValues && !EdiHelper.IsEmpty(childRule.GetAttribute(child.GetValue())))
						{
							writer.WriteValue(this.ValueName, subValue.ToString(), 2);
							subValue = null;
						}
						if (subValue != null)
						{
							writer.WriteValue(this.ValueName, subValue.ToString(), 2);
						}
						writer.EndObject();
					}
				}
				if (value != null)
				{
					writer.WriteValue(this.ValueName, value.ToString(), 2);
				}
				writer.EndObject();
			}
			writer.EndObject();
		}

		/// <summary>
		/// Writes one occurrence of a simple field as an object with an optional repeat marker, a
		/// description and a value.
		/// </summary>
		private void WriteSimpleField(System.Text.StringBuilder output, EdiField field, int repeat, string[] lastName, bool forceValues, bool inArray, EdiWriter writer)
		{
			if (repeat != -1)
			{
				field.SetCurrentRepeat(repeat);
			}
			SimpleDataElement rule = (SimpleDataElement)field.GetSchema();
			field.SetSchemaFlag(this.preserveEscapes);
			string name = EdiHelper.ToPropertyName(field.GetValue());
			if (!inArray)
			{
				writer.WritePropertyName(name);
			}
			writer.BeginObject();
			if (name.Equals(lastName[0]))
			{
				if (repeat == -1 || repeat == 0)
				{
					writer.WriteValue("repeat", "false", 2);
				}
			}
			else
			{
				lastName[0] = name;
			}
			if (rule != null && this.emitDescriptions)
			{
				this.WriteDescription(rule.GetPattern(), output, writer);
			}
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			value.Append(field.GetCurrentText());
			// An empty value is written with kind 5 and a null value when the rule is optional
			// with a positive minimum length, and as an empty string otherwise.
			if (value.Length <= 0)
			{
				if (rule != null && rule.IsOptional() && rule.GetMinLength2() > 0)
				{
					writer.WriteValue(this.ValueName, null, 5);
				}
				else
				{
					writer.WriteValue(this.ValueName, "", 2);
				}
				writer.EndObject();
			}
			else
			{
				if (rule != null && this.emitDescriptions | forceValues && !rule.IsLengthTwo() && !EdiHelper.IsEmpty(rule.GetAttribute(field.GetCurrentText())))
				{
					writer.WriteValue(this.ValueName, value.ToString(), 2);
					value = null;
				}
				if (value != null)
				{
					writer.WriteValue(this.ValueName, value.ToString(), 2);
				}
				writer.EndObject();
			}
		}

		/// <summary>
		/// Builds the delimiter string in UNA order: component separator, element separator, a
		/// period, release character, repetition separator and, if set, segment terminator. A kind
		/// 0 or 7 handler and a missing repetition separator each put a space in their slot.
		/// Example: component ':', element '*', repetition '^' and terminator '~' under kind 0 give
		/// ":*. ^~", which ParseState turns back into a nine-character UNA string.
		/// </summary>
		private void WriteDelimiters(EdiWriter writer)
		{
			Delimiters delimiters = this.GetDelimiters();
			if (delimiters != null && !delimiters.IsEmpty())
			{
				char release;
				if (this.innerHandler != null && (this.innerHandler.GetHandlerKind() == 0 || this.innerHandler.GetHandlerKind() == 7))
				{
					release = ' ';
				}
				else
				{
					release = delimiters.GetReleaseCharacter();
				}
				char repetition = delimiters.GetRepetitionSeparator();
				if (repetition == '\x0000')
				{
					repetition = ' ';
				}
				string text = delimiters.GetComponentSeparator().ToString() + delimiters.GetElementSeparator().ToString() + "." + release + repetition;
				char terminator = delimiters.GetSegmentTerminator();
				if (terminator != '\x0000')
				{
					text += terminator;
				}
				writer.WriteValue(this.DelimitersName, text, 2);
			}
		}

		/// <summary>
		/// Scanner callback on entering a property or array item; it pushes the next parse state.
		/// </summary>
		public void EnterChild(string name)
		{
			this.currentState = this.currentState.Advance(name);
		}

		public void SetParsedValue(string value)
		{
			// A literal null is stored as empty text.
			if (value.Equals("null"))
			{
				this.currentState.CurrentValue = "";
				return;
			}
			this.currentState.CurrentValue = value;
		}

		/// <summary>
		/// Pops the finished state. A delimiters property leaves its Delimiters on the meta state,
		/// which is current right after the pop, so they are applied here once and then cleared.
		/// </summary>
		public void ExitState(string name)
		{
			this.currentState = this.currentState.Complete();
			if (this.currentState.PendingDelimiters != null)
			{
				this.ApplyDelimiters(this.currentState.PendingDelimiters);
				this.envelopeParsed = true;
				this.currentState.PendingDelimiters = null;
			}
		}

		/// <summary>
		/// The index is ignored, and only the latest value is kept.
		/// </summary>
		public void SetLastValue(int index, string value)
		{
			this.lastValue = value;
		}

		public void OnSegmentEnd(string name)
		{
		}

		public void OnInterchangeEnd()
		{
		}

		public void ReinitializeState()
		{
			this.ResetAll();
		}
	}
}
