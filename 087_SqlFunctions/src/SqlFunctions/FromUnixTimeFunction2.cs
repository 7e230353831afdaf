/*
 * Implements FROM_UNIXTIME. The first argument is read as a count from the Unix epoch, in seconds
 * by default. ToDateValue turns it into a UTC DateValue. The result is formatted with the optional
 * format argument or with yyyy-MM-dd HH:mm:ss.
 */
using System;
namespace SqlFunctions
{
	internal class FromUnixTimeFunction2 : FunctionBase, TableLoader
	{
		public FromUnixTimeFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("FROM_UNIXTIME", "You must set at least one parameter.");
			}
			long time = StringUtil2.cG(args[0], -1L);
			string format = "";
			if (args.Length > 1)
			{
				format = args[1];
			}
			// Defaults to seconds; only a third argument, read through StringUtil2.cS, can change
			// this.
			bool isSeconds = true;
			if (args.Length > 2)
			{
				isSeconds = StringUtil2.cS(args[2], true);
			}
			if (isSeconds)
			{
				// Converts seconds to the milliseconds that ToDateValue expects. For example,
				// 86400 becomes 86,400,000, which is one day after the epoch.
				time *= 1000L;
			}
			DateValue date = this.ToDateValue(time);
			// When StringUtil2.ge accepts the format, the fixed pattern below is used instead.
			if (!StringUtil2.ge(format))
			{
				return date.Format(format);
			}
			return date.Format("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Adds the millisecond count to midnight at the epoch with DateTimeKind.Utc. DateTime
		/// throws for results outside its range, and that exception is wrapped in
		/// LocalizedException.
		/// </summary>
		public DateValue ToDateValue(long milliseconds)
		{
			DateTime dateTime;
			try
			{
				dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				dateTime = dateTime.AddMilliseconds((double)milliseconds);
				return new DateValue(dateTime);
			}
			catch (Exception exception)
			{
				throw new LocalizedException(exception);
			}
		}
	}
}
