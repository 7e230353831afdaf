using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// Math expressions whose operators sit inside brackets.
public class ExpressionParenthesesTests
{
    [Theory]
    [InlineData("(2 > 1)", "true")]
    [InlineData("(-2) * 3", "-6")]
    public void Expression_entre_parentheses(string expression, string expected)
    {
        Assert.Equal(expected, ExpressionParser.Parse(expression).Evaluate(new string[0]));
    }
}
