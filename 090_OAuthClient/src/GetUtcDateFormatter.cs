/*
 * Reuses SysUtcDateTimeFormatter's UTC timestamp behaviour under the name GETUTCDATE(); only Info
 * is overridden, and it returns the XML metadata describing the function and its datetime output.
 */
namespace OAuthClient {
	internal class GetUtcDateFormatter : SysUtcDateTimeFormatter, MelmeTro.MIRORELFormatter {
		public override string Info()
		{ return "<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>"; }
	}
}
