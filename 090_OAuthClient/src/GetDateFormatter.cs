/*
 * Reuses the timestamp behaviour of CurrentTimestampFormatter under the name GETDATE(); the only
 * override is Info, which returns the XML metadata describing the function and its datetime
 * output.
 */
namespace OAuthClient {
	internal class GetDateFormatter : CurrentTimestampFormatter, MelmeTro.MIRORELFormatter {
		public override string Info()
		{ return "<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>"; }
	}
}
