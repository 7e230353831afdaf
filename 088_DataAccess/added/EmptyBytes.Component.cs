using System;

namespace DataAccess
{
	/// <summary>
	/// EmptyBytes is also the base of the protocol components that the wrappers of DataAccess.Wrappers.cs and the crypto,
	/// XML and mail code make with their context object (XmlTextParser, RsaProcessor, DigestProcessor, ...):
	/// Qj reads ("Name") or sets ("Name=value") a setting, which each component handles before handing the rest to
	/// its base (the base knows UseFIPSCompliantAPI, the process-wide FIPS switch hmp); yv is the component's error
	/// event, Reset puts it back to its first state, and Dispose ends it. The subclasses that name these members
	/// otherwise map them in one line. a/LX are the component's text encoding, vQ/J an error kept until the component's
	/// caller can receive it.
	/// </summary>
	internal partial class EmptyBytes : IDisposable
	{
		protected readonly object context;
		private System.Text.Encoding encoding = System.Text.Encoding.UTF8;
		private Exception pendingError;
		/// <summary>The component's lock: its state is read and changed under it, and its waiters are woken on it. It is the
		/// object the maker passes (TcpSocket, SecureConnection and the codecs are given their owner's lock), else its own.</summary>
		protected internal readonly object syncRoot;

		public EmptyBytes(object context)
		{
			this.context = context;
			syncRoot = context ?? new object();
		}

		protected internal virtual string Qj(SettingRequest request)
		{
			if (request.a("UseFIPSCompliantAPI"))
			{
				if (request.S())
				{
					return hmp.ToString();
				}
				hmp = request.b();
			}
			return "";
		}

		public virtual void yv(int code, string message)
		{
		}

		public virtual void Reset(bool cleanup)
		{
		}

		/// <summary>The text encoding of the component's input and output, by name ("utf-8", ...), and LX() its name (its callers
		/// pass it where a charset name is asked: Encoding.GetEncoding, a(name), WriteEncoded).</summary>
		public void a(string encodingName)
		{
			encoding = System.Text.Encoding.GetEncoding(encodingName);
		}

		public string LX()
		{
			return encoding.WebName;
		}

		/// <summary>vQ keeps an error that arose in the middle of the component's work (null forgets it); J throws it once.</summary>
		public void vQ(Exception error)
		{
			pendingError = error;
		}

		public void J()
		{
			Exception error = pendingError;
			if (error != null)
			{
				pendingError = null;
				throw error;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public virtual void Dispose(bool disposing)
		{
		}
	}
}
