namespace DataAccess {
	/// <summary>The cached value under the name SchemaCache2 stores and reads it by (its entries hold a time stamp and a value).</summary>
	internal sealed partial class ExpiringValue {
		public object Q { get { return value; } set { this.value = value; } }
	}
}
