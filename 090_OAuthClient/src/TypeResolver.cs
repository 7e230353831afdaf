namespace OAuthClient {
    using MelmeTro;

    /// <summary>
    /// Asks the ITypeSource source for a type first and uses the ITypeLookup lookup when there is no source or it
    /// finds no type.
    /// </summary>
    sealed partial class TypeResolver : IRunTypeResolver {
        private ITypeLookup fallback;
        private ITypeSource typeSource;

        public TypeResolver(ITypeLookup state, ITypeSource prop) {
            fallback = state;
            typeSource = prop;
        }

        /// <summary>
        /// Definitions are ignored.
        /// </summary>
        public void OnDefine(string name, string className, string localClass) { }

        public ResolvedType Lookup(string path, int mode) {
            if (typeSource != null) {
                System.Type type = typeSource.zQ(StringUtil2.nZ(path));
                if (type != null) {
                    return new ResolvedType {
                        E = type
                    };
                }
            }
            return fallback.hA(path, mode);
        }
    }
}
