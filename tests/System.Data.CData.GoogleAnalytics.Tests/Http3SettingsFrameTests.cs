using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>An HTTP/3 SETTINGS frame carries several settings, and every one of them is read back.</summary>
	public class Http3SettingsFrameTests
	{
		[Fact]
		public void EverySettingOfTheFrameIsRead()
		{
			SettingsFrame sent = new SettingsFrame();
			sent.SetQpackMaxTableCapacity(4096);
			sent.SetQpackMaxBlockedStreams(100);
			PacketBuffer2 wire = new PacketBuffer2();
			sent.WriteTo(wire);

			SettingsFrame read = (SettingsFrame)Http3Frame.Parse(new PacketBuffer2(wire.ToArray()));

			Assert.Equal(4096, read.GetQpackMaxTableCapacity());
			Assert.Equal(100, read.GetQpackMaxBlockedStreams());
		}
	}
}
