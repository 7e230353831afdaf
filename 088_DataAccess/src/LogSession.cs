/*
 * Routes log text and bytes to an ILogSink2 sink, using the connection O.D finds for a given id
 * and dov otherwise. It also reassembles syslog messages that arrive as byte streams. Incoming
 * bytes are buffered per host:port and split into messages for syslog.ParseMessage. SetActive
 * creates the buffer table that ProcessIncoming reads, so it must run before any data arrives.
 * Each Log method does nothing while sink is null.
 */
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Data.SqlTypes;
using System.Data.CData.Shared;
using System.Security;
using System.Resources;

namespace DataAccess
{
	internal sealed partial class LogSession
	{
		private SyslogClient syslog;
		public void Release(bool disposing)
		{
			dov.rH(disposing);
			O.rH(disposing);
		}
		
		public void SetTracing(bool enabled)
		{
			O.rI(enabled);
		}
		
		public void ApplyOptions(CertificateHandle certificate)
		{
			dov.es(certificate);
		}
		
		public bool IsActive()
		{
			return active;
		}
		
		/// <summary>
		/// Activating twice throws EdiException 104; deactivating is allowed at any time. On
		/// activation O receives syslog's Kf() and KV() before vK(true). Syslog then takes O's cI()
		/// when its KV() is 0, and O's cG() when StringUtil2.TQ holds for its Kf().
		/// </summary>
		public void SetActive(bool value)
		{
			if (IsActive() & value)
			{
				throw new EdiException(104, "Control is already Active.");
			}
			if (value)
			{
				O.eI(this.syslog.Kf());
				O.em(this.syslog.KV());
				O.vK(true);
				if (this.syslog.KV() == 0)
				{
					this.syslog.iU(((ChannelBase) O).cI());
				}
				if (StringUtil2.TQ(this.syslog.Kf()))
				{
					this.syslog.iY(((ChannelBase) O).cG());
				}
			}
			else
			{
				O.vK(false);
				ResetServer(false);
			}
			active = value;
			// A new table on every call discards any partly received messages.
			buffers = new Hashtable();
		}
		
		/// <summary>
		/// For "UseIPv6", when request.S() is false the request goes to O first and then to dov, so
		/// both see it; in every other case only dov handles it.
		/// </summary>
		public string ResolveAddress(SettingRequest request)
		{
			if (request.a("UseIPv6"))
			{
				if (request.S())
				{
					return dov.Qj(request);
				}
				O.Qj(request);
				return dov.Qj(request);
			}
			return dov.Qj(request);
		}
		
		public void SetMaxLogLevel(int level)
		{
			(dov).rj(level);
		}
		
		/// <summary>
		/// rc is called with 60 before vB, then again with the syslog's uj() value.
		/// </summary>
		private void ResetServer(bool enabled)
		{
			dov.rc(60);
			dov.vB(enabled);
			dov.rc(this.syslog.uj());
		}
		
		/// <summary>
		/// Bytes for each "host:port" key build up in their own buffer. A frame starting with a
		/// digit 1 to 9 is octet-counted: a decimal length, one space, then that many bytes. Any
		/// other frame ends at LF, CR or NUL, and CRLF is consumed as one terminator.
		/// </summary>
		private void ProcessIncoming(byte[] data, string host, int port)
		{
			string key = host + ":" + port;
			ByteBuilder buffer = null;
			if (!buffers.ContainsKey(key))
			{
				buffer = new ByteBuilder();
				DictionaryUtil.h(buffers, key, buffer);
			}
			else
			{
				buffer = (ByteBuilder) DictionaryUtil.Y(buffers, key);
			}
			buffer.C(data);
			byte[] bytes = buffer.q();
			int count = buffer.U();
			int offset = 0;
			// For "5 hello3 abc" the first pass reads size 5 and yields "hello", moving offset to
			// 7; the second reads size 3 and yields "abc", ending at 12.
			while (offset < count)
			{
				if (bytes[offset] >= '1' && bytes[offset] <= '9')
				{
					int size = 0;
					int pos = offset;
					for (pos = offset; pos < count; pos++)
					{
						if (bytes[pos] >= '0' && bytes[pos] <= '9')
						{
							size = (size * 10) + (bytes[pos] - 48);
						}
						else
						{
							// A digit run followed by anything other than a space, such as "12x",
							// is logged at level -1, and buffer.x() is called before returning.
							if (bytes[pos] == ' ')
							{
								pos++;
								break;
							}
							else
							{
								LogCode(- 1, "Received invalid log message '" + StringUtil2.z(bytes, 0, count) + "', ignore it.");
								buffer.x();
								return ;
							}
						}
					}
					// When the length or body has not fully arrived, the consumed byte count goes
					// to buffer.a(0, offset) and the rest waits for the next call. Digits that run
					// to the end of the data also end up here.
					if (pos < count && (count - pos) >= size)
					{
						this.syslog.ParseMessage(StringUtil2.a(bytes, pos, size), host, port);
						offset = pos + size;
					}
					else
					{
						if (offset > 0)
						{
							buffer.a(0, offset);
						}
						return ;
					}
				}
				else
				{
					int end = offset;
					for (; end < count && (bytes[end] != 10 && bytes[end] != 13 && bytes[end] != 0); end++)
						;
					// A line with no terminator yet waits in the buffer. A terminator found right
					// at offset, meaning an empty line, also stops the loop here.
					if (end < count && (end - offset) > 0)
					{
						this.syslog.ParseMessage(StringUtil2.a(bytes, offset, end - offset), host, port);
						if (bytes[end] == 13 && (end + 1) < count && bytes[end + 1] == 10)
						{
							end++;
						}
						offset = end + 1;
					}
					else
					{
						if (offset > 0)
						{
							buffer.a(0, offset);
						}
						return ;
					}
				}
			}
			if (offset > 0)
			{
				buffer.a(0, offset);
			}
		}
		
