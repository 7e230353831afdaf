/*
 * Forwards Kerberos errors and messages to the held component's g method with a "[Kerberos]"
 * prefix. It does nothing once ReleaseLogger has cleared the component.
 */
using DataAccess;

namespace DataAccess
{
	internal sealed class KerberosLogger:KerberosLoggerBase
	{
		private ComponentBase component;
		public KerberosLogger(object aa, object ab, ComponentBase ac):base(aa,ab)
		{
			component = ac;
		}
		public override void LogKerberosError(int aa, string ab, string ac)
		{
			if (component != null)
			{
				component.g(aa, "[Kerberos] " + ab, "Kerberos");
			}
		}
		public override void LogKerberosMessage(int aa, string ab)
		{
			if (component != null)
			{
				// Messages always pass 3 as the first argument and embed the direction number in
				// the text.
				component.g(3, "[Kerberos] Direction: " + aa + ", Description: " + ab, "Kerberos");
			}
		}
		public void ReleaseLogger()
		{
			component = null;
		}
	}

}
