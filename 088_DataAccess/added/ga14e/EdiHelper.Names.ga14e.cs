namespace DataAccess
{
	/// <summary>
	/// EdiHelper's text helpers under the names the EDI files call, each joined to the helper of the same work: AreEqual
	/// (DxsStandard's tags, SchemaLoader's CONTRL, X12Reader's property names) is StringSlicer.AreEqual, ToInt and U(text)
	/// (DxsStandard's and EdifactStandard's versions, EdiField.GetCurrentInt) StringUtil.ToInt, U(name, name) (EdiField.MatchesNode)
	/// the same equality.
	/// </summary>
	internal static partial class EdiHelper
	{
		// DxsStandard.DefineSegment's AreEqual(tag, "DXS") beside GetSchema's "DXS".Equals(tag): ordinal, null equal to null.
		public static bool AreEqual(string a, string b) { return StringSlicer.AreEqual(a, b); }
		public static bool U(string a, string b) { return StringSlicer.AreEqual(a, b); }

		// DxsStandard.IsVersionSupported ("00402" is 402), EdifactStandard.SetVersion, EdiField.GetCurrentInt: 0 when the text is no number.
		public static int ToInt(string text) { return StringUtil.ToInt(text); }
		public static int U(string text) { return StringUtil.ToInt(text); }
	}

	/// <summary>ObjectList2.ru: EdiField.RemoveRepeat drops the last group (groups.ru(Count - 1)) as it drops the last value (RemoveAt).</summary>
	internal partial class ObjectList2
	{
		public void ru(int index) { RemoveAt(index); }
	}
}
