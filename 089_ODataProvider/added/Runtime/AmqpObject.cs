// The cloneable base of the driver's small value classes: Clone gives
// a member-wise copy unless a subclass copies more; Yz copies the base's state (it holds none).
namespace ODataProvider {
    internal abstract class AmqpObject : System.ICloneable {
        public virtual object Clone() {
            return MemberwiseClone();
        }

        public void Yz(AmqpObject other) {
        }
    }
}
