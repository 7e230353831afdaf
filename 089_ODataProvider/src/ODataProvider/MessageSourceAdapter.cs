/*
 * Subclass of MessageSourceBase that only forwards its options, or null, to the base.
 */
namespace ODataProvider {
    internal class MessageSourceAdapter : MessageSourceBase {
        public MessageSourceAdapter() : this(null) {
        }
        public MessageSourceAdapter(MessageSourceOptions options) : base(options) {
        }
    }
}
