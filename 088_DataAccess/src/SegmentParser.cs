using System.Collections.Generic;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The parser of one segment's text (held by no part), as DxsStandard and EdifactStandard read an interchange header:
	/// Clear, then the delimiters and the segment's definition, then the text (SetInput), Parse and GetSegment. The tag is
	/// the text up to the first element separator; elements follow it, repetitions and components split them where the
	/// delimiters have them, the release character takes the next character as it is, and the segment terminator ends the
	/// segment. Each element is an EdiField with its rule from the definition (EdiField.AddNode attaches the components'
	/// rules and refuses components where the rule is simple, as the DXS header, parsed without a component separator,
	/// has none).
	/// </summary>
	internal sealed class SegmentParser
	{
		private Delimiters delimiters = new Delimiters();
		private EdiSegmentDefinition definition;
		private string text = "";
		private EdiSegment segment;
		private IEdiTranslatorEvents eventSink;

		// EdifactStandard: its envelope parser raises no translator events (SetEventSink(null)); kept for the translator's parser.
		public void SetEventSink(IEdiTranslatorEvents sink) { eventSink = sink; }

		// DxsStandard/EdifactStandard.Reset: a new document, nothing of the last one kept.
		public void Reset()
		{
			Clear();
			definition = null;
			delimiters = new Delimiters();
		}

		// ParseEnvelope: Clear before each header, which then sets delimiters, definition and text again.
		public void Clear()
		{
			segment = null;
			text = "";
		}

		public void SetDelimiters(Delimiters value) { delimiters = value; }
		public void SetSegmentDefinition(EdiSegmentDefinition value) { definition = value; }

		// ParseEnvelope(context, text): the context is passed on by the callers, nothing of it is read.
		public void SetInput(EdiLookupContext context, string value) { text = value ?? ""; }

		public EdiSegment GetSegment() { return segment; }

		public void Parse()
		{
			char release = delimiters.GetReleaseCharacter();
			char terminator = delimiters.GetSegmentTerminator();
			char elementSeparator = delimiters.GetElementSeparator();
			char repetition = delimiters.GetRepetitionSeparator();
			char componentSeparator = delimiters.GetComponentSeparator();
			// Elements, each a list of repetitions, each a list of components.
			List<List<List<string>>> elements = new List<List<List<string>>>();
			List<List<string>> repeats = new List<List<string>>();
			List<string> components = new List<string>();
			StringBuilder value = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (release != '\0' && c == release && i + 1 < text.Length)
				{
					value.Append(text[++i]);
				}
				else if (terminator != '\0' && c == terminator)
				{
					break;
				}
				else if (c == elementSeparator)
				{
					components.Add(value.ToString());
					repeats.Add(components);
					elements.Add(repeats);
					repeats = new List<List<string>>();
					components = new List<string>();
					value.Length = 0;
				}
				else if (repetition != '\0' && c == repetition && elements.Count > 0)
				{
					components.Add(value.ToString());
					repeats.Add(components);
					components = new List<string>();
					value.Length = 0;
				}
				else if (componentSeparator != '\0' && c == componentSeparator && elements.Count > 0)
				{
					components.Add(value.ToString());
					value.Length = 0;
				}
				else
				{
					value.Append(c);
				}
			}
			components.Add(value.ToString());
			repeats.Add(components);
			elements.Add(repeats);

			segment = new EdiSegment();
			segment.SetTag(elements[0][0][0]);
			segment.SetDefinition(definition);
			for (int k = 1; k < elements.Count; k++)
			{
				EdiField field = new EdiField();
				ElementRuleBase rule = definition == null ? null : definition.f(k - 1);
				if (rule != null)
				{
					field.LoadSchema(rule);
				}
				List<List<string>> fieldRepeats = elements[k];
				for (int r = 0; r < fieldRepeats.Count; r++)
				{
					if (r > 0)
					{
						field.AddRepeat();
					}
					List<string> parts = fieldRepeats[r];
					if (parts.Count == 1)
					{
						field.SetCurrentValue(parts[0]);
						continue;
					}
					for (int p = 0; p < parts.Count; p++)
					{
						EdiElement element = new EdiElement();
						element.SetValue(parts[p]);
						field.AddNode(element);
					}
				}
				segment.AddField(field);
			}
		}
	}
}
