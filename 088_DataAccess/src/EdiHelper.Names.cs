namespace DataAccess
{
	/// <summary>
	/// EdiHelper's text helpers under the names the EDI files call, each joined to the helper of the same work: AreEqual
	/// (DxsStandard's tags, SchemaLoader's CONTRL, X12Reader's property names) is StringSlicer.AreEqual, ToInt and U(text)
	/// (DxsStandard's and EdifactStandard's versions, EdiField.GetCurrentInt) StringUtil.ToInt, U(name, name) (EdiField.MatchesNode)
	/// the same equality; the lower-case, padding, file and wrapping helpers below name their callers.
	/// </summary>
	internal static partial class EdiHelper
	{
		// DxsStandard.DefineSegment's AreEqual(tag, "DXS") beside GetSchema's "DXS".Equals(tag): ordinal, null equal to null.
		public static bool AreEqual(string a, string b) { return StringSlicer.AreEqual(a, b); }
		public static bool U(string a, string b) { return StringSlicer.AreEqual(a, b); }

		// DxsStandard.IsVersionSupported ("00402" is 402), EdifactStandard.SetVersion, EdiField.GetCurrentInt: 0 when the text is no number.
		public static int ToInt(string text) { return StringUtil.ToInt(text); }
		public static int U(string text) { return StringUtil.ToInt(text); }

		// EdiXmlWriter.prepareSegmentContainer: a parked trailer is taken only under the same name (ordinal, as AreEqual).
		public static bool isEqual(string a, string b) { return StringSlicer.AreEqual(a, b); }

		// EdiDocumentWriter.WriteCurrentSegment: FHS, BHS and MSH told without case, as the HL7 header tags.
		public static bool SameText(string a, string b) { return EqualsIgnoreCase(a, b); }

		// SchemaParser compares lower-case element names ("release", "meta", "group") and file names (".segment", ".codelist") after i,
		// SchemaLoader file extensions after ToLower.
		public static string i(string text) { return text.ToLowerInvariant(); }
		public static string ToLower(string text) { return text.ToLowerInvariant(); }

		// SchemaParser.ApplyMeta: an X12 release as a fixed-width number, "004010" read as 4010, /10, written "00401" (U(number, '0', 5)).
		public static string U(int number, char pad, int width) { return number.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(width, pad); }

		// EdiDocumentWriter's file-write mode 0 and EdiTranslator's overwrite check: whether the output file is there.
		public static bool FileExists(string path) { return System.IO.File.Exists(path); }
		public static bool ii(string path) { return System.IO.File.Exists(path); }

		// EdiDocumentWriter: an output failure as the EDI error, EdiException's wrapping constructor (the inner's code when it has one).
		public static EdiException WrapIOException(System.Exception inner) { return new EdiException(inner); }
	}

	/// <summary>ObjectList2.ru: EdiField.RemoveRepeat drops the last group (groups.ru(Count - 1)) as it drops the last value (RemoveAt).</summary>
	internal partial class ObjectList2
	{
		public void ru(int index) { RemoveAt(index); }
	}
}
