/*
 * Wraps a text Encoding looked up by name and keeps shared instances for common names.
 */
using System;
using System.Text;

namespace DataAccess
{
	internal class LogEncoding
	{
		public LogEncoding(string name)
		{
			this.encoding = LogEncoding.GetEncoding(name);
		}

		public static Encoding GetEncoding(string name)
		{
			Encoding result = null;
			try
			{
				// Tries the StringUtil.aH branch first, then the name with UTF-8 as default
				// through StringUtil.II, and finally Encoding.UTF8 if both lookups throw, so
				// GetEncoding itself does not throw.
				try
				{
					if (!StringUtil.IsNullOrEmpty(name) && StringUtil.aH(name))
					{
						result = Encoding.GetEncoding(StringUtil.Kh(name, -1));
					}
					else
					{
						result = Encoding.GetEncoding(StringUtil.II(name, "UTF-8"));
					}
				}
				catch (System.Exception)
				{
					result = Encoding.GetEncoding(StringUtil.II(name, "UTF-8"));
				}
			}
			catch (System.Exception)
			{
				result = Encoding.UTF8;
			}
			return result;
		}

		public override string ToString()
		{
			return this.encoding.EncodingName;
		}

		public static LogEncoding Utf8 = new LogEncoding("UTF-8");

		public static LogEncoding Utf8Reader = new LogEncoding("UTF-8");

		public static LogEncoding Utf8Writer = new LogEncoding("UTF-8");

		public static LogEncoding Ascii = new LogEncoding("ASCII");

		public static LogEncoding ShiftJis = new LogEncoding("932");

		private Encoding encoding;
	}
}