		/// <summary>
		/// Messages for a connection id that O.D does not resolve are dropped.
		/// </summary>
		public void WriteLog(string connectionId, int level, string message)
		{
			ChannelBase connection = O.D(connectionId);
			if (connection != null)
			{
				LogWithLevel(connection.Vr(), connection.VX(), level, message);
			}
		}
		
		public void WriteFlagLog(string connectionId, int level, bool[] flags)
		{
		}
		
		public void ReceiveLogBytes(string connectionId, byte[] data, bool last)
		{
			ChannelBase connection = O.D(connectionId);
			ProcessIncoming(data, connection.cm(), connection.VX());
		}
		
		public void WriteError(string connectionId, int code, string message)
		{
			ChannelBase connection = O.D(connectionId);
			if (connection != null)
			{
				LogWithCode(connection.Vr(), connection.VX(), code, message);
			}
		}
		
		/// <summary>
		/// The connection id goes into the text instead of a host and port, giving for example
		/// "Connection[7]: message".
		/// </summary>
		public void WriteConnection(string connectionId, int level, string message)
		{
			LogCode(level, "Connection[" + connectionId + "]: " + message);
		}
		
		public void NoOpString(string value)
		{
		}
		
		public void WriteDefault(int level, string message)
		{
			LogWithLevel(dov.Vr(), dov.VX(), level, message);
		}
		
		public void WriteProtocol(string host, int port, string message)
		{
			LogText(host, port, message);
		}
		
		public void ReceiveDefault(byte[] data, bool last)
		{
			ProcessIncoming(data, dov.cm(), dov.VX());
		}
		
		public void WriteErrorDefault(int code, string message)
		{
			LogWithCode(dov.Vr(), dov.VX(), code, message);
		}
		
		public void WriteMessage(int level, string message)
		{
			LogCode(level, message);
		}
		
		public void Reset()
		{
		}
		
		public void WriteRaw(string message)
		{
			LogSimple(dov.Vr(), dov.VX(), message);
		}
		
		public void OnRawEvent(object source, string name, string value, int[] codes, string[] keys, string[] values, string[] extras)
		{
		}
		
		public void WriteBytes(byte[] data, string tag, string note, string extra, bool[] flags)
		{
			LogBytesTagged(dov.cm(), dov.VX(), data, tag, note, extra, flags);
		}
		
		public void WriteResponseBytes(object connectionId, byte[] data, string tag, string note, string extra, bool[] flags)
		{
			ChannelBase connection = O.D(connectionId);
			if (connection != null)
			{
				this.LogBytes(connection.Vr(), connection.VX(), data, tag, note, extra, flags);
			}
		}
		
		public void WriteTargetMessage(object connectionId, string message)
		{
			ChannelBase connection = O.D(connectionId);
			if (connection != null)
			{
				LogSimple(connection.Vr(), connection.VX(), message);
			}
		}
		
		/// <summary>
		/// Each Log method hands its arguments to exactly one sink method.
		/// </summary>
		public void LogWithLevel(string host, int port, int level, string message)
		{
			if (sink != null)
			{
				sink.NW(host, port, level, message);
			}
		}
		
		public void LogWithCode(string host, int port, int code, string message)
		{
			if (sink != null)
			{
				sink.Nc(host, port, code, message);
			}
		}
		
		public void LogText(string host, int port, string message)
		{
			if (sink != null)
			{
				sink.tG(host, port, message);
			}
		}
		
		public void LogBytes(string host, int port, byte[] data, string tag, string note, string extra, bool[] flags)
		{
			if (sink != null)
			{
				sink.u(host, port, data, tag, note, extra, flags);
			}
		}
		
		public void LogBytesTagged(string host, int port, byte[] data, string tag, string note, string extra, bool[] flags)
		{
			if (sink != null)
			{
				sink.e(host, port, data, tag, note, extra, flags);
			}
		}
		
		public void LogSimple(string host, int port, string message)
		{
			if (sink != null)
			{
				sink.tI(host, port, message);
			}
		}
		
		public void LogCode(int level, string message)
		{
			if (sink != null)
			{
				sink.Kd(level, message);
			}
		}
		
		private bool active;
		
		private Hashtable buffers;
		
		private ILogSink2 sink;
	}
}
