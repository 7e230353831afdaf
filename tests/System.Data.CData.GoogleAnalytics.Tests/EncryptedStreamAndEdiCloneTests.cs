using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Closing an encrypting stream twice, and cloning a composite EDI element.</summary>
	public class EncryptedStreamAndEdiCloneTests
	{
		[Fact]
		public void AnEncryptingStreamClosedInsideUsingClosesOnce()
		{
			MemoryStream target = new MemoryStream();
			using (EncryptingStream stream = new EncryptingStream(target, new byte[32]))
			{
				stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
				stream.Close();
			}
			Assert.NotEmpty(target.ToArray());
		}

		[Fact]
		public void AClonedCompositeDoesNotShareItsChildren()
		{
			EdiElement child = new EdiElement();
			child.SetValue("A");
			EdiElement original = new EdiElement();
			original.AddChildWithSchema(child);

			EdiElement copy = (EdiElement)original.Clone();
			copy.GetChild(0).SetValue("B");

			Assert.Equal("A", original.GetChild(0).GetValue());
		}
	}
}
