/*
 * Provides CURRENT_TIMESTAMP by handing the work to one shared DateLegacyFormatter, with an empty
 * value and an empty argument array; Evaluate accepts no arguments at all.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CurrentTimestampFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		private static DateLegacyFormatter timestampFormatter = new DateLegacyFormatter();

		/// <summary>
		/// Info is virtual here, so a subclass can replace the description while keeping this
		/// Evaluate.
		/// </summary>
		public virtual string Info()
		{
			return "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 0)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "No parameters are accepted.", System.Array.Empty<object>());
			}
			return CurrentTimestampFormatter.timestampFormatter.Format("", new string[0]);
		}
	}
}
