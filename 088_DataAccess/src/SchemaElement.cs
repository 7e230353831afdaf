/*
 * Mutable node of a JSON schema tree holding a name, occurrence bounds, a loop flag, child
 * elements and an optional list of alternatives. SchemaBuilder reads it to choose between a
 * container node, when it has children, and a segment definition, when it has none.
 */
namespace DataAccess
{
    internal sealed class SchemaElement : BaseCommand
    {
        private string name = "";
        private ObjectList3 children = new ObjectList3();
        private ObjectList3 alternatives = new ObjectList3();
        private int minOccurs;
        private int maxOccurs;
        private bool isLoop;

        public SchemaElement()
        {
            // Defaults make an element occur exactly once: min 1, max 1, and not a loop.
            minOccurs = 1;
            maxOccurs = 1;
            isLoop = false;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public int GetMinOccurs()
        {
            return minOccurs;
        }

        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            return maxOccurs;
        }

        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }

        public bool IsLoop()
        {
            return isLoop;
        }

        public void SetIsLoop(bool value)
        {
            isLoop = value;
        }

        public ObjectList3 GetChildren()
        {
            return children;
        }

        public void AddChild(SchemaElement child)
        {
            children.Add(child);
        }

        public bool HasChildren()
        {
            return children.Count > 0;
        }

        /// <summary>
        /// Replaces the list reference rather than copying its entries.
        /// </summary>
        public void SetAlternatives(ObjectList3 alternatives)
        {
            this.alternatives = alternatives;
        }

        public ObjectList3 GetAlternatives()
        {
            return alternatives;
        }

        /// <summary>
        /// When greater than zero, SchemaBuilder uses these alternatives as the segment's rules
        /// instead of the segment's own children.
        /// </summary>
        public int AlternativeCount()
        {
            return alternatives.Count;
        }
    }
}
