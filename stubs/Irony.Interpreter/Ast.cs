// Stand-in for Irony.Interpreter (not served): only the AST node types and the string-template settings
// that 063_MyKernelBI's GrammaireFormule names. The grammar only parses (no AST is built), so the node types
// are named, never instantiated.
using Irony.Parsing;

namespace Irony.Interpreter.Ast
{
    public class StatementListNode { }

    public class StringTemplateNode { }

    public class FunctionCallNode { }

    public class ExpressionListNode { }

    public class StringTemplateSettings
    {
        public NonTerminal ExpressionRoot;
    }
}
