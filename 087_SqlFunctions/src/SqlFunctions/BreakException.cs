/*
 * Break exception carrying its element and a fixed usage message.
 */
namespace SqlFunctions
{
    internal sealed class BreakException : ScriptException
    {
        public BreakException(ElementNode a) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", a)
        {
        }
    }
}
