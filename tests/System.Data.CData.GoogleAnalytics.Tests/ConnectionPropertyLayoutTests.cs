using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The connection property catalog: 19 strings a setting, the name repeated in the sixteenth.</summary>
	public class ConnectionPropertyLayoutTests
	{
		[Fact]
		public void EverySettingHasNineteenStrings()
		{
			string[] names = ConnectionPropertyCatalog3.Instance.GetNames();

			Assert.Equal(0, names.Length % 19);
			for (int k = 0; k + 19 <= names.Length; k += 19)
			{
				Assert.Equal(names[k], names[k + 15]);
			}
		}
	}
}
