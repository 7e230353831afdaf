// Bases of the driver's value bindings, which their subclasses extend (DataBinding*, TimedBinding*,
// SenderSettings): a binding holds the key that identifies its value, the value returned when no
// value is associated with the key, and a number that the subclass gives it (na for
// ValueHolderBase, u for CountedBase). A counted binding can be reset (Tk, ResetDefaults): the
// number goes back to 0 and the subclass sets its own again.
namespace ODataProvider {
    internal abstract class ValueHolderBase {
        protected readonly object key;
        protected readonly object defaultValue;
        private int number;

        protected ValueHolderBase(object key, object defaultValue) {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        protected void na(int number) { this.number = number; }
    }

    internal abstract class CountedBase {
        protected readonly object key;
        protected readonly object defaultValue;
        private int number;

        protected CountedBase(object key, object defaultValue) {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        protected void u(int number) { this.number = number; }

        public virtual void Tk() { number = 0; }

        public virtual void ResetDefaults() { Tk(); }
    }
}
