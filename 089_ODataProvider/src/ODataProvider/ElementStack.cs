/*
 * Keeps a stack of ElementBuilder levels so the same JSON events can be recorded at several
 * nesting depths at once. PushElement starts a new builder with the current literal and
 * suppressEmpty flags, and PopElement finishes the top one. The Begin/End/AddLeaf*All methods send
 * each event to every level from 0 up to the current one. As a result, a builder records
 * everything that happens after it is pushed until it is popped. The level field is -1 when the
 * stack is empty.
 */
namespace ODataProvider
{
    /// <summary>
    ///     Represents the stack of object levels in a JSON stream.
    /// </summary>
    internal class ElementStack
    {
        /// <summary>
        /// Indexed by level, so entry i holds the builder for level i.
        /// </summary>
        private ItemList<ElementBuilder> builders;

        /// <summary>
        ///  * * Indicates the level at which content is being accumulated.
        ///     *
        /// </summary>
        private int level = -1;

        /// <summary>
        ///  * Indicates whether new levels render their content literally.
        ///     *
        /// </summary>
        private bool literal = true;

        /// <summary>
        /// Passed to each new builder, which then renders an output of exactly [] or {} as empty
        /// text.
        /// </summary>
        private bool suppressEmpty = true;

        public ElementStack()
        {
            this.builders = new ItemList<ElementBuilder>();
            this.level = -1;
        }

        /// <summary>
        /// Only affects builders pushed after this call.
        /// </summary>
        public void SetIncludeFlag(bool z)
        {
            literal = z;
        }

        public bool IsEmpty()
        {
            return level < 0;
        }

        public int GetCount()
        {
            return level + 1;
        }

        public void PushElement(string name)
        {
            builders.Add(new ElementBuilder(name, literal, suppressEmpty));
            // Incremented after Add so level matches the new builder's index: the first push gives
            // level 0 and GetCount 1.
            level++;
        }

        public void PopElement()
        {
            // The top builder's collected children are cleared before its entry is handled and the
            // level drops.
            builders.C(level).Finish();
            builders.H(level);
            level--;
        }

        public bool IsCurrentEmpty()
        {
            return builders.C(level).HasNoValue();
        }

        public string GetCurrentValue()
        {
            return builders.C(level).GetValue();
        }

        public string GetCurrentText()
        {
            return builders.C(level).ToString();
        }

        public void BeginNamedAll(string str)
        {
            // With two levels pushed, both builders open the same named array, keeping their trees
            // in step.
            for (int i = 0; i <= level; i++)
            {
                builders.C(i).OpenProperty(str);
            }
        }

        public void EndElementAll()
        {
            for (int i = 0; i <= level; i++)
            {
                builders.C(i).CloseProperty();
            }
        }

        public void BeginObjectAll(string str)
        {
            for (int i = 0; i <= level; i++)
            {
                builders.C(i).OpenObject(str);
            }
        }

        public void EndObjectAll()
        {
            for (int i = 0; i <= level; i++)
            {
                builders.C(i).CloseObject();
            }
        }

        public void AddLeafAll(string str, string str2)
        {
            for (int i = 0; i <= level; i++)
            {
                builders.C(i).AddLeaf(str, str2);
            }
        }
    }
}
