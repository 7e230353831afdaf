namespace DataAccess
{
	internal static class SchemaImporterNames
	{
		// SchemaImporter.FindRootElement: the schema's standard name (GetStandard), cut from the root reference ("Loop_X12_850_Body").
		public static string GetStandardName(this EdiSourceSegment schema) { return schema.GetStandard(); }

		// SchemaImporter.GetAttribute: an attribute's name (C) and value (f).
		public static string GetName(this HtmlAttribute attribute) { return attribute.C(); }

		public static string GetValue(this HtmlAttribute attribute) { return attribute.f(); }
	}
}
