// Calls the methods of an object that the application hands over as a plain object (a token
// store, its factory, a schema definition, a view store): each slot is
// bound once to a public method found by name (ignoring case, since the callers give the names in
// camel case) and parameter types, and is then invoked with the arguments.
using System;
using System.Reflection;

namespace ODataProvider {
    internal class ProxyBase {
        public static readonly Type s = typeof(string);
        public static readonly Type Y = typeof(int);

        private readonly object target;
        private readonly MethodInfo[] methods;

        public ProxyBase(object target, int slots) {
            if (target == null) throw new ArgumentNullException("target");
            this.target = target;
            this.methods = new MethodInfo[slots];
        }

        /// <summary>Binds the slot to the target's public method of the name and parameter types.</summary>
        public void N(int slot, string name, Type[] parameterTypes) {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
                if (!string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != parameterTypes.Length) continue;
                bool same = true;
                for (int i = 0; i < ps.Length && same; i++) same = ps[i].ParameterType == parameterTypes[i];
                if (same) {
                    methods[slot] = m;
                    return;
                }
            }
            throw new MissingMethodException(target.GetType().FullName, name);
        }

        /// <summary>Calls the method bound to the slot; an exception it throws is passed on as is.</summary>
        public object N(int slot, object[] args) {
            try {
                return methods[slot].Invoke(target, args);
            } catch (TargetInvocationException e) when (e.InnerException != null) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
