/*
 * Registers GETDATE as a CurrentTimestampFunction that overrides only Describe. The returned value
 * itself comes from the base class.
 */
namespace SqlFunctions
{
	internal class GetDateFunction2 : CurrentTimestampFunction, TableLoader
	{
		public GetDateFunction2()
		{
		}

		public override string Describe()
		{
			return "<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
		}
	}
}
