/*
 * Steps through the entries of the JsonValue from parent.k(); after each MoveNext it exposes the
 * entry's key as a KeySlice and its value wrapped in a new kG built with owner.a().
 */
namespace OAuthClient
{
    internal sealed class ElementCursor
    {
        private kG owner;

        private JsonValue container;

        private int index;

        private KeySlice currentKey;

        private kG currentValue;

        protected internal ElementCursor(kG parent, bool fromStart)
        {
            owner = parent;
            container = parent.k();
            // With fromStart false the index starts at the end, so HasNext is false and MoveNext
            // returns false at once.
            index = ((!fromStart) ? container.GetCount() : 0);
        }


        protected internal bool HasNext()
        {
            return index < container.GetCount();
        }


        protected internal bool MoveNext()
        {
            // The entry is loaded before the index advances, so GetKey and GetValue refer to the
            // item just passed, and both are null before the first call.
            if (index < container.GetCount())
            {
                LoadCurrent();
                index++;
                return true;
            }
            return false;
        }


        protected internal KeySlice GetKey()
        {
            return currentKey;
        }


        protected internal kG GetValue()
        {
            return currentValue;
        }


        private void LoadCurrent()
        {
            if (index >= container.GetCount())
            {
                throw new System.Exception("JSON wrapper: Invalid index: " + index + ". Index must be within the range of: " + container.GetCount() + ".");
            }
            JsonValue key = container.GetKey(index);
            JsonValue value = container.GetElement(index);
            currentKey = new KeySlice(key.GetData(), key.GetLength());
            currentValue = new kG(value, owner.a());
        }
    }
}
