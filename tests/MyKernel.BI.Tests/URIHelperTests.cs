using MyKernel.BI.BI.Helper;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class URIHelperTests
    {
        [Fact]
        public void UneAdresseLocaleSansPortGardeToutSonChemin()
        {
            Assert.Equal("http://localhost:80/api/retour", URIHelper.EncoderUri("http://localhost/api/retour"));
            Assert.Equal("http://localhost:5000/api/retour", URIHelper.EncoderUri("http://localhost:5000/api/retour"));
        }
    }
}
