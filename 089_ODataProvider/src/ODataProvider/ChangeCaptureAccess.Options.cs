// ChangeCaptureAccess's capabilities, like 087's RealDbDataAccessBase (Capabilities, ConfigureSettings): mCapabilities,
// made once with the defaults and then kept, which the subclasses set under four more names (any, rules, capabilities,
// providerOptions: each reads `x = base.Hook(); x.Field = ...; return x;` where 087's twins read Capabilities); the hook
// has five names in the subclasses, each maps to the next; Ma, the name the writers read it by.
namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal ConnectionOptions mCapabilities;

        protected internal ConnectionOptions any { get { return mCapabilities; } set { mCapabilities = value; } }
        protected internal ConnectionOptions rules { get { return mCapabilities; } set { mCapabilities = value; } }
        protected internal ConnectionOptions capabilities { get { return mCapabilities; } set { mCapabilities = value; } }
        protected internal ConnectionOptions providerOptions { get { return mCapabilities; } set { mCapabilities = value; } }

        public ConnectionOptions Ma() { return GetCapabilities(); }

        public virtual ConnectionOptions GetCapabilities() { return CreateOptions(); }
        public virtual ConnectionOptions CreateOptions() { return CreateConnectionOptions(); }
        public virtual ConnectionOptions CreateConnectionOptions() { return GetProviderOptions(); }
        public virtual ConnectionOptions GetProviderOptions() { return BuildCapabilities(); }
        public virtual ConnectionOptions BuildCapabilities() {
            if (mCapabilities == null) {
                mCapabilities = new ConnectionOptions();
            }
            return mCapabilities;
        }
    }
}
