namespace DataAccess
{
	/// <summary>ChannelBase's answer to ConnectionBase's E() (ga11f's, moved here by ga12e so that ConnectionBase.ga11f.cs builds
	/// while ChannelBase waits in the knot).</summary>
	internal partial class ChannelBase
	{
		public override void E() { EnsureIdle(); }
	}
}
