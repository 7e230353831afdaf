using Irony.Parsing;
using Irony.Interpreter.Ast;

namespace MyKernel.BI.Execution.Classe;

[Language("TelbeZa", "8.0.0.0", "Formule grammar")]
public sealed class GrammaireFormule : Grammar
{
    public GrammaireFormule() : base()
    {
        #region Identifiers

        IdentifierTerminal Identifier = new IdentifierTerminal("Identifier");
        // Strings take single or double quotes, allow every escape and are templates, so their
        // embedded expressions are parsed from SnippetExpr via StringTemplateSettings1.
        StringLiteral StringLiteral = new StringLiteral("StringLiteral", "'", StringOptions.AllowsAllEscapes | StringOptions.IsTemplate);
        StringLiteral.AddStartEnd("\"", StringOptions.AllowsAllEscapes | StringOptions.IsTemplate);
        StringLiteral.AstConfig.NodeType = typeof(StringTemplateNode);
        // Newlines are not tokens, so a program may be split across lines freely.
        UsesNewLine = false;
        
        NumberLiteral Number = new NumberLiteral("number");
        // An integer literal is typed as Int32, then Int64, then BigInteger when it is too large
        // for the smaller types.
        Number.DefaultIntTypes = new TypeCode[] { TypeCode.Int32, TypeCode.Int64, NumberLiteral.TypeCodeBigInt };
        
        // Matches an @ followed by letters, digits or underscores, e.g. @total_1.
        RegexBasedTerminal str = new RegexBasedTerminal("name", "[@][a-zA-Z0-9_]*");
        #endregion
        #region Non-terminals
        //Non terminals
        NonTerminal Identifiant = new NonTerminal("Identifiant");
        NonTerminal Expression = new NonTerminal("Expression");
        var StringTemplateSettings1 = new StringTemplateSettings();
        var Id_string = new NonTerminal("String");
        var stringtributes = new NonTerminal("String");
        var If = new NonTerminal("If");
        NonTerminal SnippetExpr = new NonTerminal("SnippetExpr");
        var idstring = new NonTerminal("string");
        // Expressions embedded inside a string template are parsed from SnippetExpr, which allows
        // nothing, a string literal or an identifier.
        StringTemplateSettings1.ExpressionRoot = SnippetExpr;
        SnippetRoots.Add(SnippetExpr);
        StringLiteral.AstConfig.Data = StringTemplateSettings1;
        var Comm = new CommentTerminal("comment", "/*", "*/", "***Comment***");
        NonGrammarTerminals.Add(Comm);
        
        #region IfCondition
        var and = new NonTerminal("and");
        var or = new NonTerminal("or");
        #endregion
        var Parameter = new NonTerminal("Parameter");
        var Formule= new NonTerminal("Formule");
        var Program = new NonTerminal("Program", typeof(StatementListNode));
        #endregion

        NonTerminal StatementList = new NonTerminal("StatementList");
        NonTerminal Statement = new NonTerminal("Statement");

        NonTerminal Argument = new NonTerminal("Argument");

        NonTerminal Calcul = new NonTerminal("Calcul");
        NonTerminal Cury = new NonTerminal("Cury");

        NonTerminal FunctionCall = new NonTerminal("FunctionCall", typeof(FunctionCallNode));
        NonTerminal ExpressionList = new NonTerminal("ExpressionList", typeof(ExpressionListNode));


        #region ALL
        
        // If, Argument, Cury, stringtributes and TablefileCsv have no rule, so no rule refers to them.
        Statement.Rule = Number | Identifiant | StringLiteral | FunctionCall | Calcul;

        Formule.Rule = Calcul | StringLiteral;
        ExpressionList.Rule = MakePlusRule(ExpressionList, Statement, Formule);
        
        Parameter.Rule = Identifier;

        Expression.Rule = StringLiteral | Identifiant;

        SnippetExpr.Rule = Empty | Expression ;
        Id_string.Rule = StringLiteral;
        
        var tt = new NonTerminal("TablefileCsv");
        FunctionCall.Rule = Identifier + "(" + ExpressionList + ")";
        idstring.Rule = "CHAMP" + StringLiteral + "CHAMP" | "LISTECHAMP" + StringLiteral + "LISTECHAMP";
        
        // This assignment replaces the earlier ExpressionList rule. A call's argument list is
        // therefore empty or one or more Formule items (a Calcul or a string literal) with no
        // separator, e.g. f(a or b 'x').
        ExpressionList.Rule = Empty | MakePlusRule(ExpressionList, Formule);
        // Higher numbers bind tighter, so not comes before and, which comes before or.
        RegisterOperators(5, "or", "||"); // or/||
        RegisterOperators(9, "and", "&&"); // and/&& 
        RegisterOperators(10, "not", "!"); // not/!
        
        Identifiant.Rule = Identifier;
        or.Rule = ToTerm("or") | "||";
        and.Rule = ToTerm("and") | "&&";
        // Exactly two identifiers joined once, e.g. a or b or x && y; this rule does not allow a
        // longer chain such as a or b or c.
        Calcul.Rule = Identifiant + (or+ Identifiant| and + Identifiant);
        
        StatementList.Rule = MakePlusRule(StatementList, Statement);
        // The Empty alternative lets blank input parse to an empty program.
        Program.Rule = StatementList | Empty;

        #endregion
        MarkTransient(Parameter);
        // Transient nodes are left out of the tree and replaced by their only child. StatementList
        // is a list, which cannot be transient, so it stays in the tree.
        MarkTransient(Id_string, Identifiant, Program, Identifiant);

        AddToNoReportGroup(Comm);
        // These characters end an identifier or keyword during scanning.
        Delimiters = "{}[]().,:;+-*/%&|^!=<>?@#";
        Root = Program;

        #region Punctuation

        // Punctuation tokens are dropped from the AST.
        MarkPunctuation("(", ")", ";", "if", "else","{", "}");

        RegisterBracePair("{", "}");
        RegisterBracePair("if", "else");
        RegisterBracePair("{", "}");
        #endregion
    }
}
