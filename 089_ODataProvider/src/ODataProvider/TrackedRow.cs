// TrackedRow.UY (ExpandableTerm.PrepareScope, for a group whose cursor is at its end): MarkAsPersisted, the group is no
// longer new, so the grouped join flushes it (JoinExecutorBase holds new groups back "since later rows may still add to them").
namespace ODataProvider {
    internal static class TrackedRowNames {
        public static void UY(this TrackedRow row) { row.MarkAsPersisted(); }
    }
}
