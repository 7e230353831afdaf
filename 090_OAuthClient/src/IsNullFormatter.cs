/*
 * Implements ISNULL over string arguments: it returns the first argument unless that is missing,
 * in which case it returns the second.
 */
namespace OAuthClient {
	internal class IsNullFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 2)
			{ throw SqlErrors.Y("isnull", "Two parameters are required."); }
			// An empty string counts as null here, so ISNULL("", "x") gives "x" while ISNULL("a",
			// "x") gives "a".
			if (args[0] == null || args[0].Length <= 0)
			{ return args[1]; }
			return args[0];
		}
	}
}
