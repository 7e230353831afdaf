using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The settings of the NTLM component: a value set and read back, and the platform API refused where there is none.</summary>
	public class NtlmSettingsTests
	{
		[Fact]
		public void TheWorkstationIsKeptAndThePlatformApiNeedsWindows()
		{
			NtlmAuthenticator ntlm = new NtlmAuthenticator(null, null);

			ntlm.Qj("Workstation=PC1");
			Assert.Equal("PC1", ntlm.Qj("Workstation"));
			Assert.Equal("False", ntlm.Qj("UsePlatformNTLMAPI"));
			if (!OperatingSystem.IsWindows())
			{
				Assert.Equal(0x2BE, Assert.Throws<EdiException>(() => ntlm.Qj("UsePlatformNTLMAPI=true")).GetCode());
			}
		}
	}
}
