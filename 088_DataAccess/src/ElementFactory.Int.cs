namespace DataAccess
{
	internal static partial class ElementFactory
	{
		// ComplexElementGroup.GetValueSource's minOccurs/maxOccurs: an attribute of a number, as LoopNode's CreateAttribute(name, int).
		public static HtmlAttribute CreateIntAttribute(string name, int value) { return CreateAttribute(name, value); }
	}
}
