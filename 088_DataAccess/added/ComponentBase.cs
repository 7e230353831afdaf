using System.Diagnostics;

namespace DataAccess
{
	/// <summary>
	/// Base of the protocol components (AS2, GISB, SOAP, WebDAV, OAuth, transfer clients, ...): the owner object that
	/// raises their events and the context they were made in; g() writes a log line of the component.
	/// </summary>
	internal partial class ComponentBase : ConnectionBase
	{
		protected readonly object owner;

		// the context goes to the base (EmptyBytes keeps it and the component's lock syncRoot): AsyncSessionConnector casts
		// itself to ConnectionBase and TransferClient to EmptyBytes, so the components are connection components
		protected internal ComponentBase(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		/// <summary>Writes a log line of the given level (0 errors ... 3 verbose) and category.</summary>
		public virtual void g(int level, string message, string category)
		{
			Trace.WriteLine("[" + level + "] " + message, category);
		}
	}

	/// <summary>The logger that the Kerberos code reports its errors and messages to.</summary>
	internal abstract class KerberosLoggerBase
	{
		protected readonly object owner;
		protected readonly object context;

		protected KerberosLoggerBase(object owner, object context)
		{
			this.owner = owner;
			this.context = context;
		}

		public abstract void LogKerberosError(int code, string message, string detail);

		public abstract void LogKerberosMessage(int direction, string description);
	}
}
