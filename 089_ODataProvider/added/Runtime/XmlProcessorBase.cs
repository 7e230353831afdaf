// The base of the driver's XML processors (the canonicalization and transform steps of XML
// signatures and encryption). What its subclasses in the build call on it:
// the owner and context it is made with, ResetBuffers (its state emptied), and P, the comparison of two texts character for
// character (entity references such as "&#x", algorithm names such as "AES256GCM").
namespace ODataProvider {
    internal partial class XmlProcessorBase {
        protected readonly object owner;
        protected readonly object context;

        public XmlProcessorBase() {
        }

        public XmlProcessorBase(object owner, object context) {
            this.owner = owner;
            this.context = context;
        }

        // TransformState overrides it (088's KeyState.ResetBuffers empties its buffers the same way); the base holds none.
        public virtual void ResetBuffers() {
        }

        public static bool P(string left, string right) {
            return string.Equals(left, right, System.StringComparison.Ordinal);
        }
    }
}
