namespace OAuthClient
{
	// The names under which MemoryRowSource reads a vector-based item's raw values: Item.P, the item's value vector
	// (src/Item.cs), and AttributeBag.q, the raw value at an index (src/AttributeBag.cs got the word partial).
	internal partial class Item { internal AttributeBag P() { return this.vectorStorage; } }

	internal sealed partial class AttributeBag { public object q(int index) { return this.GetValueAt(index); } }
}
