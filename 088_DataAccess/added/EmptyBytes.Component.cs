using System;

namespace DataAccess
{
	/// <summary>
	/// EmptyBytes is also the base of the protocol components that the wrappers of DataAccess.5.cs and the crypto,
	/// XML and mail code make with their context object (XmlTextParser, RsaProcessor, DigestProcessor, ...):
	/// Qj reads ("Name") or sets ("Name=value") a setting, which each component handles before handing the rest to
	/// its base (the base knows UseFIPSCompliantAPI, the process-wide FIPS switch hmp); yv is the component's error
	/// event, Reset puts it back to its first state, and Dispose ends it. The subclasses that name these members
	/// otherwise map them in one line.
	/// </summary>
	internal partial class EmptyBytes : IDisposable
	{
		protected readonly object context;

		public EmptyBytes(object context)
		{
			this.context = context;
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

		public void Dispose()
		{
			Dispose(true);
		}

		public virtual void Dispose(bool disposing)
		{
		}
	}
}
