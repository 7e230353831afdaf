/*
 * Segment description read from a JSON schema document: a tag, a name, an ordered list of element
 * definitions and a list of child rules. SchemaBuilder expands its elements into rules, uses its
 * name as the segment text and uses its children as rules when the schema element has no
 * alternatives.
 */
namespace DataAccess
{
    internal sealed class Segment : BaseCommand
    {
        private string tag = "";
        private string name = "";
        private ObjectList3 elements = new ObjectList3();
        private ObjectList3 children = new ObjectList3();

        public Segment()
        {

        }

        /// <summary>
        /// Only the tag is set here; the parameterless constructor leaves the tag empty.
        /// </summary>
        public Segment(string tag)
        {
            this.tag = tag;
        }

        public string GetTag()
        {
            return tag;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public int ElementCount()
        {
            return elements.Count;
        }

        public EdiElementDefinition GetElement(int index)
        {
            return (EdiElementDefinition)elements[index];
        }

        public void AddElement(EdiElementDefinition element)
        {
            elements.Add(element);
        }

        /// <summary>
        /// Replaces the list reference rather than copying its entries.
        /// </summary>
        public void SetChildren(ObjectList3 children)
        {
            this.children = children;
        }

        public ObjectList3 GetChildren()
        {
            return children;
        }
    }
}
