using System;

namespace ODataProvider {
    /// <summary>The formatter types that FormatterRegistry passes on (087's twin: FormatterRegistry.GetFormatterType, after
    /// FunctionTypeRegistry). 089 holds no formatter class beyond FormatterRegistry's own, so every name passed on is one
    /// found nowhere: null, as the twin gives for a name not in its table (TypeResolver.ResolveType then tries the name as given).</summary>
    internal static class FunctionTypeFallback {
        public static Type i(string name) {
            return null;
        }
    }
}
