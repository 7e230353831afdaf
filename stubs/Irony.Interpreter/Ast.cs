// Stand-in for Irony.Interpreter (not served): only the AST node types that 063_MyKernelBI's
// GrammaireFormule names (StringTemplateSettings comes from Irony.Parsing). The grammar only parses (no AST is built), so the node types
// are named, never instantiated.
namespace Irony.Interpreter.Ast
{
    public class StatementListNode { }

    public class StringTemplateNode { }

    public class FunctionCallNode { }

    public class ExpressionListNode { }
}
