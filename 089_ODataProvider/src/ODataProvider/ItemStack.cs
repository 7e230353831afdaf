// The driver's stack (its callers: CrossApplyResultSet's pending and active readers, JsonSchemaReader's
// open schemas, RecursiveCteValidation's states, which call it by the .NET names): H pushes, W pops, y peeks, i counts,
// B tells whether it is empty, g empties it.
namespace ODataProvider {
    internal partial class ItemStack<T> : System.Collections.Generic.Stack<T> {
        public void H(T item) { Push(item); }

        public T W() { return Pop(); }

        public T y() { return Peek(); }

        public int i() { return Count; }

        public bool B() { return Count == 0; }

        public void g() { Clear(); }
    }
}
