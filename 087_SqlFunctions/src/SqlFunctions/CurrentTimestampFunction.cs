namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.
	/// </summary>
	internal class CurrentTimestampFunction : FunctionBase, TableLoader {
		static CurrencyFormatterVariant timestampFormatter = new CurrencyFormatterVariant();

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public virtual string Describe() {
			return "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This "
				+ "value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output "
				+ "desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The current date/time.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length != 0) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "No parameters are accepted.", System.Array.Empty<object>());
			}
			return timestampFormatter.Format("", new string[0]);
		}
	}
}
