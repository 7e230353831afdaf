namespace DataAccess
{
	/// <summary>
	/// The schema of a transaction set (held by no part): the root schema node (kind 0, the kind EdiXmlWriter's
	/// findTransactionSetName stops at) whose children are the transaction's segments and loops (SchemaImporter and
	/// SchemaBuilder add them to it as to any SchemaNode), with its version and transaction set, which SchemaLoader keys
	/// it by ("version-transaction", as FindSchema builds the key it looks up). SchemaImporter names them standards
	/// version and document type (from the XSD's schemaInfo), SchemaBuilder version and transaction set (from a JSON
	/// schema, with the standard "JSON").
	/// </summary>
	internal sealed class EdiSourceSegment : SchemaNode
	{
		private string version = "";
		private string transactionSet = "";
		private string standard = "";

		// findTransactionSetName: the transaction set's schema is the node of kind 0.
		public EdiSourceSegment()
		{
			Reset(0);
		}

		// SchemaBuilder.Build: the standard ("JSON"), version and transaction set make the schema's name.
		public void SetStandard(string value) { standard = value ?? ""; }
		public string GetStandard() { return standard; }
		public void SetVersion(string value) { version = value ?? ""; }
		public string GetVersion() { return version; }
		public void SetTransactionSet(string value) { transactionSet = value ?? ""; }
		public string GetTransactionSet() { return transactionSet; }

		// SchemaImporter.FindRootElement: the same two values under the XSD's attribute names.
		public void SetStandardsVersion(string value) { SetVersion(value); }
		public string GetStandardsVersion() { return version; }
		public void SetDocumentType(string value) { SetTransactionSet(value); }

		// SchemaLoader.RegisterKey: "version-transaction", "-" when neither is known (the key RegisterKey replaces by prefix-suffix).
		public string GetSchemaId() { return version + "-" + transactionSet; }

		// ConversionOptions.PrintSchemas: the schema's name, its number of children and a child, as AppendSchemaNode prints each.
		public string i() { return GetName(); }
		public int o() { return ChildCount(); }
		public SchemaNode x(int index) { return GetChild(index); }

		// DxsStandard/EdifactStandard.BuildHeader: the transaction's first segment (its header) gives the header segment's definition.
		public EdiSegmentDefinition GetDefinition(int index) { return GetSegment(index); }

		// EdiXmlWriter.BuildTxName: "TX-" and the schema node's text (SchemaNode.GetText, here under the Java form).
		public string getText() { return GetText(); }

		// EdiDocumentWriter.WriteSegment: the definition of a tag among the transaction's segments, loops searched in order; null when none.
		public EdiSegmentDefinition FindSegment(string tag)
		{
			return FindSegment(this, tag);
		}

		private static EdiSegmentDefinition FindSegment(SchemaNode node, string tag)
		{
			for (int k = 0; k < node.ChildCount(); k++)
			{
				SchemaNode child = node.GetChild(k);
				if (child is EdiSegmentDefinition && tag.Equals(child.GetTag()))
				{
					return (EdiSegmentDefinition)child;
				}
				EdiSegmentDefinition found = child.ChildCount() > 0 ? FindSegment(child, tag) : null;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
