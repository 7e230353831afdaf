namespace SqlFunctions
{
	internal partial class ComparerBackedMap<TKey, TValue>
	{
		/// <summary>The value under a key, replacing the one there (the map's put).</summary>
		public void Put(TKey key, TValue value) { this.AddOrReplace(key, value); }
	}
}
