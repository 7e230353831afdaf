using System.Collections.Generic;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The parsed EDI segment of the readers, writers and path nodes (held by no part; 089's X12ParseState and DxsStandard
	/// name it too): its tag, its elements as EdiField from 0, its schema (EdiSegmentDefinition) and its index in the
	/// document. The tag is read under its callers' names: GetTag/SetTag (DxsStandard, ParseState), getName/setName
	/// (EdiXmlWriter, with the envelope tags), GetName (DxsStandard's error texts), C (EdiTranslator's "UNH" test and the
	/// reporters' segment text), w (EdiTranslator's path, "the original tag"), GetRawText (SegmentCursor passes it where
	/// every other reporter passes C). The line and column of an element are those its field was read at.
	/// </summary>
	internal sealed partial class EdiSegment
	{
		private string tag = "";
		private readonly List<EdiField> fields = new List<EdiField>();
		private EdiSegmentDefinition definition;
		private int index;
		private string description = "";
		private string segmentName = "";

		// The tag (see the summary for which caller reads it under which name).
		public string GetTag() { return tag; }
		public void SetTag(string value) { tag = value ?? ""; }
		public string C() { return tag; }
		public string w() { return tag; }
		public string GetName() { return tag; }
		public string getName() { return tag; }
		public void setName(string value) { SetTag(value); }
		public string GetRawText() { return tag; }

		// EdiDocumentWriter.WriteSegment: the segment's name is the renamed name given, else the tag; the original tag given with a rename is kept as its description.
		public void SetName(string value) { SetTag(value); }
		public void SetDescription(string value) { description = value ?? ""; }

		// The index of the segment in its document: EdiDocumentWriter's SetIndex(segmentIndex++), S() the reporters' segment index.
		public void SetIndex(int value) { index = value; }
		public int S() { return index; }

		// The elements: GetField/GetFieldCount (DxsStandard), J/i (EdiTranslator's loops), getElement/getElementCount (EdiXmlWriter).
		public int GetFieldCount() { return fields.Count; }
		public int i() { return fields.Count; }
		public int getElementCount() { return fields.Count; }
		public EdiField GetField(int position) { return fields[position]; }
		public EdiField J(int position) { return fields[position]; }
		public EdiField getElement(int position) { return fields[position]; }

		// ParseState adds the field it has read, EdiXmlWriter's transferNVL a field built from XML.
		public void AddField(EdiField field) { fields.Add(field); }
		public void add(EdiField field) { fields.Add(field); }

		// EdiDocumentWriter: "if (z < GetFieldCount()) GetField(z) else { AddField(z); GetField(z) }": empty fields up to the position.
		public void AddField(int position)
		{
			while (fields.Count <= position)
			{
				fields.Add(new EdiField());
			}
		}

		// The count without the trailing empty elements (X12Reader writes only these; EdiXmlWriter's getUsedElementCount): an element is
		// empty when none of its repeats holds a value, as EdiField.CountValidRepeats tells (EdiXmlWriter writes that many repeats).
		public int GetTrimmedFieldCount()
		{
			int count = fields.Count;
			while (count > 0 && fields[count - 1].CountValidRepeats() == 0)
			{
				count--;
			}
			return count;
		}

		public int getUsedElementCount() { return GetTrimmedFieldCount(); }

		// PathNode3.MatchesAttribute/MatchesValue: the field of a name (its schema id), null when none, names compared as PathNode3 compares them (StringUtil2.Gd).
		public EdiField b(string name)
		{
			for (int k = 0; k < fields.Count; k++)
			{
				if (StringUtil2.Gd(name, fields[k].GetValue()))
				{
					return fields[k];
				}
			}
			return null;
		}

		// DxsStandard/EdifactStandard read envelope elements by position (GetSenderId, GetReceiverId): the current value, "" past the end.
		public string GetElementValue(int position)
		{
			return position >= 0 && position < fields.Count ? fields[position].GetCurrentValue() : "";
		}

		// DxsStandard's ValidateControlNumber: an absent or empty control number element is "missing".
		public bool HasElement(int position)
		{
			return position >= 0 && position < fields.Count && !EdiHelper.Y(fields[position].GetCurrentValue());
		}

		// DxsStandard's BuildHeader and EdiDocumentWriter's element writes: the element at a position, made when absent.
		public void SetElementValue(int position, string value)
		{
			AddField(position);
			fields[position].SetCurrentValue(value);
		}

		// EdifactStandard's UNH S009 (1, 0..2) and EdiDocumentWriter's component writes: EdiField.SetNodeValue.
		public void SetComponentValue(int position, int component, string value)
		{
			AddField(position);
			fields[position].SetNodeValue(component, value);
		}

		// EdiDocumentWriter's sub-component writes: EdiField.SetNodeAttribute(component, sub-component, value).
		public void SetSubComponentValue(int position, int component, int subComponent, string value)
		{
			AddField(position);
			fields[position].SetNodeAttribute(component, subComponent, value);
		}

		// The schema: DxsStandard/EdifactStandard SetDefinition(GetSchema("DXS")), X12Reader GetDefinition, EdiDocumentWriter GetSchema.
		public void SetDefinition(EdiSegmentDefinition value) { definition = value; }
		public EdiSegmentDefinition GetDefinition() { return definition; }
		public EdiSegmentDefinition GetSchema() { return definition; }

		// EdiDocumentWriter.WriteSegment: a segment made from the transaction's definition of a tag takes that tag, and a name given after it replaces it.
		public void SetSchema(EdiSegmentDefinition value)
		{
			definition = value;
			SetTag(value.GetTag());
		}

		// EdiXmlWriter.WriteNode: the schema of a segment (its description, and the transaction's name from its kind-0 ancestor).
		public EdiSegmentDefinition getNameNodeInfo() { return definition; }

		// EdiXmlWriter.WriteNode: the segment's real name when the element it writes has another (written as SegmentName, read back by transferNVL).
		public string getSegmentName() { return segmentName; }
		public void setSegmentName(string value) { segmentName = value ?? ""; }

		// EdiDocumentWriter: a position past the schema's elements (null) is refused when the segment has a schema.
		public ElementRuleBase GetElementRule(int position)
		{
			return definition == null ? null : definition.f(position);
		}

		// The line and column of the element at a position from 1 (EdiField.Validate's position; EdiTranslator asks i()+1, past the
		// last element, SegmentCursor 0, the segment's start): its field's, the nearest field's outside the range, 0 with no field.
		public int R(int position) { return PositionField(position) == null ? 0 : PositionField(position).GetSourceLine(); }
		public int E(int position) { return PositionField(position) == null ? 0 : PositionField(position).GetSourceColumn(); }
		public int GetLine(int position) { return R(position); }
		public int GetColumn(int position) { return E(position); }

		private EdiField PositionField(int position)
		{
			if (fields.Count == 0)
			{
				return null;
			}
			if (position < 1)
			{
				return fields[0];
			}
			return fields[position > fields.Count ? fields.Count - 1 : position - 1];
		}

		// EdiDocumentWriter.WriteCurrentSegment: the segment's EDI text, its tag and elements each after the element separator
		// (repeats after the repetition separator, through EdiField.AppendTo), all of them or without the trailing empty ones,
		// and the segment terminator (the suffix is written after it); mode 1 (HL7's FHS, BHS and MSH) writes the first element,
		// the encoding characters, as it is.
		public void AppendTo(Delimiters delimiters, int mode, bool includeEmpty, StringBuilder text)
		{
			text.Append(tag);
			int count = includeEmpty ? fields.Count : GetTrimmedFieldCount();
			for (int k = 0; k < count; k++)
			{
				EdiField field = fields[k];
				text.Append(delimiters.GetElementSeparator());
				if (mode == 1 && k == 0)
				{
					text.Append(field.GetCurrentValue());
					continue;
				}
				int current = field.GetCurrentIndex();
				int repeats = field.GetRepeatCount() > 1 ? field.GetRepeatCount() : 1;
				for (int r = 0; r < repeats; r++)
				{
					if (r > 0)
					{
						text.Append(delimiters.GetRepetitionSeparator());
					}
					field.SetCurrentRepeat(r);
					field.AppendTo(delimiters, includeEmpty, text);
				}
				field.SetCurrentRepeat(current);
			}
			text.Append(delimiters.GetSegmentTerminator());
		}
	}
}
