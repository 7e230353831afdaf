/*
 * Rejects any argument and returns the result of the shared FunctionAlias's cB call, made with an
 * empty name and no arguments.
 */
namespace DataAccess {
	internal class CurrentTimestampFunction2 : FunctionBase2, IFormatter {
		/// <summary>
		/// Virtual, so a subclass can replace the description text.
		/// </summary>
		public virtual string Describe() {
			return "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix='SqlDate'         name='http://www.vendor.example/formatters/string' /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 0) {
				throw ErrorFactory.U(StringUtil.iH(this), "No parameters are accepted.");
			}
			return timestampAlias.cB("", new string[0]);
		}

		/// <summary>
		/// Static, so all instances share one FunctionAlias.
		/// </summary>
		private static FunctionAlias timestampAlias = new FunctionAlias();
	}
}
