/*
 * Provides GETUTCDATE by subclassing SysUtcDateTimeFormatter and overriding only GetHelp with its
 * own description. The value itself is produced by inherited code.
 */
namespace SqlFunctions
{
	internal class GetUtcDateFunction2 : SysUtcDateTimeFormatter, TableLoader
	{
		public GetUtcDateFunction2()
		{
		}

		public override string GetHelp()
		{
			return "<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>";
		}
	}
}
