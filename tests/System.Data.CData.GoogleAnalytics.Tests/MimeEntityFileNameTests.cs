using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The content type and transfer encoding a MIME part takes from its file name.</summary>
	public class MimeEntityFileNameTests
	{
		[Fact]
		public void ImageFileIsSentAsBase64()
		{
			MimeEntity part = new MimeEntity();
			part.SetFileName("logo.gif");
			Assert.Equal("image/gif", part.GetContentType());
			Assert.Equal("base64", part.GetTransferEncoding());
		}
	}
}
