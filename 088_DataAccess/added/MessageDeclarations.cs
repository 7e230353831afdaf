namespace DataAccess
{
	/// <summary>The S/MIME (CMS) message component that CipherHandler and the AS2/OFTP sessions hold; the files in the build name
	/// no member of it (its construction from a log adapter and lock, and its work, belong to files out of the build).</summary>
	internal partial class CmsMessage
	{
	}

	/// <summary>The definition of a keyword by its names (set: mirorel:set, api:set, arc:set), that the script keywords
	/// declare; the files in the build name no member of it.</summary>
	internal partial class ElementDefinition
	{
	}

	/// <summary>An element of an EDI segment definition, that Segment holds its elements as (SchemaBuilder reads it); the
	/// files in the build name no member of it.</summary>
	internal partial class EdiElementDefinition
	{
	}
}
