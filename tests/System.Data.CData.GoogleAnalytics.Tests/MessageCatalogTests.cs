using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's messages (Messages over a catalog such as OAuthErrors).</summary>
	public class MessageCatalogTests
	{
		[Fact]
		public void AMessageIsTranslatedOnlyInTheJapaneseCultureAndKeepsItsArguments()
		{
			try
			{
				Assert.Equal("No token specified in Token property.", OAuthErrors.FormatString("No token specified in Token property."));
				Messages.SetCulture(Messages.JapaneseCulture);
				Assert.Equal("Tokenプロパティにトークンは指定されていません。", OAuthErrors.FormatString("No token specified in Token property."));
				Assert.Equal("{x}", OAuthErrors.FormatString("{x}"));
			}
			finally
			{
				Messages.SetCulture(Messages.DefaultCulture);
			}
		}

		[Fact]
		public void AnErrorOverAnotherKeepsItsMessageAsDetails()
		{
			ProviderException error = OAuthErrors.CreateExceptionWithInner(new InvalidOperationException("inner"), "E1", "Failed: {0}", "x");

			Assert.Equal("Failed: x", error.Message);
			Assert.Equal("E1", error.GetErrorCode());
			Assert.Equal("inner", error.GetDetails());
		}
	}
}
