namespace ODataProvider {
    internal sealed partial class SettingsStore {
        // 087's SettingsAccessor IFeedBase.Process: the settings a run gives out become the cached copy
        void IPageLimiter.EmitItem(RequestContext context, ODataEntryDocument item) { PushSettings(context, item); }
    }
}
