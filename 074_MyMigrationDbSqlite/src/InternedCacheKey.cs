/// <summary>
/// Value type that wraps a key string, passed through StringInterner.aqa, in a new PayloadHolder;
/// all instances share one static weak table of PendingLoad entries and one lock.
/// </summary>
internal struct InternedCacheKey {
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<string, PendingLoad> pendingLoads = new System.Runtime.CompilerServices.ConditionalWeakTable<string, PendingLoad>();
    private static readonly object syncRoot = new object();
    private PayloadHolder holder;

    public InternedCacheKey(string key) {
        this.holder = new PayloadHolder() {
          payload = StringInterner.aqa(key)
        };
    }
}
