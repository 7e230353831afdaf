using System;
using System.Globalization;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class IConnection
	{
		/// <summary>The lock that the connection's users share (CacheConnectionManager).</summary>
		internal static readonly object n = new object();

		private LogWriter logWriter;

		/// <summary>The log of the connection: its Logfile, written up to its Verbosity, sized by MaxLogFileSize and MaxLogFileCount; null without a log file.</summary>
		private LogWriter GetLogWriter()
		{
			lock (this.properties)
			{
				if (this.logWriter == null && !StringUtil2.Tk(this.GetLogFile()))
				{
					this.logWriter = LogWriter.Open(null, this.GetLogFile(), this.GetVerbosity(), this.GetConnectionProperty("MaxLogFileSize"), this.GetIntProperty("MaxLogFileCount", -1));
				}
				return this.logWriter;
			}
		}

		/// <summary>Writes a line to the connection's log when its level is within the verbosity; the log sink (j) hears it too.</summary>
		public void bU(string message, int level)
		{
			if (this.logSink != null && level <= this.GetVerbosity())
			{
				this.logSink.SetKeyValue(message, level);
			}
			LogWriter writer = this.GetLogWriter();
			if (writer != null)
			{
				writer.Write(level, message);
			}
		}

		/// <summary>Writes a formatted line of a log module ({0}, {1}, ... take the arguments).</summary>
		public void Log(int level, ILogModule module, string format, params object[] args)
		{
			string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
			this.bU(module == null ? text : module.Name() + ": " + text, level);
		}

		/// <summary>Writes an exception with its stack trace.</summary>
		public void LogException(Exception error, int level)
		{
			this.bU(error.ToString(), level);
		}
	}
}
