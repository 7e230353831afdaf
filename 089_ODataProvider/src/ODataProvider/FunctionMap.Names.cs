// FunctionMap under the short names MetadataCache reads it by: VL(key), the value held (the default when
// none), and OF(key, value), the value put in its place; Add2, IKeyedCache's put, as ComparerKeyedMap takes it;
// N(), how many values it holds (SubQueryValueSet's sorted values: none found, no groups).
namespace ODataProvider {
    public partial class FunctionMap<K, V> {
        public V VL(K key) {
            return Get(key);
        }

        public V OF(K key, V value) {
            return Put(key, value);
        }

        public void Add2(K key, V value) {
            this[key] = value;
        }

        public int N() {
            return Count;
        }
    }
}
