/*
 * Overridable notification hooks whose base bodies do nothing at all.
 */
namespace DataAccess {
    internal class ConnectionEvents {
        public virtual void Notify() {
        }

        public virtual void NotifyWithCode(int a) {
        }
    }
}
