using System.Collections.Generic;
using System.Text;

namespace ODataProvider
{
	/// <summary>
	/// The parser of one segment's text (088's SegmentParser), as DxsStandard and EdifactStandard read an interchange header:
	/// A (clear), t (delimiters), TM (definition), qF (text), wD (parse), B (the segment). The tag is the text up to the
	/// first element separator; elements follow, components split them where there is a component separator, the release
	/// character takes the next character as it is, and the segment terminator ends the segment. A header's elements do not
	/// repeat, so the repetition separator is read as part of a value.
	/// </summary>
	internal sealed class Uki
	{
		private EdiDelimiters delimiters = new EdiDelimiters();
		private SegmentSchema definition;
		private string text = "";
		private EdiSegment segment;
		private IEdiTranslatorEvents eventSink;

		// 088's SegmentParser.SetEventSink: EdifactStandard gives its envelope parser none.
		public void i(IEdiTranslatorEvents sink)
		{
			eventSink = sink;
		}

		// 088's SegmentParser.Reset.
		public void v()
		{
			A();
			definition = null;
			delimiters = new EdiDelimiters();
		}

		// 088's SegmentParser.Clear.
		public void A()
		{
			segment = null;
			text = "";
		}

		// 088's SegmentParser.SetDelimiters / SetSegmentDefinition / SetInput (the factory is passed on by the callers, nothing of it is read) / GetSegment.
		public void t(EdiDelimiters value)
		{
			delimiters = value;
		}

		public void TM(SegmentSchema value)
		{
			definition = value;
		}

		public void qF(X12ItemFactory factory, string input)
		{
			text = input ?? "";
		}

		public EdiSegment B()
		{
			return segment;
		}

		// 088's SegmentParser.Parse.
		public void wD()
		{
			char release = delimiters.GetReleaseChar();
			char terminator = delimiters.GetSegmentTerminator();
			char elementSeparator = delimiters.GetElementSeparator();
			char componentSeparator = delimiters.GetComponentSeparator();
			List<List<string>> elements = new List<List<string>>();
			List<string> components = new List<string>();
			StringBuilder value = new StringBuilder();
			for (int k = 0; k < text.Length; k++)
			{
				char c = text[k];
				if (release != '\0' && c == release && k + 1 < text.Length)
				{
					value.Append(text[++k]);
				}
				else if (terminator != '\0' && c == terminator)
				{
					break;
				}
				else if (c == elementSeparator)
				{
					components.Add(value.ToString());
					elements.Add(components);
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
			elements.Add(components);

			segment = new EdiSegment();
			segment.f(elements[0][0]);
			segment.N(definition);
			for (int k = 1; k < elements.Count; k++)
			{
				EdiCompositeElement element = new EdiCompositeElement();
				element.SetSchema(definition == null ? null : definition.ElementAt(k - 1));
				List<string> parts = elements[k];
				if (parts.Count == 1)
				{
					element.SetValue(parts[0]);
				}
				else
				{
					for (int p = 0; p < parts.Count; p++)
					{
						EdiDataComponent component = new EdiDataComponent();
						component.SetValue(parts[p]);
						element.Add(component);
					}
				}
				segment.Add(element);
			}
		}
	}

	/// <summary>
	/// The events of a segment parser (088's IEdiTranslatorEvents): EdifactStandard gives its envelope parser none, and no
	/// written caller raises one, so it names none.
	/// </summary>
	internal interface IEdiTranslatorEvents
	{
	}

	/// <summary>
	/// What an envelope parse is given besides its text (088's EdiLookupContext): its callers only pass it on.
	/// </summary>
	internal sealed class X12ItemFactory
	{
	}

	/// <summary>
	/// 088's EdiHelper, as DxsStandard and EdifactStandard call it.
	/// </summary>
	internal static class EdiUtilities
	{
		// 088's EdiHelper.IsNullOrEmpty (StringUtil.IsNullOrEmpty).
		public static bool R(string text)
		{
			return StringUtil.IsNullOrEmpty(text);
		}

		// 088's EdiHelper.ToInt: the number a version or syntax level reads as, 0 when it is none (StringUtil.NG).
		public static int m(string text)
		{
			return StringUtil.NG(text);
		}

		// 088's EdiHelper.AreEqual (StringUtil.AreEqual).
		public static bool S(string first, string second)
		{
			return StringUtil.AreEqual(first, second);
		}

		// 088's EdiHelper.MissingElementError.
		public static ProtocolException i(string segment, string element)
		{
			return new ProtocolException(1102, "Invalid segment " + segment + ": missing " + element + ".");
		}
	}

	/// <summary>
	/// 088's EdiValidationLog: EdifactStandard in strict mode keeps the description of the element just added as its label
	/// (kind 1), the text validation messages name it by.
	/// </summary>
	internal static class EdiValidationLog
	{
		public static void d(int kind, X12SegmentInfo element, string description)
		{
			if (kind == 1 && element != null)
			{
				element.SetLabel(description);
			}
		}
	}
}
