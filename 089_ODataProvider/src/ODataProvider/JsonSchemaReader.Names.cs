// What JsonSchemaReader calls under short names. ItemStack (src/ODataProvider/ItemStack.cs) and StandardProvider (added/Script/StandardProvider.cs) are declared partial for them.
namespace ODataProvider {
	internal partial class ItemStack<T> {
		/// <summary>The item at an index from the bottom of the stack (JsonSchemaReader.ResolveReference: l(0), "the bottom of the stack").</summary>
		public T l(int index) { return System.Linq.Enumerable.ElementAt(this, Count - 1 - index); }
	}

	internal sealed partial class StandardProvider {
		/// <summary>The engine's first context, which JsonSchemaReader's JsonStream base is made with (ContentRowLoader gives its readers GetConnection()).</summary>
		public IStreamContext N() { return GetConnection(); }
	}
}
