/*
 * Implements CHARINDEX through a static IndexOfFormatter shared by every instance. The second
 * argument goes to Format as its first parameter, and the first argument, plus the third when
 * given, goes in the array. The formatter's string result is converted to an int, with -1 as the
 * fallback.
 */
namespace DataAccess
{
internal class CharIndexFunction : FunctionBase {
        private static IndexOfFormatter Formatter = new IndexOfFormatter();
        public CharIndexFunction() : base("CHARINDEX", 11, 2, 3) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0]) || this.n(args[1])) {
                return null;
            }
            string valueAsString = x.GetValueAsString(args[1], null);
            string valueAsString2 = x.GetValueAsString(args[0], null);
            // An empty string in either of the first two arguments returns -1 without calling the
            // formatter.
            if (valueAsString.Length == 0 || valueAsString2.Length == 0) {
                return -1;
            }
            string valueAsString3;
            if (args.Length == 2) {
                valueAsString3 = CharIndexFunction.Formatter.Format(valueAsString, new string[]
				{
					valueAsString2
				});
            } else {
                valueAsString3 = CharIndexFunction.Formatter.Format(valueAsString, new string[]
				{
					valueAsString2,
					x.GetValueAsString(args[2], null)
				});
            }
            return x.GetValueAsInt(valueAsString3, -1);
        }
    }
}
