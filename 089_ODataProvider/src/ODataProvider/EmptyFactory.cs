/*
 * Holds a factory whose Create method always returns null.
 */
using ODataProvider;


namespace ODataProvider
{ 
    internal sealed class EmptyFactory {

        public static ScriptValue Create() {
              return null;
        }
    }
}
