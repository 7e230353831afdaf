using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The settings of the NTLM component: the platform API is off, and refused where there is none.</summary>
	public class NtlmSettingsTests
	{
		[Fact]
		public void ThePlatformApiIsOffAndNeedsWindows()
		{
			NtlmAuthenticator ntlm = new NtlmAuthenticator(null, null);

			Assert.Equal("False", ntlm.Qj("UsePlatformNTLMAPI"));
			if (!OperatingSystem.IsWindows())
			{
				Assert.Equal(0x2BE, Assert.Throws<EdiException>(() => ntlm.Qj("UsePlatformNTLMAPI=true")).GetCode());
			}
		}
	}
}
