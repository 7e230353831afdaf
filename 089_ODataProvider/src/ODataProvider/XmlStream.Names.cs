// The members that JsonIndexedFlattener and XmlStreamFlattener call under short names on XmlStream's parts,
// each joined to the built member that their readable twins (090's XmlStreamIndexed, XmlStreamFlatten)
// call at the same place.
namespace ODataProvider
{
	internal partial class XmlStream
	{
		// 090's EmitPredicateAttributes(key, index) after an attribute's path is built: WriteConditionalAttributes, which
		// XmlStream.WriteAttributes calls at the same place.
		protected internal void C(string path, int index) { WriteConditionalAttributes(path, index); }
	}

	internal static class XmlStreamPartNames
	{
		// NameStack.W(level): the repeat count of the element at a level (the parent's, at Depth() - 2).
		public static int K(this XmlStreamBase.PathStack stack, int index) { return stack.CountAt(index); }

		// NameStack.H(): the depth.
		public static int K(this XmlStreamBase.PathStack stack) { return stack.Depth(); }

		// NameStack.r(): the repeat count of the current element.
		public static int u(this XmlStreamBase.PathStack stack) { return stack.TopCount(); }

		// Parser.GetHeaderName(index): an attribute's name, as XmlStream.WriteAttributes reads it.
		public static string A(this ComponentWrapper reader, int index) { return reader.GetHeaderName(index); }

		// Parser.GetHeaderData(index): an attribute's value (GetHeaderOwner in XmlStream.WriteAttributes).
		public static string o(this ComponentWrapper reader, int index) { return reader.GetHeaderOwner(index); }
	}
}
